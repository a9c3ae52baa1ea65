/*
 * Tracks the repair state of a broken house on a waypoint and lets a click order its repair from
 * the base. While playing, Start finds the level manager and the base waypoint, then Init sets the
 * status to broken if it still holds its zero value. Clicking an enabled, broken house asks the
 * base's Baza to assign the manager's repair workers and prices. On success the status moves to
 * waitingForRepair, which also resets the state switcher to the simple house.
 */
using UnityEngine;

// Сломанный домик

public class BrokenDomik : MonoBehaviour {

	/// <summary>
	/// broken is 0, the field's default, which Init tests for; repaired is fixed at 100 instead of
	/// following on.
	/// </summary>
	public enum BrHouseStatuses{broken, repairing, waitingForRepair, houseBuildArea, repaired = 100}
	public BrHouseStatuses status;
	
	public Waypoint2 baseWP;
	private Waypoint2 thisWP;
	
	public HouseStateSwitcher stateSwitcher;

    LevelManager manager;
	
	// Use this for initialization
	void Start () 
	{
        thisWP = gameObject.GetComponent<Waypoint2>();
        if (thisWP == null)
        {
            Debug.LogError("Cannot get Waypoint2 component from brokenDomik waypoint \"" + this.gameObject.name + "\"");
        }

        if (Application.isPlaying)
        {
            manager = CommonActs.GetManager(this);
            //Every broken building is repaired by base
            baseWP = manager.BazaGO.GetComponent<Waypoint2>();
            
        }

        Init(this.gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void Init(GameObject prevHouseStateObj){

        // Init is public and may run before Start; this fetches the manager and base waypoint
        // then, but only in play mode.
        if (manager == null && Application.isPlaying)
        {
            manager = CommonActs.GetManager(this);
            //Every broken building is repaired by base
            baseWP = manager.BazaGO.GetComponent<Waypoint2>();

        }
        // Only a zero status is reset to broken, so a status already set in the inspector is kept.
        if (status == 0)
        {
            SetStatus(BrHouseStatuses.broken);
        }
	}

    public void SetStatus(BrHouseStatuses newStatus)
    {
        switch (newStatus)
        {
            case BrHouseStatuses.broken:
                this.status = BrHouseStatuses.broken;
                break;
            case BrHouseStatuses.waitingForRepair:
                this.status = newStatus;
                //понизить строение до дефолтного строения домика
                this.stateSwitcher.Config(House.HouseStates.simple);
                break;

            
            default:
                this.status = newStatus;
                
                break;
        }
    }

	void OnMouseDown()
	{
		if(enabled && status == BrHouseStatuses.broken)
		{		
			Baza ba = baseWP.GetComponent<Baza>();
			if(ba == null){
				Debug.LogError("Cannot get Baza component from base waypoint \"" + baseWP.gameObject.name + "\"");
			}
			
			if(ba.AssignWorkersToRepair(stateSwitcher.thisWP, manager.houseRepairWorkers, manager.houseRepairOrePrice, manager.houseRepairGoldPrice)){
                SetStatus(BrHouseStatuses.waitingForRepair);
            }
		}	
    }
}
