/*
 * Drives the icon over an unbuilt water tank, showing the build offer while the tank is selected
 * and a progress bar once construction is ordered. Each frame, Update reads the tank's status and
 * order flags to choose which objects sit on layer 0, and checks the base's gold, ore and workers
 * against the manager's water tank prices. A click asks the base to assign workers and pay,
 * marking the tank as ordered with ready as its target. Otherwise it shows a panel of the missing
 * resources. Hovering shows a price panel, and leaving the icon or a timer removes it.
 */
using UnityEngine;

public class BrokenWaterTankIcon : AbstractHouseIcon {

    private WaterTank wt;
    DefHighlight highlight;

    private GameObject infoPanGO;
    public Transform infoPanPos;

	// Use this for initialization
	void Start () {
		manager = CommonActs.GetManager(this);
		wt = transform.parent.GetComponent<WaterTank>();
		highlight = transform.parent.GetComponent<DefHighlight>();
		maxSize = base.transform.localScale.x * maxScale;
		// growStep is the size gap divided by pulseCycleTime and by 2: scale 1, maxScale 1.4 and
		// cycle 2 give maxSize 1.4 and growStep 0.1.
		growStep = (maxSize - base.transform.localScale.x)/pulseCycleTime/2;
	    origSize = base.transform.localScale.x;
	    okIcon.layer = 8; 
        defaultMat = renderer.material;
    }
    private float infoPanTimer = 0.0f;
    private float infoPanTime = 2.0f;
	// Update is called once per frame
	void Update () {
		if(highlight.IsSelected){
			if(wt.status == WaterTank.WaterTankStatuses.unbuilt)
			{
                if (!wt.orderedConstruction && !wt.isConstructing)
                {
                    Baza ba = manager.BazaGO.GetComponent<Baza>();
                    // Workers count both available ones and those in the free list, so a price of
                    // 3 with 1 available and 1 free is short.
                    if((manager.waterTankBuildGoldPrice > ba.goldValue) ||
                        (manager.waterTankBuildOrePrice > ba.oreValue) || 
                        (manager.waterTankBuildWorkers > (ba.workersAvailable + ba.GetFreeWorkersGOList().Count)))
                    {
                        isEnoughResources = false;
                        
                    }
                    else
                    {
                        isEnoughResources = true;
                    }
                }
		        IconOn();
                if (!wt.orderedConstruction)
                {
                    AnimateIcon();
                }
			}
			else
			{
				IconOff();
			}
		}
		else
		{
			if(wt.orderedConstruction){
				IconOn();
				RestoreIcon();
				// Before building starts, the ok icon is on layer 0 and the bar on 8; during
				// building they swap and the bar's shader gets the tank's progress.
				if(!wt.isConstructing){
					okIcon.layer = 0;
					progressBar.layer = 8;
				}else{
					okIcon.layer = 8;
					progressBar.layer = 0;
					progressBar.renderer.material.SetFloat("_Progress", wt.GetConstructionProgress());
				}
			}
			else{
				progressBar.layer = 8;
				IconOff();
			}
		}
        // The timer runs only once it is above zero, which only a failed click sets; a hover panel
        // keeps timer 0 and is removed by OnMouseExit instead.
        if (infoPanGO && infoPanTimer > 0.0f && infoPanTimer < infoPanTime)
        {
            infoPanTimer += Time.deltaTime;
        }
        else if (infoPanGO && infoPanTimer >= infoPanTime) 
        {
            Destroy(infoPanGO);
            infoPanTimer = 0.0f;
        }
	}

	protected override void IconOn()
	{
		gameObject.layer = 0;
		// started keeps the checkWay coroutine from being launched more than once.
		if(!started)
		{
			started = true;
			StartCoroutine("checkWay");
		}
	}
	void OnMouseDown()
	{
		Baza ba = manager.BazaGO.GetComponent<Baza>();
		Waypoint2 wp = wt.GetComponent<Waypoint2>();
        // Once orderedConstruction is set, further clicks do nothing.
        if (!wt.orderedConstruction)
        {
            if (ba.AssignWorkersToRepair(wp, manager.waterTankBuildWorkers, manager.waterTankBuildOrePrice,
                                         manager.waterTankBuildGoldPrice))
            {
                wt.orderedConstruction = true;
                wt.targetStatus = WaterTank.WaterTankStatuses.ready;

            }
            else
            {
                if (infoPanGO)
                    Destroy(infoPanGO);
                // A slot holds a price only where the base falls short, else 0: gold price 50
                // against 30 in stock gives 50, 0, 0, 0. The fourth slot is never filled.
                int[] ress = new int[4];
                infoPanGO = CommonActs.InstantiateInfoPan(transform, wt.gameObject);
                
                if (manager.waterTankBuildGoldPrice > ba.goldValue)
                {
                    ress[0] = manager.waterTankBuildGoldPrice;
                }              
                if (manager.waterTankBuildOrePrice > ba.oreValue)
                {
                    ress[1] = manager.waterTankBuildOrePrice;
                }               
                if (manager.waterTankBuildWorkers > (ba.workersAvailable + ba.GetFreeWorkersGOList().Count))
                {
                    ress[2] = manager.waterTankBuildWorkers;
                }

                ba.dialog.ShowMessageInfoPanel(ress[0], ress[1], ress[2], ress[3], infoPanGO);
                // Starting at deltaTime instead of 0 lets Update count this panel toward its
                // two-second removal.
                infoPanTimer = Time.deltaTime;
            }
        }
    }
    void OnMouseOver()
    {
        // A hover panel is made only in def mode, before the build is ordered, and when no panel
        // is already shown.
        if (manager.curMode == LevelManager.GameMode.def && !wt.orderedConstruction && infoPanGO == null && infoPanPos != null)
        {
            infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, wt.gameObject);
            if (infoPanGO)
            {
                InfoPan infoPanScript = infoPanGO.GetComponent<InfoPan>();
                Baza ba = manager.BazaGO.GetComponent<Baza>();
                if (infoPanScript != null)
                {
                    infoPanScript.gold = manager.waterTankBuildGoldPrice;

                    infoPanScript.goldPlus = false;

                    infoPanScript.ore = manager.waterTankBuildOrePrice;

                    infoPanScript.orePlus = false;

                    infoPanScript.workers = manager.waterTankBuildWorkers;

                    infoPanScript.negative = false;

                    infoPanScript.Init(System.Convert.ToString(ba.dialog.BuildingNames["Water_tank"]), ba);
                }
                else
                {
                    Destroy(infoPanGO);
                    Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name +
                        " for " + gameObject.name);
                }
            }
        }
    }

    void OnMouseExit()
    {
        if (infoPanGO != null)
        {
            InfoPan infoPanScript = infoPanGO.GetComponent<InfoPan>();
            // Panels not marked negative close on exit; a negative one stays until its timer has
            // run the full time.
            if (!infoPanScript.negative)
            {
                Destroy(infoPanGO);
            }
            else if (infoPanTimer >= infoPanTime)
            {
                Destroy(infoPanGO);
                infoPanTimer = 0.0f;
            }
        }
    }
}
