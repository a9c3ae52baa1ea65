/*
 * Marks a site where a house can be built, and lets a click on it start construction. In play,
 * Start looks up the level manager and its base, then Init sets the status to ready and flags the
 * object's Waypoint2 as a build area. Clicking a ready, enabled area sets the linked state
 * switcher to a simple house. It then asks the base for workers, using the manager's worker count
 * and ore and gold prices. The area moves to waiting4build only if that request returns true.
 */
using UnityEngine;

public class HouseBuildArea : MonoBehaviour {

    public HouseBuildingAreaStatuses status;

    float timeToRepair;  //время на ремонт
    float timerToRepair; //промежуток времени прошедшего с начала ремонта

    LevelManager manager;
    GameObject baseGO;

    Waypoint2 thisWP;

    public HouseStateSwitcher stateSwitcher;

    public enum HouseBuildingAreaStatuses { built = 1, ready, building, waiting4build, brokenHouse };

	// Use this for initialization
	void Start () {

        // The manager and base lookups, and so Init, happen only in play mode.
        if (Application.isPlaying) {  //если игра не в редакторе и играет
            manager = CommonActs.GetManager(this);
            baseGO = manager.BazaGO;
            Init(gameObject);
        }

        thisWP = gameObject.GetComponent<Waypoint2>();
        if(thisWP==null){
            Debug.LogError("cannot get waypoint2 component from "+gameObject.name);
        }
        

	}

    void Update() {

    }
	

    /// <summary>
    /// Resets the area to ready and flags its waypoint as a build area. Start calls it, and so does
    /// SetStatus when the status is ready.
    /// </summary>
    public void Init(GameObject prevHouseStateObj) {
        status = HouseBuildingAreaStatuses.ready;

        Waypoint2 wp = gameObject.GetComponent<Waypoint2>();
        if (wp == null) {
            Debug.LogError("Cannot get Waypoint2 component from " + gameObject.name);
        } else {
            wp.SetStatus(Waypoint2.WPStatuses.isBuildArea);
        }

    }

    public void SetStatus(HouseBuildingAreaStatuses newStatus) {
        switch (newStatus) {
            // Only the ready status does extra work, re-running Init; the other cases just store
            // the new status.
            case HouseBuildingAreaStatuses.ready: {
                    status = newStatus;
                    Init(gameObject);
                    break;
                }

            case HouseBuildingAreaStatuses.brokenHouse: { 
                    status=newStatus;
                    break;
                }

            case HouseBuildingAreaStatuses.building: { 
                    status = newStatus;
                    break;
                }

            case HouseBuildingAreaStatuses.built: {
                    status = newStatus;
                    break;
                }


            default: {
                    status = newStatus;
                    break;
                }
        }
    }

    void OnMouseDown() {
        // Clicks in any other status, including waiting4build, are ignored, so a pending order
        // cannot be repeated.
        if (enabled && status == HouseBuildingAreaStatuses.ready) {
            Baza baseScript = baseGO.GetComponent<Baza>();
            if (baseScript == null) {
                Debug.LogError("Cannot get Baza component from base GO \"" + baseGO.name + "\"");
            }
			
        	// The switcher is configured before the worker request and stays configured whether or
        	// not that request succeeds.
        	stateSwitcher.Config(House.HouseStates.simple);
            if (baseScript.AssignWorkersToRepair(stateSwitcher.thisWP, manager.houseBuildWorkers, manager.houseBuildOrePrice, manager.houseBuildGoldPrice)) {
                //Если тот метод вернул true, то ожидайте
                SetStatus(HouseBuildingAreaStatuses.waiting4build);
            }

        }
    }

}
