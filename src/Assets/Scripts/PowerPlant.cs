/*
 * Runs a buildable power plant: it starts unbuilt, gathers arriving workers onto construction
 * positions, runs a timed build once enough of them are in place, then switches to its target
 * status. After that it moves between ready and waiting depending on whether linked windmills or a
 * linked University are built. Workers are handed over in two calls, OnWorkerArrived and then
 * OnWorkerArrivedToBuildingPosition, and the second one can start the build. SwitchStatus sets the
 * sprite and waypoint look for each status, and GetConstructionProgress reports the build timer as
 * a fraction.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerPlant : MonoBehaviour {
    public enum PowerPlantStatuses {ready,waiting,unbuilt}
    //init component
    private LevelManager manager;
    //init gameObjects variables
    public GameObject spriteObj;
    public Material powerPlantMat;
    public Material powerPlantWSMMat;
    public Material powerPlantBuildAreaMat;
    public Material powerPlantBuildAreaWSMMat;
    //init lists of variables
    List<Worker> workers;
    /// <summary>
    /// Construction positions not yet given to a worker. It is filled from positions in Start,
    /// refilled after each build, and used up from its end.
    /// </summary>
    List<GameObject> unusedPositions;
    public List<GameObject> positions;
    //variables created in unity scene
    public GameObject dustStorm;
    public int dustMinEmission;
    public int dustMaxEmission;
    //local variables
    private float constructTimer;
    private float constructMaxTime;
    public bool isConstructing = false;
    public bool orderedConstruction = false;
    /// <summary>
    /// Exact number of gathered workers that starts a build, read from the LevelManager in Start.
    /// </summary>
    private int constructWorkersQuantity;
    Waypoint2 thisWP;
    //links
    public List<WindmillStateSwitcher> windmills;
    public University TargetBuilding;
    public PowerPlantStatuses status = PowerPlantStatuses.unbuilt;
    public PowerPlantStatuses targetStatus = PowerPlantStatuses.ready;
    public float l;
	// Use this for initialization
	void Start () {
        manager = CommonActs.GetManager(this);
        workers = new List<Worker>();
        thisWP = gameObject.GetComponent<Waypoint2>();
        unusedPositions = new List<GameObject>();
        unusedPositions.AddRange(positions);
        if (unusedPositions.Count == 0)
        {
            Debug.LogError("Haven't assigned construction positions for " + gameObject.name);
        }
        constructMaxTime = manager.powerPlantBuildTime;
        constructWorkersQuantity = manager.powerPlantBuildWorkers;
        SwitchStatus(status);
        // Starts the parent's HouseOnWater animation at a random point in its length, so several
        // plants don't move in step.
        if (spriteObj.transform.parent.animation && spriteObj.transform.parent.animation["HouseOnWater"])
        {
            l = spriteObj.transform.parent.animation["HouseOnWater"].length;
            spriteObj.transform.parent.animation["HouseOnWater"].time = Random.Range(0, l);
        }        
	}
	
	// Update is called once per frame
	void Update () {
        // Linked windmills gate the plant: ready drops to waiting when none is built, and waiting
        // returns to ready when any is. Only status is written here, not through SwitchStatus, so
        // materials and the waypoint stay as they are, and an unbuilt plant is left untouched.
        if (windmills.Count > 0)
        {
            bool anyBuild = false;
            foreach (WindmillStateSwitcher w in windmills)
            {
                if (w.isBuild)
                {
                    anyBuild = true;
                }
            }
            if (status == PowerPlantStatuses.ready && (!anyBuild))
            {
                status = PowerPlantStatuses.waiting;
            }
            else if (status == PowerPlantStatuses.waiting && anyBuild)
            {
                status = PowerPlantStatuses.ready;
            }
        }
        // The same rule applies to a linked University. When both links are set, this block runs
        // second and its result stands.
        if (TargetBuilding != null)
        {
            bool anyBuild = false;
            if (TargetBuilding.isBuild)
            {
                anyBuild = true;
            }
            if (status == PowerPlantStatuses.ready && (!anyBuild))
            {
                status = PowerPlantStatuses.waiting;
            }
            else if (status == PowerPlantStatuses.waiting && anyBuild)
            {
                status = PowerPlantStatuses.ready;
            }
        }
        if (isConstructing)
        {
            constructTimer += Time.deltaTime;
            // For example, with constructMaxTime 10 the build ends on the first frame where the
            // summed frame times reach 10 seconds.
            if (constructTimer >= constructMaxTime)
            {
                isConstructing = false;
                StopConstruct();
            }
        }
	}
    public virtual void SwitchStatus(PowerPlantStatuses newStatus)
    {
        MatSwitcher ms = spriteObj.GetComponent<MatSwitcher>();
        DefHighlight dh = GetComponent<DefHighlight>();
        status = newStatus;
        // Waiting has no case here, so switching to it changes only status and keeps the current
        // materials.
        switch (newStatus)
        {
            case PowerPlantStatuses.ready:
                spriteObj.renderer.material = powerPlantMat;
                thisWP.status = Waypoint2.WPStatuses.defaultStatus;
                ms.WSMMat = powerPlantWSMMat;
                break;
            case PowerPlantStatuses.unbuilt:
                spriteObj.renderer.material = powerPlantBuildAreaMat;
                thisWP.status = Waypoint2.WPStatuses.isBuildArea;
                ms.WSMMat = powerPlantBuildAreaWSMMat;
                break;
        }
    }
    void StartConstruct()
    {
        for (int i = 0; i < workers.Count; i++)
        {
            workers[i].transform.LookAt(spriteObj.transform.position);
            // LookAt can tilt a worker toward the sprite, and zeroing x removes that pitch so the
            // worker stays upright.
            workers[i].transform.eulerAngles = new Vector3(0, workers[i].transform.eulerAngles.y, workers[i].transform.eulerAngles.z);
            workers[i].SetStatus(Worker.WorkerStatus.Repairing);
        }
        dustStorm.particleEmitter.enabled = true;
        dustStorm.particleEmitter.minEmission = dustMinEmission;
        dustStorm.particleEmitter.maxEmission = dustMaxEmission;
        constructTimer = 0;
        isConstructing = true;
    }
    void StopConstruct()
    {
        foreach (Worker w in workers)
        {
            w.SetStatus(Worker.WorkerStatus.Waiting);
        }
        // The lists are replaced, so the next build gathers a fresh set of workers over the full
        // set of positions.
        workers = new List<Worker>();
        unusedPositions = new List<GameObject>();
        foreach (GameObject g in positions)
        {
            unusedPositions.Add(g);
        }
        SwitchStatus(targetStatus);
        // Emission is set to zero while the emitter stays enabled, and StartConstruct restores the
        // counts.
        dustStorm.particleEmitter.minEmission = 0;
        dustStorm.particleEmitter.maxEmission = 0;
        orderedConstruction = false;
    }
    public void OnWorkerArrived(Worker newWorker)
    {
        // Takes the last unused position, so at least one must remain, because an empty pool gives
        // index -1. The worker then walks a path from the plant's own waypoint to that position.
        int n = unusedPositions.Count - 1;
        GameObject newWPGO = unusedPositions[n];
        unusedPositions.RemoveAt(n);
        newWorker.target = newWPGO.GetComponent<Waypoint2>();
        newWorker.status = Worker.WorkerStatus.GoingToRepairPosition;
        Waypoint2 wp = newWPGO.GetComponent<Waypoint2>();
        if (wp == null)
        {
            Debug.LogError("Cannot get Waypoint2 component from broken domik position waypoint by \"" + gameObject.name + "\"");
        }
        newWorker.way = CommonActs.makeWay(thisWP, wp);
    }
    public void OnWorkerArrivedToBuildingPosition(Worker newWorker)
    {
        Waypoint2 wp = newWorker.target;
        workers.Add(newWorker);
        CheckReadiness();
    }
    void CheckReadiness()
    {
        // Equality is checked, so only the arrival that makes the count exactly equal starts the
        // build.
        if (workers.Count == constructWorkersQuantity)
        {
            StartConstruct();
        }
    }
    public float GetConstructionProgress()
    {
        if (isConstructing)
        {
            // Fraction of build time elapsed, for example 3 of 12 seconds gives 0.25. It returns 0
            // while no build runs.
            return constructTimer / constructMaxTime;
        }
        return 0;
    }
}
