/*
 * Icon for a house that is unbuilt or broken, shown while the house is selected or its
 * construction has been ordered. Update picks build or repair materials, tracks whether the base
 * has enough gold, ore and workers, and shows the progress bar and ok icon. Clicking tries to
 * assign workers from the base, and hovering opens a price panel. A missing-resources panel opened
 * by a failed click is closed by Update after infoPanTime seconds, through the shared infoPanGO
 * and infoPanTimer.
 */
using UnityEngine;

public class BrokenHouseIcon : AbstractHouseIcon 
{
	DeliveriesManager deliveriesManager;
	GameObject infoPanGO;
	public Transform infoPanPos;

	public Material buildMat, buildDarkMat, repairMat, repairDarkMat;
	Baza baza;

	float infoPanTimer;
	float infoPanTime = 2f;

	// Use this for initialization
	void Start () 
	{
		// This overrides the inspector value, so pulses here span 1.2 times the original scale.
		maxScale = 1.2f;
		manager = CommonActs.GetManager(this);
		baza = manager.BazaGO.GetComponent<Baza>();
		// house is still null at this point, so GetDeliveriesManager walks up the parents. If none
		// is found, the House is searched the same way, but Update keeps the icon off because it
		// needs both.
		deliveriesManager = GetDeliveriesManager();
		if (deliveriesManager != null)
			house = deliveriesManager.GetComponent<House>();
		else
			house = GetHouse();
		if (house == null || !house.highlight.IsSelected)
			gameObject.layer = 8; // iconsOnInit
		okIcon.layer = 8;
		maxSize = transform.localScale.x * maxScale;
		growStep =(maxSize - transform.localScale.x) / pulseCycleTime / 2;
		origSize = transform.localScale.x;
		defaultMat = gameObject.renderer.material;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The progress bar and ok icon are hidden each frame and shown again only by the branches
		// below.
		progressBar.layer = 8;
		okIcon.layer = 8;

		// A timed panel counts up from its first frame and is destroyed once it reaches
		// infoPanTime (2 s).
		if (infoPanGO && infoPanTimer > 0f && infoPanTimer < infoPanTime)
			infoPanTimer += Time.deltaTime;
		else
			if (infoPanGO && infoPanTimer >= infoPanTime)
			{
				Destroy(infoPanGO);
				infoPanTimer = 0f;
			}
		if (deliveriesManager && house)
		{
			if (house.highlight.IsSelected || house.stateSwitcher.orderedConstruction)
			{
				if (house.status == House.HouseStates.broken || house.status == House.HouseStates.unbuilt)
				{
					/// checking enough resources
					if (house.status == House.HouseStates.unbuilt)
					{
						defaultMat = buildMat;
						inaccessibleMat = buildDarkMat;
						// Resources are rechecked only when no construction is ordered or running.
						// During such a job, isEnoughResources keeps the value it had before.
						if (!house.stateSwitcher.orderedConstruction && !house.stateSwitcher.IsConstructing)
						{
							if (manager.houseBuildGoldPrice > baza.goldValue ||
							    manager.houseBuildOrePrice > baza.oreValue ||
							    manager.houseBuildWorkers > baza.workersAvailable + baza.GetFreeWorkersGOList().Count)
								isEnoughResources = false;
							else
								isEnoughResources = true;
						}
					}
					else
						if (house.status == House.HouseStates.broken)
						{
							defaultMat = repairMat;
							inaccessibleMat = repairDarkMat;
							if (!house.stateSwitcher.orderedConstruction && !house.stateSwitcher.IsConstructing)
							{
								if (manager.houseRepairGoldPrice > baza.goldValue ||
								    manager.houseRepairOrePrice > baza.oreValue ||
								    manager.houseRepairWorkers > baza.workersAvailable + baza.GetFreeWorkersGOList().Count)
									isEnoughResources = false;
								else
									isEnoughResources = true;
							}

						}

					if (manager.curMode == LevelManager.GameMode.def)
					{
						progressBar.layer = 0;
						IconOn();
						progressBar.renderer.material.SetFloat("_Progress", house.stateSwitcher.GetConstructionProgress());
						if (house.stateSwitcher.orderedConstruction && !house.stateSwitcher.IsConstructing)
							okIcon.layer = 0;
						// Here the icon rests at its original scale instead of pulsing.
						RestoreIcon();
					}	
					else
						IconOff();
					if (manager.curMode == LevelManager.GameMode.waySelect) 
						IconOff();
				}
				else
					IconOff();
			}
			else
				IconOff();
		}
		else
			IconOff();
	}

	protected override void RestoreIcon()
	{
		transform.localScale = new Vector3(origSize, origSize, 1f);
	}

	///<summary>
	/// Icon becomes visible and starts checking the way.
	///</summary>
	protected override void IconOn()
	{
		gameObject.layer = 0; // default
		if (!started)
		{
			started = true;
			StartCoroutine("checkWay");
		}
	}	
	
	///<summary>
	/// Returns deliveries manager component of the house or of the nearest parent.
	///</summary>
	private DeliveriesManager GetDeliveriesManager()
	{
		// Returns the House's DeliveriesManager when house is set. Otherwise it returns the first
		// one found on the parent, grandparent and further up, or null.
		if (house != null)
			return house.GetComponent<DeliveriesManager>();
		DeliveriesManager deliveriesManager = null;
		for (Transform tempTr = transform.parent; deliveriesManager == null && tempTr != null; deliveriesManager = tempTr.GetComponent<DeliveriesManager>(), tempTr = tempTr.transform.parent){}
		return deliveriesManager;
	}

	///<summary>
	/// Assigns workers to repair or build the house or shows the missing resources
	///</summary>
	void OnMouseDown()
	{
		HouseStateSwitcher thStateswitcher = house.stateSwitcher;
		Baza baza = manager.BazaGO.GetComponent<Baza>();
		if (!house.stateSwitcher.orderedConstruction)
		{
			thStateswitcher.Config(House.HouseStates.simple);
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true);
			if (house.status == House.HouseStates.broken)
			{
				if (!baza.AssignWorkersToRepair(thStateswitcher.thisWP, manager.houseRepairWorkers, manager.houseRepairOrePrice, manager.houseRepairGoldPrice))
				{
					// On failure the order flag is cleared, so Update and the click and hover
					// handlers treat the house as unordered again. The cost array marks only the
					// resources that are short, as gold, ore, workers, with slot 3 left at 0.
					thStateswitcher.orderedConstruction = false;
					if (infoPanGO)
						Destroy(infoPanGO);
					int[] cost = new int[4];
					infoPanGO = CommonActs.InstantiateInfoPan(transform, house.gameObject);
					if (manager.houseRepairGoldPrice > baza.goldValue)
						cost[0] = manager.houseRepairGoldPrice;
					if (manager.houseRepairOrePrice > baza.oreValue)
						cost[1] = manager.houseRepairOrePrice;
					if (manager.houseRepairWorkers > baza.workersAvailable + baza.GetFreeWorkersGOList().Count)
						cost[2] = manager.houseRepairWorkers;

					baza.dialog.ShowMessageInfoPanel(cost[0], cost[1], cost[2], cost[3], infoPanGO);
					infoPanTimer = Time.deltaTime;
				}
			}
			else
			{
				// An unbuilt house uses the build prices. For a status that is neither broken nor
				// unbuilt, nothing is assigned.
				if (house.status == House.HouseStates.unbuilt &&
				    !baza.AssignWorkersToRepair(thStateswitcher.thisWP, manager.houseBuildWorkers, manager.houseBuildOrePrice, manager.houseBuildGoldPrice))
				{
					thStateswitcher.orderedConstruction = false;
					if (infoPanGO)
						Destroy(infoPanGO);
					int[] cost = new int[4];
					infoPanGO = CommonActs.InstantiateInfoPan(transform, house.gameObject);
					if (manager.houseBuildGoldPrice > baza.goldValue)
						cost[0] = manager.houseBuildGoldPrice;
					if (manager.houseBuildOrePrice > baza.oreValue)
						cost[1] = manager.houseBuildOrePrice;
					if (manager.houseBuildWorkers > baza.workersAvailable + baza.GetFreeWorkersGOList().Count)
						cost[2] = manager.houseBuildWorkers;

					baza.dialog.ShowMessageInfoPanel(cost[0], cost[1], cost[2], cost[3], infoPanGO);
					infoPanTimer = Time.deltaTime;
				}
			}
		}
		
	}


	void OnMouseEnter()
	{
		// Hover panels appear only in the default mode and before construction is ordered.
		if (manager.curMode == LevelManager.GameMode.def && !house.stateSwitcher.orderedConstruction) //will work only if there is no other windows
		{
			if (infoPanGO == null && infoPanPos != null)
			{
				infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, house.gameObject);
				if (infoPanGO)
				{
					InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
					if (infoPan != null)
					{
						if (house.status == House.HouseStates.broken)
						{
							infoPan.gold = manager.houseRepairGoldPrice;
							infoPan.goldPlus = false;
							infoPan.ore = manager.houseRepairOrePrice;
							infoPan.orePlus = false;
							infoPan.workers = manager.houseRepairWorkers;
						}
						else
						{
							if (house.status == House.HouseStates.unbuilt)
							{
								infoPan.gold = manager.houseBuildGoldPrice;
								infoPan.goldPlus = false;
								infoPan.ore = manager.houseBuildOrePrice;
								infoPan.orePlus = false;
								infoPan.workers = manager.houseBuildWorkers;
							}
						}
						// Marking the panel non-negative lets OnMouseExit close it as soon as the
						// mouse leaves.
						infoPan.negative = false;
						infoPan.Init(System.Convert.ToString(baza.dialog.BuildingNames["House"]), baza);
					}
					else
					{
						Destroy (infoPanGO);
						// Destroy is deferred to the end of the frame, so the name is still
						// readable here.
						Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
					}
				}
			}
		}
	}

	void OnMouseExit()
	{
		if (infoPanGO != null)
		{
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
			// A panel marked negative is closed here only once infoPanTimer has reached
			// infoPanTime.
			if (!infoPan.negative)
			{
				Destroy(infoPanGO);
			}
			else if (infoPanTimer >= infoPanTime)
			{
				Destroy(infoPanGO);
				infoPanTimer = 0f;
			}
		}
	}

}
