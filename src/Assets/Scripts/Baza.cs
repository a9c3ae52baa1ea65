/*
 * Runs the player's base. It holds gold, ore and the counts of workers and couriers at home, sends
 * characters out on jobs, and pairs houses for mail delivery. Every send path first asks the
 * WayShowingSystem to accept a route; a rejected route has its trace shown, and an accepted one
 * has its trace destroyed. Chosen characters are configured and booked out, either directly or
 * through a queue that Update drains one character at a time. Update also eases the on-screen gold
 * and ore toward the real values and, once the mail cooldown passes, runs OrganazieMailDelivery
 * over the shared free, busy and first-serving house lists. Start must fill those lists and read
 * the manager settings before the other methods can work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public class Baza : MonoBehaviour {
	/// <summary>
	/// Start overwrites this inspector value with manager.goldStartValue, as it does for ore,
	/// worker and courier counts.
	/// </summary>
	public int goldValue = 100;
	/// <summary>
	/// Displayed gold, moved toward goldValue by a fraction each frame in Update so changes roll
	/// instead of jumping.
	/// </summary>
	private float goldValueOnScreen;
	private TextMesh goldValueTextMesh;
	public int oreValue = 1000;
	/// <summary>
	/// Workers at home that can still be spawned. WorkerIsOut lowers it; WorkerIsBack and
	/// HireWorker raise it.
	/// </summary>
	public int workersAvailable = 2;
	private bool hovered;
	public bool utilityChargeGetingStarted;
	public BazaStatus status;
	private float oreValueOnScreen;
	private TextMesh oreValueTextMesh;
	/// <summary>
	/// Counts up to manager.mailDeliveryGlobalCooldown. Any pairing of houses resets it to zero.
	/// </summary>
	private float mailDeliveryGlobalCooldownTimer;
	/// <summary>
	/// Grows only while status is waitingStatus; SetStatus clears it on entering that state.
	/// </summary>
	public float waitingTimer;

	private TextMesh workersAvailableTextMesh;
	private TextMesh couriersAvailableTextMesh;
	public int zavalov;
	public float cleanMaxTime;
	private House[] houses;
	public GameObject wpContGO;
	public Waypoint2 marketWP;
	public LevelManager manager;
	public int couriersAvailable = 1;
	/// <summary>
	/// Characters booked out by WorkerIsOut or CourierIsOut. They are searched for reusable workers
	/// and counted for the display.
	/// </summary>
	public List<GameObject> workersOutside = new List<GameObject>();
	public List<GameObject> couriersOutside = new List<GameObject>();

	/// <summary>
	/// Houses that can be picked as mail sender or receiver. The second list holds every other
	/// house.
	/// </summary>
	private List<House> mailDeliveryFreeHouses = new List<House>();
	private List<House> mailDeliveryNotFreeHouses = new List<House>();
	/// <summary>
	/// Houses that already held mail at Start. They are served as senders before any random
	/// pairing.
	/// </summary>
	private List<House> firstServingLine = new List<House>();
	/// <summary>
	/// Freshly spawned characters waiting, disabled and on layer 8, for Update to release them in
	/// order.
	/// </summary>
	private List<GameObject> charactersQueue = new List<GameObject>();
	public float timeBetweenCharactersGoOut;
	private float timerBetweenCharactersGoOut;

	private WayShowingSystem wayShowingSystem;

	public Dialog dialog;
	public DefHighlight highlight;
	public Color textColor;

	/// <summary>
	/// Raised by OnOnProposalChosenEvent after a market deal has been paid for.
	/// </summary>
	public event OnProposalChosenEventHandler OnProposalChosenEvent;

    public enum BazaStatus
    {
        defaultStatus = 0,

        waitingStatus = 1,
    }

	public delegate void OnProposalChosenEventHandler(object sender, Market.Proposal proposal);

	private enum PossibleCharType
	{
		worker = 1,
		courier = 2,
	}

	/// <summary>
	/// Follows the mouse over this object's collider. SendCourierToUtilityCharge works only while
	/// it is true.
	/// </summary>
	public bool Hovered
	{
		get { return hovered; }
	}

	public House[] Houses
	{
		get { return houses; }
	}

	void Start() {
		dialog = FindObjectOfType(typeof(Dialog)) as Dialog;
		
		// Only houses present when Start runs are captured; nothing in this class adds later ones.
		houses = (FindObjectsOfType(typeof (House)) as House[]);

		mailDeliveryNotFreeHouses.AddRange(houses);

		// i advances only when the current house stays in the list, because RemoveAt shifts the
		// next house into slot i. A house goes to the free list when its status is none of broken,
		// unbuilt or the three upgraded states and its DeliveriesManager is in defaultStatus. A
		// house whose manager has mail goes to firstServingLine whatever its house status. Every
		// other house stays.
		for (int i = 0; i < mailDeliveryNotFreeHouses.Count; )
		{
			if (mailDeliveryNotFreeHouses[i].status != House.HouseStates.broken &&
				mailDeliveryNotFreeHouses[i].status != House.HouseStates.unbuilt &&
				mailDeliveryNotFreeHouses[i].status != House.HouseStates.elUpgraded &&
				mailDeliveryNotFreeHouses[i].status != House.HouseStates.waterUpgraded &&
				mailDeliveryNotFreeHouses[i].status != House.HouseStates.fullyUpgraded &&
				mailDeliveryNotFreeHouses[i].GetComponent<DeliveriesManager>().status == DeliveriesManager.DeliveriesManagerStatuses.defaultStatus)
			{
				mailDeliveryFreeHouses.Add(mailDeliveryNotFreeHouses[i]);
				mailDeliveryNotFreeHouses.RemoveAt(i);
			}
			else if (mailDeliveryNotFreeHouses[i].GetComponent<DeliveriesManager>().status == DeliveriesManager.DeliveriesManagerStatuses.haveMail)
			{
				firstServingLine.Add(mailDeliveryNotFreeHouses[i]);
				mailDeliveryNotFreeHouses.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
			
		this.status = BazaStatus.defaultStatus;
		this.waitingTimer = 0.0f;
		highlight = GetComponent<DefHighlight>();

		if (GetComponent<Waypoint2>())
		{
			// Marks this object's own waypoint as the base, when it has one.
			GetComponent<Waypoint2>().isBaza = true;
		}
		this.manager = CommonActs.GetManager(this);
		// The parent object is expected to carry the WPContainer and WayShowingSystem, and to have
		// the market waypoint among its children.
		wpContGO = transform.parent.gameObject;
		wayShowingSystem = wpContGO.GetComponent<WayShowingSystem>();
		this.marketWP = GetMarket();

		// The text meshes come from the manager and may be absent, so each use below is guarded.
		this.goldValueTextMesh = manager.goldValueTextMesh;

		if (goldValueTextMesh) goldValueTextMesh.renderer.material.color = textColor;
		this.oreValueTextMesh = manager.oreValueTextMesh;

		if (oreValueTextMesh) oreValueTextMesh.renderer.material.color = textColor;
		this.workersAvailableTextMesh = manager.workersAvailableTextMesh;

		if (workersAvailableTextMesh) workersAvailableTextMesh.renderer.material.color = textColor;
		this.couriersAvailableTextMesh = manager.couriersAvailableTextMesh;

		if (couriersAvailableTextMesh) couriersAvailableTextMesh.renderer.material.color = textColor;
		this.workersAvailable = manager.startWorkersCount;
		this.couriersAvailable = manager.startCouriersCount;


		WPContainer wpCont = wpContGO.GetComponent<WPContainer>();
		if (wpCont == null)
		{
			Debug.LogError("Cannot get WPContainer component of parent object");
		}

		this.oreValue = manager.oreStartValue;
		this.goldValue = manager.goldStartValue;
		this.cleanMaxTime = manager.blockCleanTime;
		this.timeBetweenCharactersGoOut = manager.timeBetweenCharactersGoOut;
		// Starting the timer at the cooldown value means that, after one more frame of deltaTime,
		// it exceeds the cooldown, so mail pairing begins almost at once.
		this.mailDeliveryGlobalCooldownTimer = manager.mailDeliveryGlobalCooldown;
	}

	void Update() {
		// The timer keeps growing while the queue is empty, so a newly queued character can leave
		// on the very next frame if the gap has already passed.
		timerBetweenCharactersGoOut += Time.deltaTime;
		if(timerBetweenCharactersGoOut >= timeBetweenCharactersGoOut && charactersQueue.Count > 0 &&
			manager.curMode == LevelManager.GameMode.def) 
		{
			// The head of the queue gets its script enabled and returns to layer 0. Every
			// character still waiting is kept disabled on layer 8.
			GameObject character = charactersQueue[0];			
			var worker = character.GetComponent<Worker>();
			var courier = character.GetComponent<Courier>();
			if(worker)
				worker.enabled = true;
			else if(courier)
				courier.enabled = true;
			CommonActs.SetLayerRecursively(charactersQueue[0], 0);
			charactersQueue.RemoveAt(0);
			foreach(var character2 in charactersQueue)
			{
				CommonActs.SetLayerRecursively(character2, 8);
				var worker2 = character2.GetComponent<Worker>();
				var courier2 = character2.GetComponent<Courier>();
				if(worker2)
					worker2.enabled = false;
				else if(courier2)
					courier2.enabled = false;
			}
			timerBetweenCharactersGoOut = 0;
		}

		// With factor 0.3, a jump from 0 to 100 shows 30, 51, 66, 76 over successive frames. The
		// step is per frame, so the speed follows the frame rate.
		oreValueOnScreen = Mathf.Lerp(oreValueOnScreen, oreValue, 0.3f);
		goldValueOnScreen = Mathf.Lerp(goldValueOnScreen, goldValue, 0.3f);
		if (oreValueTextMesh) {
			oreValueTextMesh.text = Mathf.RoundToInt(oreValueOnScreen).ToString();
		}
		if (goldValueTextMesh) {
			goldValueTextMesh.text = Mathf.RoundToInt(goldValueOnScreen).ToString();
		}


		// The displayed worker count adds workers outside that are Waiting, GoBack or FinishWork.
		// For example, 2 at home plus 1 walking back shows 3.
		int returningWorkers = 0;
		foreach (var wo in workersOutside) {
			Worker workerComp = (Worker) wo.GetComponent(typeof (Worker));
			if (workerComp != null) {
				if (workerComp.status == Worker.WorkerStatus.Waiting ||
					workerComp.status == Worker.WorkerStatus.GoBack ||
					workerComp.status == Worker.WorkerStatus.FinishWork) {
					returningWorkers++;
				}
			}
		}
		if (workersAvailableTextMesh) {
			workersAvailableTextMesh.text = "" + (returningWorkers + workersAvailable);
		}
		if (couriersAvailableTextMesh) {
			couriersAvailableTextMesh.text = couriersAvailable.ToString();
		}
		// When no pairing happens, nothing resets the timer, so OrganazieMailDelivery runs every
		// frame until one does.
		if (this.mailDeliveryGlobalCooldownTimer > manager.mailDeliveryGlobalCooldown)
		{
			OrganazieMailDelivery();
		}
		else
		{
			mailDeliveryGlobalCooldownTimer += Time.deltaTime;
		}
		if(status == BazaStatus.waitingStatus)
			waitingTimer += Time.deltaTime;
	}

    /// <summary>
    /// Returns the Waypoint2 of the first direct child of the waypoint container that has a Market
    /// component, or null when there is none.
    /// </summary>
    private Waypoint2 GetMarket()
	{
		foreach (Transform child in wpContGO.transform) {
			var market = child.GetComponent<Market>();
			if (market) {
				return child.GetComponent<Waypoint2>();
			}
		}
		return null;
	}

    /// <summary>
    /// Entering waitingStatus restarts waitingTimer. Returning to defaultStatus leaves the timer at
    /// its last value.
    /// </summary>
    public void SetStatus(BazaStatus newStatus)
    {
        switch (newStatus)
        {
            case BazaStatus.defaultStatus:
                this.status = BazaStatus.defaultStatus;
                break;

            case BazaStatus.waitingStatus:
                this.waitingTimer = 0.0f;
                this.status = BazaStatus.waitingStatus;
                break;
        }
    }

	//cost money
	public bool SendWorker(Waypoint2 targetWP)
	{
		// A dirt waypoint needs holeCleanCost gold and holeCleanOreCost ore; any other waypoint
		// needs blockCleanCost gold only. The price is taken only after a worker is found, so a
		// blocked route costs nothing. For example, gold 100 with a block cost of 30 leaves 70.
		if (targetWP.isDirt ? goldValue >= manager.holeCleanCost && oreValue >= manager.holeCleanOreCost : goldValue >= manager.blockCleanCost)
		{
			bool created = false;
			GameObject workerGO = ChooseOrCreateWorker(targetWP, out created);
			if (workerGO != null) {
				Worker comp = workerGO.GetComponent<Worker>();
				comp.baseWP = this.GetComponent<Waypoint2>();
				comp.speed = manager.workerSpeed;
				comp.SetStatus(Worker.WorkerStatus.Forward);
				comp.raschistkaTime = cleanMaxTime;
				comp.init();
				// Only a newly spawned worker is queued. AddCharToQueue books it out, and Update
				// enables it later. A reused worker keeps running with its new way.
				if (created)
				{
					comp.enabled = false;
					CommonActs.SetLayerRecursively(comp.gameObject, 8);
					AddCharToQueue(comp.gameObject);
				}
				if (!targetWP.isDirt) {
					goldValue -= manager.blockCleanCost;
				} else {
					goldValue -= manager.holeCleanCost;
					oreValue -= manager.holeCleanOreCost;
				}
				return true;
			}
			return false;
		} else {
			return false;
		}
	}

	/// <summary>
	/// The courier comes from ChooseOrCreateCourier, which checks the route from the base to
	/// targetWP. A new courier is enabled here, but AddCharToQueue disables it again until Update
	/// releases it.
	/// </summary>
	public bool SendCourierToPay(Waypoint2 targetWP)
	{
		bool created = false;
		GameObject courierGO = ChooseOrCreateCourier(targetWP, out created);
		if (courierGO != null) {
			Courier comp = courierGO.GetComponent<Courier>();
			comp.enabled = true;
			comp.baza = this.GetComponent<Waypoint2>();
			comp.init();
			comp.GoToPay(targetWP);
			if (created)
			{
				AddCharToQueue(comp.gameObject);
			}
			return true;
		}
		return false;
	}

	public bool SendCourierToTakeGift(Waypoint2 targetWP)
	{
		bool created = false;
		GameObject courierGO = ChooseOrCreateCourier(targetWP, out created);
		if (courierGO != null)
		{
			Courier comp = courierGO.GetComponent<Courier>();
			comp.enabled = true;
			comp.baza = this.GetComponent<Waypoint2>();
			comp.init();
			comp.TakeGift(targetWP);
			if (created)
			{
				AddCharToQueue(comp.gameObject);
			}
			return true;
		}
		return false;
	}


	/// <summary>
	/// The route runs from the market to the clicked house, so the courier is chosen relative to
	/// the market.
	/// </summary>
	public void SendCourierToClickDelivery(Waypoint2 houseWP) {
		Waypoint2 birjaWP = GetMarket();

		List<Waypoint2> wayToDomik = CommonActs.makeWay(birjaWP, houseWP);
		SendCourierToClickDelivery(birjaWP, wayToDomik);
	}


	/// <summary>
	/// The whole market-to-house route must be accepted before a courier is chosen. A new courier
	/// is booked out with CourierIsOut instead of the release queue. The destination house records
	/// it as ServingCourier.
	/// </summary>
	public void SendCourierToClickDelivery(Waypoint2 birja, List<Waypoint2> wayToDomik) {
		TraceRenderer trace;
		if (wayShowingSystem.ShowWay(wayToDomik, WayShowingSystem.WayType.simple, out trace))
		{
			bool created = false;
			GameObject courierGO = ChooseOrCreateCourier(birja, out created);
			if (courierGO != null) {
				Courier comp = courierGO.GetComponent<Courier>();
				comp.baza = this.GetComponent<Waypoint2>();
				comp.init();
				Waypoint2 domikWp = wayToDomik[wayToDomik.Count - 1];
				comp.DostavkaOnce(domikWp, birja, wayToDomik);
				if (created)
				{
					CourierIsOut(comp);
				}
				DeliveriesManager dm = domikWp.GetComponent<DeliveriesManager>();
				dm.ServingCourier = comp;
			}
			trace.Destroy();
		}
		else
		{
			trace.Show(true);
		}
	}

	/// <summary>
	/// Same flow as the click delivery, but the courier is chosen relative to the sending house.
	/// Returns true only when a courier was dispatched.
	/// </summary>
	public bool SendCourierToMailDelivery(Waypoint2 houseMailFrom, List<Waypoint2> wayToHouseMailTo)
	{
		Debug.Log("try order courier on baza");
		TraceRenderer trace;
		if (wayShowingSystem.ShowWay(wayToHouseMailTo, WayShowingSystem.WayType.simple, out trace))
		{
			bool created = false;
			GameObject courierGO = ChooseOrCreateCourier(houseMailFrom, out created);
			if (courierGO != null)
			{
				Courier comp = courierGO.GetComponent<Courier>();
				comp.baza = this.GetComponent<Waypoint2>();
				comp.init();
				Waypoint2 domikWp = wayToHouseMailTo[wayToHouseMailTo.Count - 1];
				comp.DeliveryMail(houseMailFrom, wayToHouseMailTo);
				if (created)
				{
					CourierIsOut(comp);
				}
				DeliveriesManager dm = domikWp.GetComponent<DeliveriesManager>();
				dm.ServingCourier = comp;
				return true;
			}
			trace.Destroy();
		}
		else
		{
			trace.Show(true);
			return false;
		}
		return false;
	}
	

	//cost money (pickup_cost)
	public bool SendCourierToPickUp(Waypoint2 targetWP) {
		bool created = false;
		GameObject courierGO = ChooseOrCreateCourier(targetWP, out created);
		if (courierGO != null) {
			Courier comp = courierGO.GetComponent<Courier>();
			comp.enabled = true;
			comp.baza = this.GetComponent<Waypoint2>();
			comp.init();
			comp.PickUp(targetWP);
			if (created)
			{
				AddCharToQueue(comp.gameObject);
			}
			return true;
		};
		return false;
	}

	//money++
	public bool SendCourierToUtilityCharge(Waypoint2 targetWP, House house) {
		// Refused unless the cursor is over the base at the moment of the call.
		if (this.hovered)
		{
			bool created = false;
			GameObject courierGO = ChooseOrCreateCourier(targetWP, out created);
			if (courierGO != null)
			{
				Courier comp = courierGO.GetComponent<Courier>();
				comp.enabled = true;
				comp.baza = this.GetComponent<Waypoint2>();
				comp.init();
				comp.UtilityCharge(targetWP);
				if (created)
				{
					AddCharToQueue(comp.gameObject);
				}
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// The courier is chosen relative to the market waypoint and is given a Courier component if
	/// its object lacks one.
	/// </summary>
	public bool AssignCourierToDomik(Waypoint2 targetWP, List<Waypoint2> selectedWay) {
		Debug.Log("sent to domik");
		bool created = false;
		GameObject courierGO = ChooseOrCreateCourier(marketWP, out created);
		if (courierGO != null) {
			var comp = courierGO.GetComponent<Courier>();
			if (comp == null) {
				comp = courierGO.AddComponent("Courier") as Courier;
			}
			comp.enabled = true;
			comp.baza = this.GetComponent<Waypoint2>();
			comp.init();
			comp.selectedWay = selectedWay;
			comp.Dostavka(targetWP, marketWP);
			DeliveriesManager dm = targetWP.GetComponent<DeliveriesManager>();
			dm.ServingCourier = comp;
			if (created)
			{
				AddCharToQueue(comp.gameObject);
			}
			return true;
		} else {
			return false;
		}
	}


	/// <summary>
	/// A worker outside is reusable only while Waiting or GoBack. FinishWork counts on the display
	/// but is not offered here.
	/// </summary>
	public List<GameObject> GetFreeWorkersGOList() {
		if (workersOutside.Count > 0)
		{
			var result = new List<GameObject>();
			for (int i = 0; i < workersOutside.Count; i++)
			{
				var comp = workersOutside[i].GetComponent<Worker>();
				if(comp == null)
				{
					Debug.LogError("Found worker GameObject without \"Worker\" component by \"" + this.gameObject.name + "\"" );
				}
				if (comp.status == Worker.WorkerStatus.GoBack || comp.status == Worker.WorkerStatus.Waiting)
				{
					result.Add(workersOutside[i]);
				}
			}
			return result;
		}
		return new List<GameObject>();
	}

	/// <summary>
	/// Compares the nearest reusable worker's distance with the path length from home. The home
	/// length is computed only when workersAvailable &gt; 0 and is otherwise MaxValue. Reuse wins
	/// when strictly closer or when no worker is at home: nearest outside 5 against home 8 reuses,
	/// against home 4 spawns. If the reuse route is rejected, null is returned without trying home.
	/// </summary>
	private GameObject ChooseOrCreateWorker(Waypoint2 targetWP, out bool created) {
		created = false;
		List<GameObject> newAndBackWorkers = new List<GameObject>();
		newAndBackWorkers = GetFreeWorkersGOList();

		float nearestCharDist = Single.MaxValue;
		Waypoint2 charWp = null;
		GameObject nearestCharGO = null;
		if (newAndBackWorkers.Count > 0) {
			nearestCharGO = CommonActs.GetNearestCharacter(newAndBackWorkers, targetWP, out charWp, out nearestCharDist);

		}
		Waypoint2 baseWp = gameObject.GetComponent<Waypoint2>();
		float charBaseDist = Single.MaxValue;
		if (workersAvailable > 0) {
			var wayToClick = CommonActs.makeWay(baseWp, targetWP);
			charBaseDist = CommonActs.GetWayDist(wayToClick);
		}
		if (nearestCharGO != null){
			if (nearestCharDist < charBaseDist || workersAvailable == 0) {
				var way = CommonActs.makeWay(charWp, targetWP);
				TraceRenderer trace;
				if (wayShowingSystem.ShowWay(way, WayShowingSystem.WayType.simple, out trace))
				{
					Worker comp = nearestCharGO.GetComponent<Worker>();
					comp.way = way;
					trace.Destroy();
					return nearestCharGO;
				}
				else
				{
					trace.Show(true);
					return null;
				}
			}
		}
		if (workersAvailable > 0)
		{
			// created is set before the route check, so callers must test the returned object for
			// null before trusting it.
			created = true;
			var way = CommonActs.makeWay(baseWp, targetWP);
			TraceRenderer trace;
			if (wayShowingSystem.ShowWay(way, WayShowingSystem.WayType.simple, out trace))
			{
				var newCharacter = Instantiate(manager.worker, transform.position, Quaternion.identity) as GameObject;
				newCharacter.transform.parent = manager.transform;
				Worker comp = newCharacter.GetComponent<Worker>();
				comp.way = way;
				trace.Destroy();
				return comp.gameObject;
			}
			else
			{
				trace.Show(true);
				return null;
			}
		}
		return null;
	}

	/// <summary>
	/// A courier outside counts as free when it is Waiting or GoBack and carries no cargo.
	/// </summary>
	public List<GameObject> GetFreeCouriersGOList() {
		if (couriersOutside.Count > 0)
		{
			var result = new List<GameObject>();
			for (int i = 0; i < couriersOutside.Count; i++)
			{
				var comp = couriersOutside[i].GetComponent<Courier>();
				if (comp._PersStatus == Courier.PersStatus.Waiting || comp._PersStatus == Courier.PersStatus.GoBack)
				{
					if (comp.cargo == Courier.PossibleCargo.none)
					{
						result.Add(couriersOutside[i]);
					}
				}
			}
			return result;
		}
		return new List<GameObject>();
	}
    /// <summary>
    /// Функция поиска курьера и при его отсутствии создание нового(Курьер для отправки на клетку)
    /// </summary>
    /// <param name="targetWP">Waypoint клетки на которую посылают курьера</param>
    /// <param name="created">Флаг создан или нет курьер</param>
    /// <returns>Возвратит созданного курьера</returns>
	private GameObject ChooseOrCreateCourier(Waypoint2 targetWP, out bool created) {
		created = false;
		Waypoint2 baseWp = gameObject.GetComponent<Waypoint2>();
		var wayToTarget = CommonActs.makeWay(baseWp, targetWP);
		TraceRenderer trace;
		//Проверка путей до курьера
		if (!wayShowingSystem.ShowWay(wayToTarget, WayShowingSystem.WayType.simple, out trace))
		{
			trace.Show(true);
			return null;
		}
		trace.Destroy();//Уничожение следа при успешном пути
		
		// No courier outside is reused here. A new one is spawned while couriersAvailable > 0, and
		// the count drops only when the caller books it out.
		if (couriersAvailable > 0)
		{
			created = true;
			GameObject newCourier;
			// Uses the bicycle prefab when the manager says couriers ride, otherwise the walking
			// one.
			if (manager.isCourierRiding)
			{
				newCourier = Instantiate(manager.courierBicycle, transform.position, Quaternion.identity) as GameObject;
			}
			else
			{
				newCourier = Instantiate(manager.courier, transform.position, Quaternion.identity) as GameObject;
			}
			newCourier.transform.parent = manager.transform;
			Courier comp = newCourier.GetComponent<Courier>();
			comp.way = wayToTarget;
			comp.ChangeCourierType(manager.isCourierRiding, true);
			return newCourier;
		}
		return null;
	}


	/// <summary>
	/// Same pattern as SendWorker, but with Mining status and no cost.
	/// </summary>
	public bool AssignWorkerToMine(Waypoint2 mineWP) {
		bool created = false;
		GameObject workerGo = ChooseOrCreateWorker(mineWP, out created);
		if (workerGo != null) {
			Worker comp = workerGo.GetComponent<Worker>();
			comp.baseWP = this.GetComponent<Waypoint2>();
			comp.speed = manager.workerSpeed;
			comp.SetStatus(Worker.WorkerStatus.Mining);
			comp.init();
			if (created)
			{
				comp.enabled = false;
				CommonActs.SetLayerRecursively(comp.gameObject, 8);
				AddCharToQueue(comp.gameObject);
			}
			return true;
		}
		return false;
	}


	/// <summary>
	/// Books the character out, lowering its availability count and adding it to the outside list,
	/// and disables its script so it stays at the base until Update releases it.
	/// </summary>
	private void AddCharToQueue(GameObject character)
	{
		CommonActs.SetLayerRecursively(character, 8);
		charactersQueue.Add(character);
		var worker = character.GetComponent<Worker>();
		if(worker != null)
		{	
			WorkerIsOut(worker);
			worker.enabled = false;
		}
		var courier = character.GetComponent<Courier>();
		if(courier != null)
		{
			CourierIsOut(courier);
			courier.enabled = false;
		}	
	}

	/// <summary>
	/// First checks that free outside workers plus workers at home cover workersNeededQuantity,
	/// then gold, then ore. Workers are then sent one per loop: a reused worker switches to
	/// GoingToRepair and drops out of the free list, and a spawned one lowers workersAvailable. For
	/// example, needing 3 with 1 free outside and 2 at home passes. Gold and ore are charged only
	/// after every worker left. A failure midway returns false with earlier workers already sent.
	/// </summary>
	public bool AssignWorkersToRepair(Waypoint2 targetWP, int workersNeededQuantity, int OrePrice, int GoldPrice)
	{
		List<GameObject> newAndBackWorkers = new List<GameObject>();
		newAndBackWorkers = GetFreeWorkersGOList();
		if (newAndBackWorkers.Count + this.workersAvailable >= workersNeededQuantity) {
			//business logic
			if (this.goldValue >= GoldPrice)
			{
				if (this.oreValue >= OrePrice)
				{
					for (int i = 0; i < workersNeededQuantity; i++)
					{
						bool created = false;
						var workerGo = ChooseOrCreateWorker(targetWP, out created);
						if (workerGo != null)
						{
							Worker comp = workerGo.GetComponent<Worker>();
							comp.baseWP = this.GetComponent<Waypoint2>();
							comp.speed = manager.workerSpeed;
							comp.SetStatus(Worker.WorkerStatus.GoingToRepair);
							comp.init();
							if (created)
							{
								AddCharToQueue(comp.gameObject);
							}
						}
						else
						{
							return false;
						}
					}
					this.oreValue -= OrePrice;
					this.goldValue -= GoldPrice;
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		} else {
			return false;
		}
	}

	void CourierIsOut(Courier courierOut) {
		this.couriersAvailable -= 1;
		this.couriersOutside.Add(courierOut.gameObject);
	}

	void WorkerIsOut(Worker workerOut) {
		this.workersAvailable -= 1;
		this.workersOutside.Add(workerOut.gameObject);
	}

	void CourierIsBack(Courier courierBack) {
		// Ore carried home is credited before the courier is counted as available again.
		if (courierBack.cargo == Courier.PossibleCargo.oreChunk)
		{
			oreValue += courierBack.cargoAmount;
		}

		this.couriersAvailable += 1;
		for (int i = 0; i < couriersOutside.Count; i++) {
			// Only the first matching entry is removed.
			if (this.couriersOutside[i].gameObject == courierBack.gameObject) {
				this.couriersOutside.RemoveAt(i);
				break;
			}
		}
	}

	void WorkerIsBack(Worker workerBack) {
		this.workersAvailable += 1;
		for (int i = 0; i < workersOutside.Count; i++) {
			if (this.workersOutside[i].gameObject == workerBack.gameObject) {
				this.workersOutside.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Besides adding gold, this plays the income sound and starts the gold blink coroutine with
	/// the manager's message delay.
	/// </summary>
	public void CourierEarned(int earnedGold) {
		goldValue += earnedGold;
		BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.GoldIncome, true, false);
		StartCoroutine(manager.interfaceBlinker.BlinkGold(manager.gameMessageDelay));
	}

	public void CourierBringsGift()
	{
		// Shows the achievement message through the Dialog found in Start.
		dialog.ShowMessage("GAME.ACHIEVEMENT_UNLOCKED");
	}

	public void CourierPaidPenalty(int penaltySize) {
		goldValue -= penaltySize;
	}

	/// <summary>
	/// Does nothing when gold is below the price. The same holds for HireWorker.
	/// </summary>
	public void HireCourier() {
		if (goldValue >= manager.courierPrice) {
			couriersAvailable++;
			goldValue -= manager.courierPrice;
		}
	}

	public void HireWorker() {
		if (goldValue >= manager.workerPrice) {
			this.workersAvailable++;
			goldValue -= manager.workerPrice;
		}
	}

	public House[] GetDomiks() {
		return houses;
	}

	public void OnOnProposalChosenEvent(Market.Proposal proposal)
	{
		// Copying to a local before the null test means a handler removed between the test and the
		// call cannot cause a null call.
		OnProposalChosenEventHandler handler = OnProposalChosenEvent;
		if (handler != null) handler(this, proposal);
	}

	/// <summary>
	/// Returns 0 on success and 1 on any refusal: not enough gold or ore, no courier at home, or a
	/// rejected route. Buying pays gold and selling pays ore, each deducted only after the courier
	/// left and the event fired.
	/// </summary>
	public int UserShoping(Market.Proposal chosenProposal)
	{
		if (chosenProposal.userBuys)
		{
			if (goldValue >= chosenProposal.gold)
			{
				if (couriersAvailable > 0)
				{
					if (SendCourierShopping(chosenProposal))
					{
						OnOnProposalChosenEvent(chosenProposal);
						goldValue -= chosenProposal.gold;
					}
					else
					{
						return 1;
					}
				}
				else return 1;
			}
			else return 1;
		}
		else if (!chosenProposal.userBuys)
		{
			if (oreValue >= chosenProposal.ore)
			{
				if (couriersAvailable > 0)
				{
					if (SendCourierShopping(chosenProposal))
					{
						OnOnProposalChosenEvent(chosenProposal);
						oreValue -= chosenProposal.ore;
					}
					else
					{
						return 1;
					}
				}
				else return 1;
			}
			else return 1;
		}
		return 0;
	}

	/// <summary>
	/// This always spawns a fresh courier rather than reusing one. A purchase carries money equal
	/// to the proposal's gold, a sale carries an ore chunk of the proposal's ore. The courier is
	/// booked out at once with CourierIsOut instead of the release queue.
	/// </summary>
	private bool SendCourierShopping(Market.Proposal chosenProposal)
	{
		TraceRenderer trace;
		List<Waypoint2> way = CommonActs.makeWay(this.GetComponent<Waypoint2>(), marketWP);
		if (wayShowingSystem.ShowWay(way, WayShowingSystem.WayType.simple, out trace))
		{
			GameObject newCourier;
			if (manager.isCourierRiding)
			{
				newCourier = Instantiate(manager.courierBicycle, transform.position, Quaternion.identity) as GameObject;
			}
			else
			{
				newCourier = Instantiate(manager.courier, transform.position, Quaternion.identity) as GameObject;
			}
			Courier comp = newCourier.GetComponent<Courier>();
			newCourier.transform.parent = manager.transform;
			comp.enabled = true;
			comp.baza = this.GetComponent<Waypoint2>();
			comp.way = CommonActs.makeWay(comp.baza, marketWP);
			comp.target = marketWP;
			comp.market = marketWP;
			comp.baza = this.GetComponent<Waypoint2>();
			if (chosenProposal.userBuys)
			{
				comp.cargo = Courier.PossibleCargo.money;
				comp.cargoAmount = chosenProposal.gold;
				comp.ChangeCourierType(manager.isCourierRiding, true);
			}
			else
			{
				comp.ChangeCourierType(manager.isCourierRiding, true);
				comp.cargo = Courier.PossibleCargo.oreChunk;
				comp.cargoAmount = chosenProposal.ore;
			}

			comp.Shopping(chosenProposal);
			CourierIsOut(comp);
			trace.Destroy();
			return true;
		}
		else
		{
			trace.Show(true);
			return false;
		}
	}

	/// <summary>
	/// Spawns a courier prefab under the scene root and swaps its Courier script for
	/// DynamiteCourier. No courier count is checked or changed. Destroy takes effect at the end of
	/// the frame, so both scripts briefly coexist.
	/// </summary>
	public bool SendDynamiteCourier()
	{
		TraceRenderer trace;
		List<Waypoint2> way = CommonActs.makeWay(this.GetComponent<Waypoint2>(), marketWP);
		if (wayShowingSystem.ShowWay(way, WayShowingSystem.WayType.simple, out trace))
		{
			GameObject newCourier;
			if (manager.isCourierRiding)
			{
				newCourier = Instantiate(manager.courierBicycle, transform.position, Quaternion.identity) as GameObject;
			}
			else
			{
				newCourier = Instantiate(manager.courier, transform.position, Quaternion.identity) as GameObject;
			}
			newCourier.transform.parent = transform.root;
			Destroy(newCourier.GetComponent<Courier>());
			newCourier.AddComponent<DynamiteCourier>();
			trace.Destroy();
			return true;
		}
		else
		{
			trace.Show(true);
			return false;
		}
	}

	/// <summary>
	/// Forces a specific sender–receiver pair. Both must be non-null and neither house broken nor
	/// unbuilt; upgraded houses are allowed, unlike the automatic pairing. The free and busy lists
	/// are not updated.
	/// </summary>
	public bool OrganizeMailDeliveryForTutorial(DeliveriesManager sender, DeliveriesManager reciever)
	{
		if (sender == null && reciever == null)
		{
			Debug.LogError("Cannot organize mail delivery. Sender and Reciever is null");
			return false;
		}
		if (sender == null)
		{
			Debug.LogError("Cannot organize mail delivery. Sender is null");
			return false;
		}
		if (reciever == null)
		{
			Debug.LogError("Cannot organize mail delivery. Reciever is null");
			return false;
		}
		var senderHouse = sender.houseObj;
		var recieverHouse = reciever.houseObj;
		var senderBool = senderHouse.status != House.HouseStates.broken && senderHouse.status != House.HouseStates.unbuilt;
		var recieverBool = recieverHouse.status != House.HouseStates.broken && recieverHouse.status != House.HouseStates.unbuilt;
		if (!senderBool && !recieverBool)
		{
			Debug.LogError("Cannot organize mail. Sender and reciever have unsuitable state");
			return false;
		}
		if (!senderBool)
		{
			Debug.LogError("Cannot organize mail. Sender have unsuitable state");
			return false;
		}
		if (!recieverBool)
		{
			Debug.LogError("Cannot organize mail. Reciever have unsuitable state");
			return false;
		}
		// When the sender is currently awaiting mail for a different pairing, the request is
		// refused if either side has a serving courier; otherwise the sender's current delivery is
		// ended first.
		if (sender.status == DeliveriesManager.DeliveriesManagerStatuses.needMail && sender.recieverDM != reciever)
		{
			if (sender.ServingCourier != null || reciever.ServingCourier != null)
			{
				Debug.LogError("Cannot organize mail. Sender is already bisy in delivering mail");
				return false;
			}
			else
			{
				if (sender.status == DeliveriesManager.DeliveriesManagerStatuses.needMail && sender.recieverDM == reciever)
				{
					Debug.LogError("Cannot organize mail. Sender and reciever are already bisy in delivering mail");
					return false;
				}
				sender.EndMailDelivery();
			}
		}
		sender.status = DeliveriesManager.DeliveriesManagerStatuses.haveMail;
		
		sender.recieverDM = reciever;

		reciever.status = DeliveriesManager.DeliveriesManagerStatuses.needMail;
		
		
		reciever.senderDM = sender;
		mailDeliveryGlobalCooldownTimer = 0;
		return true;
	}

	/// <summary>
	/// Runs in four steps: return ready houses to the free list, pull unready ones out, serve the
	/// first-serving line, and otherwise pair two random free houses. At most one pair is made per
	/// call.
	/// </summary>
	private void OrganazieMailDelivery()
	{ 
		//Houses that are ready for mail again go back to the free list
		for (int i = 0; i < mailDeliveryNotFreeHouses.Count; )
		{
			var curHouse = mailDeliveryNotFreeHouses[i];
			var dm = curHouse.GetComponent<DeliveriesManager>();
			// A house rejoins the free list only when it is in the simple state, its manager is
			// idle, no construction is ordered and its manager reports ReadyToMail.
			if (curHouse.status == House.HouseStates.simple && dm.status == DeliveriesManager.DeliveriesManagerStatuses.defaultStatus && !curHouse.stateSwitcher.orderedConstruction && dm.ReadyToMail)
			{
				mailDeliveryFreeHouses.Add(curHouse);
				mailDeliveryNotFreeHouses.Remove(curHouse);
			}
			else
			{
				i++;
			}	
		}
		//Houses that are no longer ready for mail leave the free list
		for (int i = 0; i < mailDeliveryFreeHouses.Count; )
		{
			// An ordered construction or a manager no longer ReadyToMail sends a free house back
			// to the busy list.
			if (mailDeliveryFreeHouses[i].stateSwitcher.orderedConstruction ||
			   !mailDeliveryFreeHouses[i].GetComponent<DeliveriesManager>().ReadyToMail)
			{
				mailDeliveryNotFreeHouses.Add(mailDeliveryFreeHouses[i]);
				mailDeliveryFreeHouses.Remove(mailDeliveryFreeHouses[i]);
			}
			else
			{
				i++;
			}
		}

		//Do we have a house waiting for new mail? Produce it!
		if (firstServingLine.Count > 0 && mailDeliveryFreeHouses.Count > 0)
		{
			DeliveriesManager dmSender = null;
			DeliveriesManager dmReciever = null;
			// The first house in the line whose status is not broken, unbuilt or upgraded becomes
			// the sender. Unsuitable houses keep their place in the line.
			for (int i = 0; i < firstServingLine.Count; i++)
			{
				if (firstServingLine[i].status != House.HouseStates.broken &&
					firstServingLine[i].status != House.HouseStates.unbuilt &&
					firstServingLine[i].status != House.HouseStates.elUpgraded &&
					firstServingLine[i].status != House.HouseStates.waterUpgraded &&
					firstServingLine[i].status != House.HouseStates.fullyUpgraded)
				{
					dmSender = firstServingLine[i].GetComponent<DeliveriesManager>();
					mailDeliveryNotFreeHouses.Add(firstServingLine[i]);
					firstServingLine.RemoveAt(i);
					break;
				}
			}
			if (dmSender != null)
			{
				if (mailDeliveryFreeHouses.Count > 0)
				{

					// Random.Range with integers excludes the upper bound, so the index always
					// lies within the list.
					var newRecieverHouse = mailDeliveryFreeHouses[Random.Range(0, mailDeliveryFreeHouses.Count)];
					mailDeliveryNotFreeHouses.Add(newRecieverHouse);
					mailDeliveryFreeHouses.Remove(newRecieverHouse);
					dmReciever = newRecieverHouse.GetComponent<DeliveriesManager>();
					dmReciever.senderDM = dmSender;
					dmReciever.status = DeliveriesManager.DeliveriesManagerStatuses.needMail;
					dmSender.recieverDM = dmReciever;
					dmSender.status = DeliveriesManager.DeliveriesManagerStatuses.haveMail;
					mailDeliveryGlobalCooldownTimer = 0;
				}
				// Once a sender was taken from the line, the random pairing below is skipped for
				// this call.
				return;
			}
		}

		//Pair two random free houses as sender and reciever
		if (mailDeliveryFreeHouses.Count >= 2)
		{
			// The sender leaves the free list before the receiver is drawn, so a house can never
			// be paired with itself. With exactly 2 free houses, both are used.
			var newSenderHouse = mailDeliveryFreeHouses[Random.Range(0, mailDeliveryFreeHouses.Count)];
			mailDeliveryNotFreeHouses.Add(newSenderHouse);
			mailDeliveryFreeHouses.Remove(newSenderHouse);
			var dmSender = newSenderHouse.GetComponent<DeliveriesManager>();
			var newRecieverHouse = mailDeliveryFreeHouses[Random.Range(0, mailDeliveryFreeHouses.Count)];
			mailDeliveryNotFreeHouses.Add(newRecieverHouse);
			mailDeliveryFreeHouses.Remove(newRecieverHouse);
			var dmReciever = newRecieverHouse.GetComponent<DeliveriesManager>();

			dmSender.recieverDM = dmReciever;
			dmReciever.senderDM = dmSender;


			dmReciever.status = DeliveriesManager.DeliveriesManagerStatuses.needMail;
			dmSender.status = DeliveriesManager.DeliveriesManagerStatuses.haveMail;
			mailDeliveryGlobalCooldownTimer = 0;
		}
	}

	/// <summary>
	/// Unity calls these when the cursor enters or leaves this object's collider.
	/// </summary>
	void OnMouseEnter()
	{	
		this.hovered = true;
	}
	void OnMouseExit()
	{
		this.hovered = false;
	}
}
