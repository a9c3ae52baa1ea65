/*
 * Runs the market: two standard ore trades, special offers shown as clickable plates, an info
 * panel when a trade cannot go through, and click delivery to houses. Start builds the standard
 * proposals and caches each house's DeliveriesManager and HouseStateSwitcher from the base in
 * parallel arrays. Update reads those arrays every frame to decide whether any built house needs a
 * delivery. ShowOffer generates three special proposals and clones a plate for each; a chosen
 * proposal reaches OnProposalChosen, which removes the plates and then either waits for a courier
 * or explains the shortfall. The component also runs in edit mode, so the per-frame logic is
 * limited to play mode.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Этот скрипт управляет меню рынка.
/// </summary>
[ExecuteInEditMode]
public class Market : MonoBehaviour {

    #region proposal structure
    public struct Proposal
    {
		/// <summary>
		/// Кол-во золота.
		/// </summary>
        public int gold;
		/// <summary>
		/// Количество руды.
		/// </summary>
        public int ore;
		/// <summary>
		/// Покупает ли пользователь.
		/// </summary>
        public bool userBuys;
    }
    #endregion

    /// <summary>
    /// In the standard trades, the buy proposal gives OreBuyAmount ore for OreBuyPrice gold and the
    /// sell proposal takes OreSellAmount ore for OreSellPrice gold. These fields are read once, in
    /// Start.
    /// </summary>
    public int OreSellAmount = 100;

    public int OreSellPrice = 150;

    public int OreBuyAmount = 100;

    public int OreBuyPrice = 200;

    /// <summary>
    /// Start appends one buy and one sell proposal to this list without clearing it first.
    /// </summary>
    public List<Proposal> proposals = new List<Proposal>();
    public float propGOOffsetY = 10f;//Кординаты выставления предложений
    private List<GameObject> proposalsGO = new List<GameObject>();
    /// <summary>
    /// Plate objects for the special proposals currently shown, as returned by ShowProps.
    /// destroyProps empties this list.
    /// </summary>
    private List<GameObject> SPsGO = new List<GameObject>();

    private int levelNumber;
    public MarketStatus status;

    #region props
    public bool NeededDelivery
    {
        get { return neededDelivery; }
    }

    public bool IsClickDeliveryStarted
    {
        get { return startedDelivery; }
    }
    #endregion

    public float maxTimeAfterLastClick = 0.5f;
    public bool mouseReleased;
    public bool proposalIsChosen;

    public bool showNegativeInfoPan;
    /// <summary>
    /// Lifetime of the info panel in seconds. infoPanTimer is 0 while idle and is started at one
    /// frame's deltaTime, so Update sees a value above 0 and begins counting. The panel is
    /// destroyed on the first frame the timer reaches 2.
    /// </summary>
    private float infoPanTime = 2f;
    private float infoPanTimer;
    private GameObject infoPanGO;

    public GameObject propGOStartPos;//куда всплывает спец предложение
    /// <summary>
    /// The three special proposals, rebuilt by GenerateSpecProps on every ShowOffer.
    /// </summary>
    private List<Proposal> SPs;//Special proposals
    public float spTimout;
    /// <summary>
    /// Counts only while the market is in waitingStatus.
    /// </summary>
    public float waitingTimer;
    public bool specPropsAreOnScreen;

    /// <summary>
    /// Parallel arrays: index i of h, houseDMs and houseSSs refers to the same house.
    /// </summary>
    public House[] h;
    public DeliveriesManager[] houseDMs;
    private HouseStateSwitcher[] houseSSs;
    private bool neededDelivery;
    private bool startedDelivery;

    public Material fontMat;
    private LevelManager manager;
    /// <summary>
	/// База.
    /// </summary>
    public Baza baza;
    public DefHighlight highlight;

    void Start()
    {
        gameObject.layer = 0;
        manager = CommonActs.GetManager(this);
        if (Application.isPlaying)
        {
            baza = manager.BazaGO.GetComponent<Baza>();
        }
        // Start overwrites spTimout with 10, replacing any inspector value.
        this.levelNumber = Application.loadedLevel;
        Proposal prop = new Proposal();
        prop.userBuys = true;
        prop.ore = OreBuyAmount;
        prop.gold = OreBuyPrice;
        proposals.Add(prop);
        prop = new Proposal();
        prop.userBuys = false;
        prop.ore = OreSellAmount;
        prop.gold = OreSellPrice;
        proposals.Add(prop);
        status = MarketStatus.defaultStatus;

        waitingTimer = 0;
        spTimout = 10;

        highlight = GetComponent<DefHighlight>();

        // The house arrays are filled only when a base was found, which happens only in play mode.
        if (baza != null)
        {
            h = baza.Houses;
            houseDMs = new DeliveriesManager[h.Length];
            houseSSs = new HouseStateSwitcher[h.Length];
            for (int i = 0; i < h.Length; i++)
            {
                House tmp = h[i];
                houseDMs[i] = tmp.GetComponent<DeliveriesManager>();
                houseSSs[i] = tmp.stateSwitcher;
            }
        }
    }

	/// <summary>
	/// Состояние рынка.
	/// </summary>
    public enum MarketStatus
    {
		/// <summary>
		/// Обычное состояние.
		/// </summary>
        defaultStatus = 0,
        /// <summary>
        /// Ждет предложения.
        /// </summary>
        waitingStatus = 1,
		/// <summary>
		/// Ждет курьера после покупки.
		/// </summary>
        waitingCourierStatus = 2
    }

    void Update()
    {
        if (Application.isPlaying)
        {
            // neededDelivery is recomputed every frame. It becomes true as soon as one house has a
            // haveNeedOnce request and is built (simple or any upgraded state); broken or unbuilt
            // houses with a request are ignored.
            neededDelivery = false;
            for (int i = 0; i < houseDMs.Length; i++)
            {
                if (houseDMs[i].status == DeliveriesManager.DeliveriesManagerStatuses.haveNeedOnce)
                {
                    if (houseSSs[i].currentState == House.HouseStates.elUpgraded ||
                        houseSSs[i].currentState == House.HouseStates.fullyUpgraded ||
                        houseSSs[i].currentState == House.HouseStates.simple ||
                        houseSSs[i].currentState == House.HouseStates.waterUpgraded)
                    {
                        neededDelivery = true;
                        break;
                    }
                    else neededDelivery = false;
                }
            }

            //Когда кнопка на рынке нажата
            if (infoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime)
            {
                // The timer counts only while it is between 0 and the lifetime. OnProposalChosen
                // starts it.
                infoPanTimer += Time.deltaTime;
            }
            else if (infoPanGO && infoPanTimer >= infoPanTime)
            {
                // Once the lifetime is reached, the panel is destroyed and the timer returns to
                // its idle value of 0.
                Destroy(infoPanGO);
                infoPanTimer = 0;
            }

            if (status == MarketStatus.defaultStatus)
            {
                if (specPropsAreOnScreen)
                {
                    if (SPsGO[0].transform.parent.gameObject.layer == 8 && !proposalIsChosen)//Нужно на случай, если игрок куда-то нажал и выключил макет рынка, пока висели кнопки со спец предложениями
                    {
                        destroyProps();
                    }
                    else
                    {
                        for (int i = 0; i < SPsGO.Count; i++)
                        {
                            // Each frame the plate values are recoloured against current stock. A
                            // purchase is affordable when its gold does not exceed the base's
                            // gold, and a sale when its ore does not exceed the base's ore.
                            // Unaffordable values turn gray and return to white when stock rises.
                            Proposal prop = SPsGO[i].GetComponent<ProposalButton>().proposal;
                            bool lit = true;
                            if (prop.userBuys)
                            {
                                if (prop.gold > baza.goldValue)
                                    lit = false;
                            }
                            else
                            {
                                if (prop.ore > baza.oreValue)
                                    lit = false;
                            }
                            for (int j = 0; j < SPsGO[i].transform.childCount; j++)
                            {
                                if (SPsGO[i].transform.GetChild(j).name == "goldValue")
                                {
                                    if (!lit)
                                        SPsGO[i].transform.GetChild(j).renderer.material.color = Color.gray;
                                    else
                                        SPsGO[i].transform.GetChild(j).renderer.material.color = Color.white;
                                }
                                else if (SPsGO[i].transform.GetChild(j).name == "oreValue")
                                {
                                    if (!lit)
                                        SPsGO[i].transform.GetChild(j).renderer.material.color = Color.gray;
                                    else
                                        SPsGO[i].transform.GetChild(j).renderer.material.color = Color.white;
                                }
                            }
                        }
                    }
                }
            }
            else if (status == MarketStatus.waitingStatus)
            {
                // SetStatus resets this timer when the market enters waitingStatus.
                waitingTimer += Time.deltaTime;
            }
        }
    }

	/// <summary>
	/// Устанавливает состояние рынка.
	/// </summary>
	/// <param name="newStatus">New status.</param>
    public void SetStatus(MarketStatus newStatus)
    {
        switch (newStatus)
        {
            case MarketStatus.defaultStatus:
                status = MarketStatus.defaultStatus;
                break;
            case MarketStatus.waitingStatus:
                // Only waitingStatus resets a timer on entry; the other statuses just store the
                // value.
                waitingTimer = 0;
                status = MarketStatus.waitingStatus;
                break;
            case MarketStatus.waitingCourierStatus:
                status = MarketStatus.waitingCourierStatus;
                break;
        }
    }

    private void GenerateSpecProps(bool buys)
    {
        // Always builds three proposals at a 2:1 ratio. A sale offers 100, 500 or 1000 ore for 50,
        // 250 or 500 gold. A purchase is checked against 100, 500 or 1000 gold and lists 50, 250
        // or 500 ore.
        SPs = new List<Proposal>();
        for (int i = 0; i < 3; i++)
        {
            Proposal prop = new Proposal();
            if (!buys)
            {
                switch (i)
                {
                    case 0:
                        prop.ore = 100;
                        prop.gold = 50;
                        break;
                    case 1:
                        prop.ore = 500;
                        prop.gold = 250;
                        break;
                    case 2:
                        prop.ore = 1000;
                        prop.gold = 500;
                        break;
                }
            }
            else
            {
                switch (i)
                {
                    case 0:
                        prop.gold = 100;
                        prop.ore = 50;
                        break;
                    case 1:
                        prop.gold = 500;
                        prop.ore = 250;
                        break;
                    case 2:
                        prop.gold = 1000;
                        prop.ore = 500;
                        break;
                }
            }
            prop.userBuys = buys;
            SPs.Add(prop);
        }
    }

    public void ShowOffer(bool buys, GameObject plate)
    {
        // Does nothing while plates are already on screen, so repeated clicks do not stack offers.
        if (!specPropsAreOnScreen)
        {
            if (SPs != null)
            {
                List<Proposal> tmp = new List<Proposal>(SPs);
                SPs.Clear();
                foreach (Proposal item in tmp)
                {
                    int index = Random.Range(0, SPs.Count + 1);
                    if (index >= SPs.Count)
                        SPs.Add(item);
                    else
                        SPs.Insert(index, item);
                }
            }
            // proposalIsChosen is cleared so that Update can remove these plates if the market
            // layout is closed before a choice is made.
            this.proposalIsChosen = false;
            GenerateSpecProps(buys);
            SPsGO = ShowProps(plate, SPs);
            specPropsAreOnScreen = true;
        }
    }

    private List<GameObject> ShowProps(GameObject plate, List<Proposal> proposals)
    {
        List<GameObject> objects = new List<GameObject>();
        for (int i = 0; i < proposals.Count; i++)
        {
            // Plates are stacked from propGOStartPos: the i-th plate goes 3·offset·i lower in Y
            // and offset·i lower in Z. With offset 10, the third plate (i = 2) sits 60 below and
            // 20 back from the start point.
            Vector3 point = this.transform.TransformPoint(this.propGOStartPos.transform.localPosition);//Вычисляем предложения, исходя из расположение относительно point
            Vector3 v = new Vector3(point.x, point.y - 3  * (propGOOffsetY * i), point.z - (propGOOffsetY * i));
            // The template plate is cloned, moved to layer 0 with its renderer and collider
            // switched on, and parented next to the template, so destroying the clones leaves the
            // template in place.
            GameObject propPart = Instantiate(plate, v, propGOStartPos.transform.rotation) as GameObject;
            propPart.layer = 0;
            propPart.transform.parent = plate.transform.parent.gameObject.transform;
            propPart.renderer.enabled = true;
            propPart.collider.enabled = true;
            propPart.GetComponent<ProposalButton>().proposal = proposals[i];

            // Affordability is checked here only for the initial colouring; Update keeps
            // recolouring while the plates are shown.
            bool lit = true;
            if (!proposals[i].userBuys)
            {
                if (proposals[i].ore > baza.oreValue)
                    lit = false;
            }
            else
            {
                if (proposals[i].gold > baza.goldValue)
                    lit = false;
            }

            // Перекрашиваем и заполняем значение
            for (int j = 0; j < propPart.transform.GetChildCount(); j++)
            {
                // Only children named goldValue and oreValue get text and colour, but every child
                // is moved to layer 0.
                if (propPart.transform.GetChild(j).name == "goldValue")
                {
                    TextMesh tm = propPart.transform.GetChild(j).GetComponent<TextMesh>();
                    tm.text = proposals[i].gold.ToString();
                    if (!lit)
                        propPart.transform.GetChild(j).renderer.material.color = Color.gray;
                }
                else if (propPart.transform.GetChild(j).name == "oreValue")
                {
                    TextMesh tm = propPart.transform.GetChild(j).GetComponent<TextMesh>();
                    tm.text = proposals[i].ore.ToString();
                    if (!lit)
                        propPart.transform.GetChild(j).renderer.material.color = Color.gray;
                }
                propPart.transform.GetChild(j).gameObject.layer = 0;
            }
            objects.Add(propPart);
        }

        objects = CommonActs.shuffleGOList(objects);
        return objects;
    }

	/// <summary>
	/// Событие того, что предложение выбрано.
	/// </summary>
	/// <param name="proposal">А предложение.</param>
    public void OnProposalChosen(Proposal proposal)
    {
        BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true, false);
        // The plates are removed before the trade is attempted, so a failed trade also closes the
        // offer. A return of 0 from UserShoping is treated as success, and the market then waits
        // for a courier.
        destroyProps();
        if (baza.UserShoping(proposal) == 0)
        {
            SetStatus(MarketStatus.waitingCourierStatus);
        }
        else// Если не хватает средств + случай, когда нету свободных курьеров
        {
            // If UserShoping fails while both stock and couriers suffice, no panel is shown.
            if (proposal.userBuys)// покупает
            {
                // A courier counts as available when couriersAvailable plus the free couriers list
                // is at least 1. The panel gets four values: slot 0 holds the gold asked when gold
                // is short, slot 1 the ore asked when ore is short, slot 3 is 1 when no courier is
                // free, and slot 2 stays 0. For example, buying for 500 gold with 300 in stock and
                // no courier passes 500, 0, 0, 1.
                if (baza.goldValue < proposal.gold || (this.baza.couriersAvailable + this.baza.GetFreeCouriersGOList().Count) < 1)
                {
                    int[] values = new int[4];
                    // Any earlier panel is destroyed first, so only one panel exists at a time.
                    if (infoPanGO)
                        Destroy(infoPanGO);
                    infoPanGO = CommonActs.InstantiateInfoPan(this.transform, this.gameObject);

                    if (proposal.gold > baza.goldValue)
                    {
                        values[0] = proposal.gold;
                    }
                    if ((this.baza.couriersAvailable + this.baza.GetFreeCouriersGOList().Count) < 1)
                        values[3] = 1;

                    baza.dialog.ShowMessageInfoPanel(values[0], values[1], values[2], values[3], infoPanGO);
                    // Starting at one frame's deltaTime instead of 0 puts the timer inside
                    // Update's counting range.
                    infoPanTimer = Time.deltaTime;
                }
            }
            else //продает
            {
                // A sale follows the same pattern as a purchase, with the missing ore in slot 1.
                if (baza.oreValue < proposal.ore || (this.baza.couriersAvailable + this.baza.GetFreeCouriersGOList().Count) < 1)
                {
                    int[] values = new int[4];
                    if (infoPanGO)
                        Destroy(infoPanGO);
                    infoPanGO = CommonActs.InstantiateInfoPan(this.transform, this.gameObject);

                    if (proposal.ore > baza.oreValue)
                    {
                        values[1] = proposal.ore;
                    }

                    if ((this.baza.couriersAvailable + this.baza.GetFreeCouriersGOList().Count) < 1)
                        values[3] = 1;

                    baza.dialog.ShowMessageInfoPanel(values[0], values[1], values[2], values[3], infoPanGO);
                    infoPanTimer = Time.deltaTime;
                }
            }
        }
    }

	/// <summary>
	/// Уничтожить игроку специальные предложения.
	/// </summary>
    public void destroyProps()
    {
        // Both lists are emptied from the front and each object is destroyed. Clearing the
        // on-screen flag then lets ShowOffer show new offers.
        while (proposalsGO.Count > 0)
        {
            GameObject go = proposalsGO[0];
            proposalsGO.RemoveAt(0);
            Destroy(go);
        }

        while (SPsGO.Count > 0)
        {
            GameObject go = SPsGO[0];
            SPsGO.RemoveAt(0);
            Destroy(go);
        }
        specPropsAreOnScreen = false;
    }

    public void OnClickDeliveryStart()
    {
        BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true, false);
        // Flags every house's DeliveriesManager for click delivery and switches the cursor to
        // goods. OnClickDeliveryEnd undoes both through EndClickDelivery and the none cursor.
        for (int i = 0; i < houseDMs.Length; i++)
        {
            houseDMs[i].IsClickDeliveryStarted = true;
        }
        manager.cursor.cursorType = Cursor.CursorTypes.goods;
        startedDelivery = true;
    }

    public void OnClickDeliveryEnd()
    {
        BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true, false);
        for (int i = 0; i < houseDMs.Length; i++)
        {
            houseDMs[i].EndClickDelivery();
        }
        manager.cursor.cursorType = Cursor.CursorTypes.none;
        startedDelivery = false;
    }
}
