/*
 * Tracks a house's upgrade state and runs its utility-charge cycle. Start reads the charge size
 * and timings from the level manager, doubling the size for a fully upgraded house, and subscribes
 * each listed water tank and power plant to this house's highlight. Once the house has a water,
 * electric or full upgrade and is not being built, Update fills one timer until a charge is ready.
 * It then reuses that timer to age the charge until it expires, unless endless life is set. A
 * courier ends a collected charge through OnCourierGotCharge, and SetStatus keeps the doubled size
 * in step when the house becomes fully upgraded.
 */
using UnityEngine;
using System.Collections.Generic;

public class House : MonoBehaviour {
    public HouseStates status;
    public HouseStateSwitcher stateSwitcher;
    DeliveriesManager deliveriesManager;
    public GameObject waterTowerGO;
    public GameObject windGeneratorGO;

	public bool utilityChargeReady;
	public HouseHighlight highlight;
	public float utilityChargeTimer;
	public float utilityChargeTime=25;
	public float utilityChargeLifeTime=15;
	public int utilityChargeSize=50;
	public bool utilityChargeIconClicked;
	public bool utilityChargeCourierSend;
	LevelManager manager;
    public float l;
	bool utilityChargeEndlessLife;
    public List<WaterTank> waterTanks = new List<WaterTank>();
    public List<PowerPlant> powerPlants = new List<PowerPlant>();
    public enum HouseStates { unbuilt, broken, simple, waterUpgraded, elUpgraded, fullyUpgraded };
    // Use this for initialization
    void Start() {


		// The manager must be fetched first, because the size and timing reads below replace the
		// inspector defaults.
		manager =  CommonActs.GetManager(this);
		deliveriesManager = GetComponent<DeliveriesManager>();
		highlight = GetComponent<HouseHighlight>();

		if(status==HouseStates.fullyUpgraded){
			utilityChargeSize=manager.utilityCharge*2;
		}
		else{
			utilityChargeSize=manager.utilityCharge;
		}

		utilityChargeTime = manager.utilityChargeTime;
		utilityChargeLifeTime = manager.utilityChargeLifeTime;

        // The looping clip starts at a random point, so each house begins at a different place in
        // the animation.
        if (stateSwitcher.spriteObj.animation && stateSwitcher.spriteObj.animation["HouseOnWater"]) {
            l = stateSwitcher.spriteObj.animation["HouseOnWater"].length;
            stateSwitcher.spriteObj.animation["HouseOnWater"].time = Random.Range(0f, l);
        }

        if (waterTanks.Count > 0) {
            for (int i = 0; i < waterTanks.Count; i++) {
                WaterTank wt = waterTanks[i];
                if (wt != null) {
                    wt.GetComponent<DefHighlight>().GiveSubscriptionTo(highlight);
                } else {
                    // Null entries are removed in place, and i-- keeps the index on the element
                    // that slid down. For example, in [A, null, B] removing index 1 moves B to
                    // index 1, and B is checked next.
                    waterTanks.RemoveAt(i);
                    i--;
                }
            }
        }

        if (powerPlants.Count > 0) {
            for (int i = 0; i < powerPlants.Count; i++) {
                PowerPlant plnt = powerPlants[i];
                if (plnt != null) {
                    plnt.GetComponent<DefHighlight>().GiveSubscriptionTo(highlight);
                } else {
                    powerPlants.RemoveAt(i);
                    i--;
                }
            }
        }
	
	}
	
	public bool UtilityCargeEndlessLife {
		get {
			return utilityChargeEndlessLife;
		}
		set {
			utilityChargeEndlessLife = value;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// While construction is running or ordered, a ready charge is dropped, but the timer is
		// not reset here.
		if (stateSwitcher.IsConstructing || stateSwitcher.orderedConstruction) {
			if (utilityChargeReady) {
				utilityChargeReady = false;
			}
		} else if (status == HouseStates.waterUpgraded 
		           || status == HouseStates.elUpgraded 
		           || status == HouseStates.fullyUpgraded) {
			
			// In the fill phase the timer only advances in the default game mode. Reaching
			// utilityChargeTime sets ready and zeroes the timer, so the same timer then counts the
			// charge's lifetime.
			if (!utilityChargeReady && !utilityChargeIconClicked && !utilityChargeCourierSend) {
				if(manager.curMode==LevelManager.GameMode.def){
					utilityChargeTimer += Time.deltaTime;
				}
				if (utilityChargeTimer >= utilityChargeTime) {
					utilityChargeReady = true;
					utilityChargeTimer = 0;
				}
			}
			else if (!utilityChargeIconClicked) {
				utilityChargeTimer += Time.deltaTime;
				if (utilityChargeTimer >= utilityChargeLifeTime && !utilityChargeEndlessLife) {
					utilityChargeReady = false;
					utilityChargeTimer = 0;
				}
			}
			
		}
	}

    public void OnMouseDown() {
    }

    public void OnCourierGotCharge() {
        // The icon-clicked flag is left untouched, so only the ready state, the timer and the
        // courier flag return to the start of the cycle.
        utilityChargeReady = false;
        utilityChargeTimer = 0;
        utilityChargeCourierSend = false;
    }


    public void SetStatus(HouseStates newStatus) {
        switch (newStatus) {
            case HouseStates.fullyUpgraded: {
                    status = newStatus;
                    // The size is read from the manager, so it is only changed in play mode.
                    if(Application.isPlaying){
                        utilityChargeSize = manager.utilityCharge * 2;
                    }
                    break;
                }
            default: {
                    status = newStatus;
                    break;
                }
        }
    }


}
