/*
 * Takes a water tank from an unbuilt build area to a ready tank through a timed construction by
 * workers. Start copies the configured positions into unusedPositions and reads the build time and
 * crew size from the level manager. Each arriving worker takes a free position and is routed to
 * it. When the crew count equals constructWorkersQuantity, construction starts and Update advances
 * the timer. StopConstruct then releases the workers, refills the positions and switches to
 * targetStatus.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterTank : MonoBehaviour
{
    private LevelManager manager;
    public enum WaterTankStatuses
    {
        unbuilt,
        ready
    }

    public GameObject spriteObj;
    public Material waterTankMat;
    public Material waterTankWSMMat;
    public Material waterTankBuildAreaMat;
    public Material waterTankBuildAreaWSMMat;

    /// <summary>
    /// Holds only workers that have reached their building position, and its count is what triggers
    /// construction.
    /// </summary>
    public List<Worker> workers;
    public List<GameObject> unusedPositions; // not taken by anyone worker
    public List<GameObject> positions;

    public GameObject dustStorm;
    public int dustMinEmission;
    public int dustMaxEmission;

    public float constructTimer;
    public float constructMaxTime;
    public bool isConstructing;
    public bool orderedConstruction;

    public int constructWorkersQuantity;

    private Waypoint2 thisWP;

    /// <summary>
    /// status is the current state. targetStatus is applied when construction finishes.
    /// </summary>
    public WaterTankStatuses status, targetStatus;



    void Start()
    {
        manager = CommonActs.GetManager(this);
        workers = new List<Worker>();
        thisWP = this.gameObject.GetComponent<Waypoint2>();
        // Appends to unusedPositions instead of replacing it, so entries already in the list stay.
        foreach (GameObject workerPos in positions) {
            unusedPositions.Add(workerPos);
        }
        if (unusedPositions.Count == 0) {
            Debug.LogError("Haven't assigned construction positions for " + gameObject.name);
        }
        constructMaxTime = manager.waterTankBuildTime;
        constructWorkersQuantity = manager.waterTankBuildWorkers;
        // Applies the serialized starting status so the material and waypoint state match it from
        // the first frame.
        SwitchStatus(status);
    }

    void Update()
    {
        if (isConstructing) {
            constructTimer += Time.deltaTime;
            // For example, with a build time of 10 s at 60 fps, construction ends after about 600
            // frames.
            if (constructTimer >= constructMaxTime) {
                isConstructing = false;
                StopConstruct();
            }
        }
    }

    public void SwitchStatus(WaterTankStatuses newStatus)
    {
        DefHighlight highlight = GetComponent<DefHighlight>();
        // The MatSwitcher's WSMMat is swapped along with the renderer material so that both show
        // the same state.
        MatSwitcher spriteObjSwitcher = spriteObj.GetComponent<MatSwitcher>();
        status = newStatus;
        switch (newStatus) {
        case WaterTankStatuses.ready:
            Debug.Log("switching to ready");
            // thisWP is fetched again in case SwitchStatus runs before Start has assigned it.
            if (thisWP == null) {
                thisWP = GetComponent<Waypoint2>();
            }
            spriteObj.renderer.material = waterTankMat;
            thisWP.status = Waypoint2.WPStatuses.defaultStatus;
            spriteObjSwitcher.WSMMat = waterTankWSMMat;
            break;
        case WaterTankStatuses.unbuilt:
            Debug.Log("switching to build area");
            spriteObj.renderer.material = waterTankBuildAreaMat;
            if (thisWP == null) {
                thisWP = GetComponent<Waypoint2>();
            }
            // Marks the tank's waypoint as a build area. The ready state resets it to
            // defaultStatus.
            thisWP.status = Waypoint2.WPStatuses.isBuildArea;
            spriteObjSwitcher.WSMMat = waterTankBuildAreaWSMMat;
            break;
        }
    }

    private void StartConstruct()
    {
        for (int i = 0; i < workers.Count; i++) {
            workers[i].transform.LookAt(spriteObj.transform.position);
            // Zeroing the x angle after LookAt keeps workers upright when the sprite sits above or
            // below them.
            workers[i].transform.eulerAngles = new Vector3(0.0f,
                                                           workers[i].transform.eulerAngles.y,
                                                           workers[i].transform.eulerAngles.z);
            workers[i].SetStatus(Worker.WorkerStatus.Repairing);
        }
        dustStorm.particleEmitter.enabled = true;
        dustStorm.particleEmitter.minEmission = dustMinEmission;
        dustStorm.particleEmitter.maxEmission = dustMaxEmission;
        // Resetting the timer makes the progress start again from 0.
        constructTimer = 0.0f;

        isConstructing = true;
    }

    private void StopConstruct()
    {
        foreach (Worker worker in workers) {
            worker.SetStatus(Worker.WorkerStatus.Waiting);
        }
        // Fresh lists are made and every position is made free again, so a later construction can
        // hand all of them out.
        workers = new List<Worker>();
        unusedPositions = new List<GameObject>();
        foreach (GameObject workerPos in positions) {
            unusedPositions.Add(workerPos);
        }
        SwitchStatus(targetStatus);
        // Emission is set to zero, but the emitter stays enabled.
        dustStorm.particleEmitter.minEmission = 0;
        dustStorm.particleEmitter.maxEmission = 0;
        orderedConstruction = false;

    }

    public void OnWorkerArrived(Worker newWorker)
    {
        // Positions are handed out from the end of the list. With no free position, lastIndex is
        // -1 and the indexer throws.
        int lastIndex = unusedPositions.Count - 1;
        GameObject unusedPos = unusedPositions[lastIndex];
        unusedPositions.RemoveAt(lastIndex);
        newWorker.target = unusedPos.GetComponent<Waypoint2>();
        newWorker.status = Worker.WorkerStatus.GoingToRepairPosition;

        Waypoint2 posWP = unusedPos.GetComponent<Waypoint2>();
        if (posWP == null) {
            Debug.LogError("Cannot get Waypoint2 component from broken domik position waypoint by \"" + this.gameObject.name + "\"");
        }
        // The route runs from the tank's own waypoint to the chosen position's waypoint.
        newWorker.way = CommonActs.makeWay(thisWP, posWP);
    }

    public void OnWorkerArrivedToBuildingPosition(Worker newWorker)
    {
        Waypoint2 waypoint = newWorker.target;
        workers.Add(newWorker);
        CheckReadiness();
    }

    private void CheckReadiness()
    {
        // The check is for exact equality. For example, with a crew size of 3, construction starts
        // on the third arrival.
        if (workers.Count == constructWorkersQuantity) {
            StartConstruct();
        }
    }

    public float GetConstructionProgress()
    {
        if (isConstructing) {
            // Gives a fraction from 0 to 1. For example, 2.5 s into a 10 s build gives 0.25.
            return constructTimer / constructMaxTime;
        } else {
            return 0.0f;
        }
    }
}
