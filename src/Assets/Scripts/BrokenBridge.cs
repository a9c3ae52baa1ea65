/*
 * Controls a broken bridge that workers repair. Start marks the bridge and its repair positions on
 * the waypoint graph and blocks the repaired bridge. Arriving workers are routed to random free
 * positions, and the status becomes repairing once exactly the manager's required number have
 * arrived. While repairing, Update advances a timer, steps the sprite materials through successive
 * sets and stops the dust in the last three seconds. When the repair time is reached the status
 * becomes repaired. The sprites and waypoint links then pass to the repaired bridge object, which
 * becomes passable and gets an active RepairedBridge script, and this component is disabled.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// With this attribute, Start and Update also run in the editor.
/// </summary>
[ExecuteInEditMode]
public class BrokenBridge : MonoBehaviour
{
    /// <summary>
    /// Sprite pieces of the bridge. bridgeMats holds consecutive sets of materials, one material
    /// per piece, and the last set is the finished look.
    /// </summary>
    public List<GameObject> spriteObjs = new List<GameObject>();
    public List<Material> bridgeMats = new List<Material>();
    public enum BrokenBridgeStatuses { repaired, broken, waitingForReapair, repairing }
    public BrokenBridgeStatuses status;

	public List<GameObject> positions = new List<GameObject>();
	/// <summary>
	/// Positions not yet handed out to workers; refilled from positions when the bridge is
	/// repaired.
	/// </summary>
	List<GameObject> unusedPositions = new List<GameObject>();
	
	public GameObject repairedBridgeGO;

	LevelManager manager;
	GameObject bazaGO;
	/// <summary>
	/// Taken from the manager in Start; checkReadiness compares the number of arrived workers to it
	/// exactly.
	/// </summary>
	int workersNeededQuantity;
    public List<Worker> workers = new List<Worker>();
	/// <summary>
	/// Overwritten in Start with the manager's timeToRepairBridge, so the inspector value is
	/// replaced once the game starts.
	/// </summary>
	public float constructMaxTime;
	float constructTimer;
	
	void Start()
	{
		highlight = GetComponent<DefHighlight>();
		manager = CommonActs.GetManager(this);
		bazaGO = manager.BazaGO;
		workersNeededQuantity = manager.workersToRepairBridge;
		
		Waypoint2 thisWP = gameObject.GetComponent<Waypoint2>();
		thisWP.SetStatus(Waypoint2.WPStatuses.isBrokenBuilding);
		foreach(GameObject po in positions){
			unusedPositions.Add(po);
			Waypoint2 poWP = po.GetComponent<Waypoint2>();

			if(poWP == null){
				Debug.LogError("Cannot found Waypoint2 component for position waypoints of Domik " + this.gameObject.name);
			}
			poWP.status = Waypoint2.WPStatuses.isConstructionPos;
		}

		Waypoint2 repBridgWP = repairedBridgeGO.GetComponent<Waypoint2>();
		
		// Keeps pathfinding off the repaired bridge until the repair finishes.
		repBridgWP.isImpassable = true;
		
		
		dustStorm.particleEmitter.minEmission = 0;
		dustStorm.particleEmitter.maxEmission = 0;
		dustStorm.particleEmitter.enabled = false;
		
		workers = new List<Worker>();
		constructMaxTime = manager.timeToRepairBridge;
        
	}

    public GameObject dustStorm;
    public float dustMinEmission;
    public float dustMaxEmission;
	void Update()
	{
		if(status == BrokenBridgeStatuses.repairing){
            constructTimer += Time.deltaTime;
            if (constructTimer >= constructMaxTime)
            {
                SetStatus(BrokenBridgeStatuses.repaired);
                
            }
            else
            {
                // The count runs from 0 to the number of materials minus the number of pieces. A
                // new set is applied only when the count is a multiple of the piece count. With 3
                // pieces and 12 materials the range is 0 to 9, so at one third done, round(3) = 3
                // selects materials 3, 4 and 5.
                int currentMatsCount = Mathf.RoundToInt((constructTimer / constructMaxTime) * (bridgeMats.Count - spriteObjs.Count));
                if (currentMatsCount % spriteObjs.Count == 0)
                {
                    Debug.Log("StartMatCount: " + currentMatsCount);
                    for (int i = 0; i < spriteObjs.Count; i++)
                    {
                        MatSwitcher  matChanger = spriteObjs[i].GetComponent<MatSwitcher>();
                        spriteObjs[i].renderer.material = bridgeMats[currentMatsCount + i];
                        Debug.Log("#" + i + " :: " + bridgeMats[currentMatsCount + i]);
                    }
                }
            }
            // In the last three seconds the dust emission is zeroed and the final material set is
            // shown. This also runs on the frame the repair completes.
            if ((constructMaxTime - constructTimer) <= 3)
            {
                dustStorm.particleEmitter.minEmission = 0;
                dustStorm.particleEmitter.maxEmission = 0;
                for (int i = 0; i < spriteObjs.Count; i++)
                {
                    spriteObjs[i].renderer.material = bridgeMats[bridgeMats.Count-spriteObjs.Count + i];
                }
            }
		}
	}
	
	
	/************************************************/
	/******************** СТАТУСЫ *******************/
	/************************************************/

    
	
	public void SetStatus(BrokenBridgeStatuses newStatus)
	{
		// SetStatus can be called before Start, so the highlight is fetched here if it is still
		// missing.
		if(highlight == null)
		{
			highlight = GetComponent<DefHighlight>();
			
		}			
        switch (newStatus)
        {
            case BrokenBridgeStatuses.broken:
                highlight.enabled = true;
                this.status = BrokenBridgeStatuses.broken;
                
                Waypoint2 thisWP = gameObject.GetComponent<Waypoint2>();
                thisWP.SetStatus(Waypoint2.WPStatuses.isBrokenBuilding);

                Waypoint2 repBridgWP = repairedBridgeGO.GetComponent<Waypoint2>();
                repBridgWP.isImpassable = true;
                break;

            case BrokenBridgeStatuses.repaired:
                highlight.enabled = false;
                highlight.gameObject.layer = 8;
                
                // Дефолтный статус
                this.status = BrokenBridgeStatuses.repaired;
	
                // Resets the site: every position becomes free again, and each worker on the
                // bridge is told to wait and is dropped from the list.
                unusedPositions = new List<GameObject>();
                foreach(GameObject po in positions){
                    unusedPositions.Add(po);
                }
                
                foreach(Worker w in workers){
                    w.Wait();
                }
                workers = new List<Worker>();
	
                for (int i = 0; i < spriteObjs.Count; i++)
                {
                    spriteObjs[i].transform.parent = repairedBridgeGO.transform;
                    spriteObjs[i].renderer.material = bridgeMats[bridgeMats.Count - spriteObjs.Count + i];
                }
                // Swaps the hierarchy: the repaired bridge takes this object's parent, and this
                // object becomes its child.
                repairedBridgeGO.transform.parent = transform.parent;
                transform.parent = repairedBridgeGO.transform;
                gameObject.layer = 8;
                repairedBridgeGO.gameObject.layer = 0;
                
                thisWP = gameObject.GetComponent<Waypoint2>();
                repBridgWP = repairedBridgeGO.GetComponent<Waypoint2>();
                
                // Copies this waypoint's neighbours onto the repaired bridge waypoint, skipping
                // null entries, repair positions and neighbours already linked. Paths that led to
                // the broken bridge then lead across the repaired one.
                if(thisWP != null && repBridgWP != null){
	                foreach(Waypoint2 wp in thisWP.neighbors){
	                    if(wp != null && wp.status != Waypoint2.WPStatuses.isConstructionPos){
	                        bool found = false;
	                        foreach(Waypoint2 rbwp in repBridgWP.neighbors){
	                            if(rbwp == wp){
	                                found = true;
	                                break;
	                            }
	                        }
	                        if(!found){
	                            repBridgWP.neighbors.Add(wp);
	                        }
	                    }
	                }
                }
				repBridgWP.isImpassable = false;
				
                RepairedBridge repairedBridgeScr = repairedBridgeGO.GetComponent<RepairedBridge>();
                // Adds the RepairedBridge script if it is absent, otherwise re-enables it, and
                // then puts it into its default status.
                if(repairedBridgeScr == null)
				{
					repairedBridgeScr = repairedBridgeGO.AddComponent("RepairedBridge") as RepairedBridge;
	            }
				else{
					repairedBridgeScr.enabled = true;
				}
				repairedBridgeScr.SetStatus(RepairedBridge.RepairedBridgeStatuses.defStatus);

                // Disabling the component stops Update, so the repair timer no longer runs.
                enabled = false;
                break;

            case BrokenBridgeStatuses.repairing:
                this.status = BrokenBridgeStatuses.repairing;
                // Workers turn to face the repaired bridge, with the x rotation zeroed so they
                // stay upright, before they switch to Repairing.
                for(int i = 0; i < workers.Count; i++){
                    workers[i].transform.LookAt(repairedBridgeGO.transform.position);
	                workers[i].transform.eulerAngles = new Vector3(0.0f, workers[i].transform.eulerAngles.y, workers[i].transform.eulerAngles.z);
	                workers[i].SetStatus(Worker.WorkerStatus.Repairing);
                }
                dustStorm.particleEmitter.enabled = true;
                dustStorm.particleEmitter.minEmission = dustMinEmission;
                dustStorm.particleEmitter.maxEmission = dustMaxEmission;
                break;
            
            // Covers the remaining statuses, such as waitingForReapair, which only record the new
            // status.
            default:
                this.status = newStatus;
                
                break;
        }
	}
	
	public void StartRepair()
	{
        SetStatus(BrokenBridgeStatuses.waitingForReapair);
	}
	
	public void OnWorkerArrived(Worker newWorker)
	{
		// Needs at least one unused position. Random.Range on ints excludes the upper bound, so
		// any index of the list can be chosen. The chosen position is removed at once, so two
		// workers are not sent to the same one.
		int indx = Random.Range(0, unusedPositions.Count);
		GameObject posGO = unusedPositions[indx];
		unusedPositions.RemoveAt(indx);
		newWorker.target = posGO.GetComponent<Waypoint2>();
		newWorker.status = Worker.WorkerStatus.GoingToRepairPosition;
		
		Waypoint2 posWP = posGO.GetComponent<Waypoint2>();
		if(posWP == null){
			Debug.LogError("Cannot get Waypoint2 component from broken domik position waypoint by \"" + this.gameObject.name + "\"");
		}
		
		Waypoint2 domikWP = gameObject.GetComponent<Waypoint2>();
		
		// Route runs from the bridge's own waypoint to the chosen position.
		newWorker.way = CommonActs.makeWay(domikWP, posWP);
		
	}
	

	
	public void OnWorkerArrivedToBuildingPosition(Worker newWorker)
	{

		Waypoint2 wp = newWorker.target;
		// Removes the target from the free list if it is still there. Positions handed out by
		// OnWorkerArrived are already removed, so this search usually finds nothing.
		for(int i = 0; i < unusedPositions.Count; i++){
			if(unusedPositions[i] == wp.gameObject){
				unusedPositions.RemoveAt(i);
				break;
			}
		}
		workers.Add(newWorker);
		checkReadiness();
	}
	
	
	public DefHighlight highlight;
	
	private void checkReadiness()
	{
		// Exact equality means the switch to repairing happens once, when the last needed worker
		// arrives; further arrivals do not trigger it again.
		if(workers.Count == workersNeededQuantity)
		{

            SetStatus(BrokenBridgeStatuses.repairing);
		}
	}
	
	public float GetConstructionProgress()
	{
		// Returns the fraction of repair time elapsed, from 0 to 1. Every other status, including
		// repaired, reports 0.
		if(status == BrokenBridgeStatuses.repairing)
		{
			return constructTimer / constructMaxTime;
		}
		else 
		{
			return 0;
		}
		
	}
	
	
}
