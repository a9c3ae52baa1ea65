/*
 * Runs one building's delivery logic: each frame Update moves status through the one-time (click)
 * delivery states and sets mail readiness from cooldowns and the house state. The same object also
 * lets the player build a custom route. ConstructWayStart enters constructWay mode and draws a
 * path to the market, redrawConstructedWay re-plans it through importantPoints, and SaveWay stores
 * it and restores the earlier status. status and prevStatus are shared by all these transitions,
 * and several of them swap or copy the pair. Courier work is handed to Baza, while senderDM and
 * recieverDM link two buildings for the duration of one mail delivery.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// With ExecuteInEditMode, Start and Update also run in the editor. Start keeps its gameplay setup
/// behind Application.isPlaying, but Update has no such check and reads houseObj and manager in
/// either mode.
/// </summary>
[ExecuteInEditMode]
public class DeliveriesManager : MonoBehaviour
{
    #region Variables

    //Enums
    public enum DeliveriesManagerStatuses
    {
        defaultStatus,
        haveNeed, //Waiting for Walking Deliveries
        servedNeed, //Walking Delivery dispatched
        haveNeedOnce, //Waiting for One-Time Deliveries
        servedNeedOnce, //One-Time Deliveries dispatched
        /// <summary>
        /// constructWay is pinned to 6, so haveMail is 7 and needMail is 8; no member has the value
        /// 5.
        /// </summary>
        constructWay = 6,
        haveMail, //This building have Mail and wnt to send it to one of nearby non-domik buildings
        needMail, //This building just achieved Letter from another building
    }
    public DeliveriesManagerStatuses status;
    /// <summary>
    /// Holds the status to return to. Update, ConstructWayStart and SaveWay copy or swap it with
    /// status.
    /// </summary>
    public DeliveriesManagerStatuses prevStatus;

    //General
    public int deliveryRate;                //monsters per minute
    /// <summary>
    /// When playing, all three rates are overwritten in Start from the manager's defaults.
    /// </summary>
    public int deliveryOnceRate;            //needs per minute
    public int deliveryMailRate;            //letters per minute

    //Public
    public Courier ServingCourier;          //Courier which delivery the need of this house
    public List<Waypoint2> selectedWay;     //Just a way from Baza to this building about which this script hangs
    public bool isSelectingWay;             //just constructing a custom way
    public bool isMailSenderClicked = false;
    [SerializeField]
    public List<List<Waypoint2>> possibleWays = new List<List<Waypoint2>>();
    [SerializeField]
    public List<Waypoint2> ways = new List<Waypoint2>();
    /// <summary>
    /// Index in ways where each saved route begins. For example, saving a 4-waypoint route and then
    /// a 3-waypoint route gives 7 entries in ways and a wayDivider of [0, 4].
    /// </summary>
    public List<int> wayDivider = new List<int>();
    public float lineWidth = 10;
    private float timeBetweenClickDeliveries;
    /// <summary>
    /// Grows at half of real time and only in defaultStatus, so an interval of 10 takes 20 seconds
    /// of idling before a new need.
    /// </summary>
    private float timerBetweenClickDeliveries;
    public DeliveriesManager recieverDM;
    public DeliveriesManager senderDM;
    public List<Waypoint2> importantPoints;			//points which the way have to include
    public List<Waypoint2> constructedWay;			//temp constructed by player way
    public House houseObj;
    
    //Hovering
    private bool hovered = false;

    //Deliveries
    private bool clickDeliveryStarted = false;
    public int foodDeliveryAmount;
    public int letterDeliveryAmount;
    private bool mailCourierSend = false;
    /// <summary>
    /// Accumulates only while the house is idle and simple. EndMailDelivery resets it on both the
    /// sender and the receiver.
    /// </summary>
    private float mailCooldownTimer = 0;
    private bool readyToMail = false;
    
    //Constructing way
    public Material pathMonsterMat;
    public Material pathZavalMat;
    public Material pathClearMat;
    public GameObject pathHighLightGO;
    
    //private stuffs
    private bool firstClick;
    private DefHighlight highlight;
    private WayShowingSystem wss;
    private bool haveFreeCourier;

    //need to be Fill at Inspector
    public Baza baza;
    public LevelManager manager;
    public Collider backPane;
    private List<TraceRenderer> traceRenderers = new List<TraceRenderer>();
    #endregion Variables
    
	#region Properties
	public bool Hovered { get { return hovered; } }
	public bool IsClickDeliveryStarted { get { return clickDeliveryStarted; } set { clickDeliveryStarted = value; } }
	public bool MailCourierSend { get { return mailCourierSend; } }
	public bool ReadyToMail { get { return readyToMail; } }
	private LineRenderer constructedWayLR;
	public bool FirstClick { set { firstClick = value; } }
	#endregion Properties
	
    #region Methods
    void Start()
    {
		// Fetched before the isPlaying check so the manager is also found in the editor.
		manager = CommonActs.GetManager(this);
        if (Application.isPlaying) {
	        if (manager == null) {
				manager = CommonActs.GetManager(this);
	        }
	        baza = manager.BazaGO.GetComponent<Baza>();

	        //universal code
	        gameObject.layer = 0;

	        //init values
	        deliveryRate = manager.defaultDeliveryRate;
	        deliveryOnceRate = manager.defaultDeliveryOnceRate;
	        deliveryMailRate = manager.defaultdeliveryMailRate;

	        //init backPane-collider
	        if (backPane == null) {
		        // Fallback when no collider was assigned in the Inspector; a BackPane must then
		        // exist in the scene.
		        BackPane backpane = FindObjectOfType(typeof(BackPane)) as BackPane;
		        backPane = backpane.collider;
	        }

	        //first time interval between deliveries
	        if (timeBetweenClickDeliveries == 0) {
		        timeBetweenClickDeliveries = manager.defaultDeliveryOnceTime;
	        }
	        // A random start between 10% and 100% of the interval spreads the first requests over
	        // time. For example, with an interval of 20 and a start of 18, the first need comes
	        // after (20 - 18) * 2 = 4 seconds.
	        timerBetweenClickDeliveries = UnityEngine.Random.Range(timeBetweenClickDeliveries * 0.1f, timeBetweenClickDeliveries);
        }
        foodDeliveryAmount = 0;
        letterDeliveryAmount = 0;
        
        highlight = GetComponent<DefHighlight>();
        
        // Requires a parent transform; wss is read from it.
        wss = transform.parent.GetComponent<WayShowingSystem>();
    }
    
    void Update()
    {
        // Recovered lazily whenever null, because the rest of Update dereferences both manager and
        // houseObj.
        if (manager == null) {
            manager = CommonActs.GetManager(this);
        }
        if (houseObj == null) {
            houseObj = gameObject.GetComponent<House>();
        }

	    // Mail readiness: an ordered construction blocks it, an idle simple house becomes ready
	    // once the cooldown passes, and haveMail is always ready. The cooldown timer is not reset
	    // here when readiness drops.
	    if (houseObj.stateSwitcher.orderedConstruction) {
		    readyToMail = false;
	    } else {
		    if (status == DeliveriesManagerStatuses.defaultStatus && houseObj.status == House.HouseStates.simple) {
			    mailCooldownTimer += Time.deltaTime;
			    if (mailCooldownTimer >= manager.mailDeliveryLocalCooldown) {
				    readyToMail = true;
			    }
		    } else {
			    if (status == DeliveriesManagerStatuses.haveMail) {
				    readyToMail = true;
			    } else {
				    readyToMail = false;
			    }
		    }
	    }


        // An assigned courier moves a pending need to servedNeedOnce. When the courier is cleared,
        // the status returns to default and prevStatus keeps servedNeedOnce.
        if (ServingCourier && status == DeliveriesManagerStatuses.haveNeedOnce) {
            status = DeliveriesManagerStatuses.servedNeedOnce;
        }

        if (!ServingCourier && status == DeliveriesManagerStatuses.servedNeedOnce) {
            prevStatus = status;
            status = DeliveriesManagerStatuses.defaultStatus;
        }
        // A maximum of 0 means no limit. With a maximum of 3, needs are allowed while
        // foodDeliveryAmount is 0, 1 or 2.
        bool foodMaxRule = manager.houseFoodDeliveryMaxAmount == 0 || foodDeliveryAmount < manager.houseFoodDeliveryMaxAmount;

        bool housesCanHaveOnceDeliveries = !houseObj.stateSwitcher.orderedConstruction &&
                                        !houseObj.stateSwitcher.IsConstructing;

        if (timeBetweenClickDeliveries > 0) {
	        // A new one-time need needs all of these: the house is idle and simple, it is not
	        // under construction, it is under the food cap, the base has a market waypoint, and
	        // the interval has elapsed.
	        if (status == DeliveriesManagerStatuses.defaultStatus && timerBetweenClickDeliveries >= timeBetweenClickDeliveries &&
		        houseObj.status == House.HouseStates.simple && housesCanHaveOnceDeliveries && 
		        foodMaxRule && baza.marketWP != null && timeBetweenClickDeliveries != 0) {
		        prevStatus = status;
		        status = DeliveriesManagerStatuses.haveNeedOnce;
		        timerBetweenClickDeliveries = 0;
	        }
	        else {
		        if (status == DeliveriesManagerStatuses.defaultStatus)
			        timerBetweenClickDeliveries += Time.deltaTime / 2;
	        }
        }

        // If construction starts while a need is pending, status and prevStatus swap, which
        // returns to the earlier status and remembers haveNeedOnce in prevStatus.
        if (status == DeliveriesManagerStatuses.haveNeedOnce && !housesCanHaveOnceDeliveries) {
            DeliveriesManagerStatuses buffer = status;
            status = prevStatus;
            prevStatus = buffer;
        }
    }

    //Return false if at least one of the waypoints on the way is block
    private bool WayCanBeChosen(int wayIndex)
    {
        // An empty route counts as choosable.
        foreach (Waypoint2 wp in possibleWays[wayIndex]) {
            if (wp.isBlock) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Finds the waypoint nearest to point in each saved route, then the nearest of those. It
    /// returns true only when exactly one route owns that waypoint, with wayIndex naming that
    /// route. If two routes share it, it returns false and wayIndex holds the later one. Every
    /// saved route must be non-empty, since way[0] is read.
    /// </summary>
    private bool GetClosestLineRenderer(Vector3 point, out Waypoint2 closestWP, out int wayIndex)
    {
        List<Waypoint2> allClosesWP = new List<Waypoint2>();
        closestWP = GetComponent<Waypoint2>();
        bool bLineRendererFound = false;
        wayIndex = 0;


        if (possibleWays.Count > 0) {
            foreach (List<Waypoint2> way in possibleWays) {
                float closestDist = float.MaxValue;
                Waypoint2 closestWPInCurrWay = way[0];
                foreach (Waypoint2 wp in way) {
                    float dist = Vector3.Distance(wp.transform.position, point);
                    if (dist < closestDist) {
                        closestDist = dist;
                        closestWPInCurrWay = wp;
                    }
                }
                allClosesWP.Add(closestWPInCurrWay);
            }

            float closestDistToWay = float.MaxValue;
            closestWP = allClosesWP[0];
            foreach (Waypoint2 wp in allClosesWP) {
                float dist = Vector3.Distance(wp.transform.position, point);
                if (dist < closestDistToWay) {
                    closestDistToWay = dist;
                    closestWP = wp;
                }
            }

            int closestWayQuantity = 0;
            int iter = -1;
            foreach (Waypoint2 wp in allClosesWP) {
                iter++;
                if (closestWP == wp) {
                    closestWayQuantity++;
                    wayIndex = iter;
                }
            }

            // With no saved routes the count stays 0 and false is also returned, with closestWP
            // left as this object's own waypoint.
            if (closestWayQuantity > 1) {
                bLineRendererFound = false;
            }
            else {
                bLineRendererFound = true;
            }
        }

        return bLineRendererFound;
    }

    #region Constructing Way
    public bool ConstructWayStart()
    {
	    if (manager == null) {
		    manager = CommonActs.GetManager(this);
	    }
		
        // baza is looked up again here, so this works even if Start's gameplay setup did not run.
        baza = FindObjectOfType(typeof(Baza)) as Baza;
        WPContainer container = transform.parent.GetComponent<WPContainer>();
        prevStatus = status;
        status = DeliveriesManagerStatuses.constructWay;


		
        // The container is optional; without it no waypoint statuses change.
        if (container) {
            //set all waypoints to impPointVar status
            foreach (Waypoint2 wp in container.GetComponentsInChildren<Waypoint2>()) {
                wp.SetStatus(Waypoint2.WPStatuses.impPointVar);
            }
            GetComponent<Waypoint2>().SetStatus(Waypoint2.WPStatuses.editWayConstrStart);
        }
		
        Market market = FindObjectOfType(typeof(Market)) as Market;
        Waypoint2 marketWP = market ? market.GetComponent<Waypoint2>() : null;

        // Clearing importantPoints makes the first draw a direct route to the market.
        importantPoints.Clear();
        constructedWay = new List<Waypoint2>();
        // On failure the status is rolled back to what it was before entering constructWay.
        if (!redrawConstructedWay(marketWP)){
	        status = prevStatus;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Plans the route greedily. Starting at this building, it picks the unvisited important point
    /// with the shortest summed path length and repeats from there. It then joins the segments and
    /// adds the final leg to targetWP. Any unreachable important point aborts the plan before the
    /// LineRenderer is touched.
    /// </summary>
    public bool redrawConstructedWay(Waypoint2 targetWP)
    {
	    if (targetWP == null) {
		    Debug.LogError("targetWP is null :(");
		    return false;
	    }
        //choose the closest ip from targetWP and then another one also from targetWP ends with currWP
        List<Waypoint2> closestIP = new List<Waypoint2>();
        Waypoint2 currWP = GetComponent<Waypoint2>();
        List<Waypoint2> newConstrWay = new List<Waypoint2>();
        if (importantPoints.Count > 0) {
            while (importantPoints.Count > closestIP.Count) {
                float minDist = float.MaxValue;
                Waypoint2 newIPWP = GetComponent<Waypoint2>();
                foreach (Waypoint2 ip in importantPoints) {
                    bool bSameFound = false;
                    for (int alreadyClosestWPIndex = 0; alreadyClosestWPIndex < closestIP.Count; alreadyClosestWPIndex++) {
                        if (closestIP[alreadyClosestWPIndex] == ip) {
                            bSameFound = true;
                        }
                    }
                    if (bSameFound) {
                        continue;
                    }
            
                    // Path length is summed from currWP through each waypoint returned by makeWay,
                    // and an empty result counts as unreachable.
                    List<Waypoint2> curWay = CommonActs.makeWay(currWP, ip);
                    float curDist = 0;
                    Waypoint2 prevWP = currWP;
                    if (curWay.Count > 0) {
                        foreach (Waypoint2 tempWP in curWay) {
                            curDist += Vector3.Distance(prevWP.transform.position, tempWP.transform.position);
                            prevWP = tempWP;
                        }
                        
                        if (curDist < minDist) {
                            minDist = curDist;
                            newIPWP = ip;
                        }
                    }
                    else {
                        Debug.LogError("important point " + ip.name + " is unreachable :(");
                        return false;
                    }
                }
                closestIP.Add(newIPWP);
                currWP = newIPWP;
            }

            currWP = GetComponent<Waypoint2>();
            newConstrWay.Add(currWP);
            // Each segment's first waypoint is skipped so the junction appears once. For example,
            // [A, x, P1] followed by [P1, y, M] gives [A, x, P1, y, M].
            foreach (Waypoint2 ip in closestIP) {
                bool initialWPSkipped = false;
                foreach (Waypoint2 tempWP in CommonActs.makeWay(currWP, ip)) {
                    if (!initialWPSkipped) {
                        initialWPSkipped = true;
                    }
                    else{
                        newConstrWay.Add(tempWP);
                    }
                }
                currWP = ip;
            }

            bool initialWPSkipped2 = false;
            foreach (Waypoint2 tempWP in CommonActs.makeWay(currWP, targetWP)) {
                if (!initialWPSkipped2) {
                    initialWPSkipped2 = true;
                }
                else{
                    newConstrWay.Add(tempWP);
                }
            }
        }
        else {
            newConstrWay = CommonActs.makeWay(GetComponent<Waypoint2>(), targetWP);
        }



        // Added on demand; SaveWay destroys it once the route is stored.
        LineRenderer wayLR = GetComponent<LineRenderer>();
        if (wayLR == null) {
            wayLR = gameObject.AddComponent<LineRenderer>();
        }

        wayLR.SetVertexCount(newConstrWay.Count);
        wayLR.SetWidth(10, 10);
        bool isBlock = false;
        bool isMonster = false;
        for (int i = 0; i < newConstrWay.Count; i++) {
            wayLR.SetPosition(i, newConstrWay[i].transform.position);
            if (newConstrWay[i].isBlock) {
                isBlock = true;
				
            }
			
            if(newConstrWay[i].isMonster){
                isMonster = true;
            }

        }
        // Material priority: any blocked waypoint wins over any monster waypoint, and monster wins
        // over clear.
        if (isBlock) {
            wayLR.renderer.material = pathZavalMat;
        }
        else {
            if(isMonster)
                wayLR.renderer.material = pathMonsterMat;
            else
                wayLR.renderer.material = pathClearMat;
        }

        constructedWay = newConstrWay;
        // Reversed, so the stored route runs from the target back to this building.
        constructedWay.Reverse();
        return true;
    }

    /// <summary>
    /// Appends the constructed route to both representations. The flag makes wayDivider record only
    /// the route's first index. An empty route adds an empty list to possibleWays and no divider.
    /// </summary>
    public void SaveWay(){
        possibleWays.Add(constructedWay);

        bool firstWPofNewWay = false;

        foreach (Waypoint2 wp in constructedWay) {
            ways.Add(wp);
            if (!firstWPofNewWay) {
                wayDivider.Add(ways.Count-1);
                firstWPofNewWay = true;
            }
        }
        constructedWay = new List<Waypoint2>();

        LineRenderer lr = GetComponent<LineRenderer>();
        // DestroyImmediate is used because this can run in edit mode, where Destroy is not
        // allowed.
        DestroyImmediate(lr);

        // Restores the status saved by ConstructWayStart.
        status = prevStatus;

    }
    
    public void ResetWays()
    {
        // Only the flat pair is cleared; possibleWays keeps its entries.
        ways = new List<Waypoint2>();
        wayDivider = new List<int>();
    }
    
    #endregion Constructing Way

    public void OrderClickDelivery()
    {
        baza.SendCourierToClickDelivery(GetComponent(typeof (Waypoint2)) as Waypoint2);
    }

    public bool OrderMailDelivery(GameObject recieverGO)
    {
	    
	    Debug.Log("Order mail delivery");
	    House[] iHouses = baza.GetDomiks();
        // Builds the path from this building to the receiver and returns whether Baza accepted the
        // courier.
        List<Waypoint2> way = CommonActs.makeWay(GetComponent(typeof (Waypoint2)) as Waypoint2,
                                                 recieverGO.GetComponent(typeof (Waypoint2)) as Waypoint2);
	    return baza.SendCourierToMailDelivery(GetComponent(typeof (Waypoint2)) as Waypoint2, way);
    }

    /// <summary>
    /// Called on the receiver. It resets itself and the linked sender and unlinks them from each
    /// other. Both cooldowns restart, so neither building is readyToMail again until the cooldown
    /// passes.
    /// </summary>
    public void EndMailDelivery()
    {
        status = DeliveriesManagerStatuses.defaultStatus;
        mailCourierSend = false;
        if (senderDM != null) {
            senderDM.status = DeliveriesManagerStatuses.defaultStatus;
            senderDM.mailCooldownTimer = 0;
            senderDM.recieverDM = null;
            senderDM = null;
        }
        mailCooldownTimer = 0;
    }

    void OnMouseEnter ()
    {
        hovered = true;
    }

    void OnMouseExit ()
    {
        hovered = false;
    }

    /// <summary>
    /// Called on the receiver and requires senderDM to be set. It plans the path from the sender to
    /// this building. Only when Baza accepts the courier are both click flags cleared and
    /// mailCourierSend set; otherwise nothing changes apart from the cursor.
    /// </summary>
    public void ReceiveMail()
    {
        manager.cursor.cursorType = Cursor.CursorTypes.none;
        // This local baza hides the field of the same name and is read again from the manager.
        Baza baza = manager.BazaGO.GetComponent(typeof (Baza)) as Baza;
        
        // Calculate way
        Waypoint2 thisWP = gameObject.GetComponent(typeof (Waypoint2)) as Waypoint2;
        Waypoint2 senderWP = senderDM.GetComponent(typeof (Waypoint2)) as Waypoint2;
        List<Waypoint2> way = CommonActs.makeWay(senderWP, thisWP);
        
        if (baza.SendCourierToMailDelivery(senderWP, way)) {
            House senderHouse = senderDM.GetComponent(typeof (House)) as House;
            DefHighlight highlightHouseScript = GetComponent(typeof(DefHighlight)) as DefHighlight;
            isMailSenderClicked = false;
            senderDM.isMailSenderClicked = false;
            mailCourierSend = true;
        }
    }

    public void EndClickDelivery()
    {
        clickDeliveryStarted = false;
    }
	
    #endregion Methods
}
