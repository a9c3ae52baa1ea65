/*
 * Moves a house through its construction states on a build area. Config chooses the target state
 * and reads the step's duration and worker count from the manager. OnWorkerArrived sends each
 * incoming worker from thisWP to a free position. OnWorkerArrivedToBuildingPosition counts the
 * workers until the required number is in place, and that starts the timed work. Update advances
 * the timer; at the end, StopConstruct releases the workers, restores the position pool and calls
 * SwitchState, which sets the material, waypoint status, smoke and lantern layers and passes the
 * state to the House. Config has to run before workers arrive, because readiness is checked
 * against the worker count it sets.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Этот скрипт отвечет за состояния стройки.
/// </summary>
public class HouseStateSwitcher : MonoBehaviour {

	/// <summary>
	/// Текущее состояние домика.
	/// </summary>
    public House.HouseStates currentState;
	/// <summary>
	/// Состояние домика, к которому он будет двигаться.
	/// </summary>
    public House.HouseStates targetState;

	/// <summary>
	/// Объект спрайта.
	/// </summary>
    public GameObject spriteObj;
	/// <summary>
	/// Объект, на котором находится waypoint2.
	/// </summary>
    public GameObject houseObj;
	/// <summary>
	/// Waypoint2, находящийся на домике, над которым производятся действия.
	/// </summary>
    public Waypoint2 houseWP;
	/// <summary>
	/// Waypoint2 зоны стройки.
	/// </summary>
    public Waypoint2 thisWP;//Waypoint зоны, не домика, обязательно вперед установить его в инспекторе
    /// <summary>
    /// Workers standing at their positions. Construction starts when its count equals
    /// constructWorkersQuantity, and StopConstruct replaces it with a new empty list.
    /// </summary>
    public List<Worker> workers = new List<Worker>();
    /// <summary>
    /// Positions assigned in the inspector. unusedPositions is the pool OnWorkerArrived draws from;
    /// each position it hands out is removed, so no two workers get the same one until
    /// StopConstruct refills the pool from this list.
    /// </summary>
    public List<GameObject> positions = new List<GameObject>();
    private List<GameObject> unusedPositions = new List<GameObject>();
    public House house;

    /// <summary>
    /// StartConstruct enables this emitter with the two emission bounds below. StopConstruct sets
    /// both bounds back to 0 instead of disabling it.
    /// </summary>
    public GameObject dustStorm;
    public float dustMinEmission;
    public float dustMaxEmission;

    public Material houseBrokenMat;
    public Material houseMat;
    public Material houseBuildAreaMat;
    public Material houseWaterUpgradedMat;
    public Material houseElUpgradedMat;
    public Material houseFullUpgradedMat;

    /// <summary>
    /// Duration and crew size of the pending step, set by Config from the manager. Both keep their
    /// previous values when Config meets a state pair it has no case for.
    /// </summary>
    private float constructMaxTime;
    private float constructTimer;
    private int constructWorkersQuantity;
    private bool isConstructing;

    /// <summary>
    /// Raised by Config in play mode and cleared by Start, SwitchState and StopConstruct, so it
    /// stays true from the order until the state actually changes.
    /// </summary>
    public bool orderedConstruction;
	/// <summary>
	/// Объект с дымом от трубы домика.
	/// </summary>
    public GameObject houseSmoke;
	/// <summary>
	/// Объект с фонарем домика.
	/// </summary>
    public GameObject houseLanternLight;

    private LevelManager manager;
    #region getters
    public bool IsConstructing
    {
        get { return isConstructing; }
    }

    public float ConstructingTime
    {
        get { return constructMaxTime; }
    }
    #endregion
    void Start()
    {
        manager = CommonActs.GetManager(this);
        // The pool is filled from positions here and refilled the same way after each
        // construction. An empty list is only logged, which leaves OnWorkerArrived with no
        // position to hand out.
        foreach (var pos in positions)
        {
            unusedPositions.Add(pos);
        }
        if (unusedPositions.Count == 0)
        {
            Debug.LogError("Haven't assigned construction positions for " + gameObject.name);
        }
        // Applies the inspector's starting state, so the material, waypoint status and effects
        // match it from the first frame.
        SwitchState(currentState);
        orderedConstruction = false;
    }

    void Update()
    {
        // The timer grows by frame time. For example, with constructMaxTime 12 the step ends on
        // the first frame where the summed deltaTime reaches 12.
        if (isConstructing)
        {
            constructTimer += Time.deltaTime;
            if (constructTimer >= constructMaxTime)
            {
                isConstructing = false;

                StopConstruct();
            }
        }
    }

	/// <summary>
	/// Переключение на состояние newState.
	/// </summary>
	/// <param name="newState">Новое состояние.</param>
    public void SwitchState(House.HouseStates newState)
    {
        // The numeric enum value decides the effects. Values above 1 move the smoke to layer 0 and
        // clear its existing particles; other values move it to layer 8. The lantern follows the
        // same pattern with a threshold of 3.
        if (houseSmoke != null)
        {
            if ((int)newState > 1)
            {
                houseSmoke.layer = 0;
                ParticleEmitter emitter = (ParticleEmitter)houseSmoke.GetComponent(typeof(ParticleEmitter));
                emitter.ClearParticles();
            }
            else
            {
                houseSmoke.layer = 8;
            }
        }
        if (houseLanternLight != null)
        {
            if ((int)newState > 3)
            {
                houseLanternLight.layer = 0;
            }
            else
            {
                houseLanternLight.layer = 8;
            }
        }
        // houseWP and house are resolved from houseObj on the first call that needs them, so
        // houseObj must be set whenever houseWP is not. Without a Waypoint2 the method returns
        // before changing any state.
        if (houseWP == null)
        {
            houseWP = houseObj.GetComponent<Waypoint2>();
        }
        if (houseWP == null)
        {
            Debug.LogError("Cannot get house Waypoint2 component from " + houseObj.name);
            return;
        }
        if (house == null)
        {
            house = houseWP.GetComponent<House>();
        }
        // Each case sets the sprite material and the waypoint status and records currentState. The
        // upgraded states keep the plain house waypoint status and differ only in material. A
        // value with no case leaves currentState unchanged.
        switch (newState)
        {
            case House.HouseStates.simple:
                {
                        spriteObj.renderer.material = houseMat;

                        houseWP.SetStatus(Waypoint2.WPStatuses.isHouse);

                        currentState = House.HouseStates.simple;
                    }
                    break;
            case House.HouseStates.broken:
                    {
                        spriteObj.renderer.material = houseBrokenMat;

                        houseWP.SetStatus(Waypoint2.WPStatuses.isBrokenBuilding);

                        currentState = House.HouseStates.broken;
                    }
                    break;
            case House.HouseStates.unbuilt:
                    {
                        spriteObj.renderer.material = houseBuildAreaMat;

                        houseWP.SetStatus(Waypoint2.WPStatuses.isBuildArea);

                        currentState = House.HouseStates.unbuilt;
                    }
                    break;
            case House.HouseStates.waterUpgraded:
                    {
                        spriteObj.renderer.material = houseWaterUpgradedMat;

                        houseWP.SetStatus(Waypoint2.WPStatuses.isHouse);

                        currentState = House.HouseStates.waterUpgraded;

                        // Only the water upgrade is counted on the active player, and it is
                        // counted every time this state is applied, including the call from Start.
                        BasePlayer.Player activepl = BasePlayer.Instance.ActivePlayer;
                        if (activepl != null)
                        {
                            activepl.houseWaterUpgradeCount++;
                        }
                        else
                        {
                            Debug.LogError("cant get <<ActivePlayer>> at " + house.gameObject.name.ToString());
                        }
                    }
                    break;
            case House.HouseStates.elUpgraded:
                    {
                        spriteObj.renderer.material = houseElUpgradedMat;

                        houseWP.SetStatus(Waypoint2.WPStatuses.isHouse);

                        currentState = House.HouseStates.elUpgraded;
                    }
                    break;
            case House.HouseStates.fullyUpgraded:
                    {
                        spriteObj.renderer.material = houseFullUpgradedMat;

                        houseWP.SetStatus(Waypoint2.WPStatuses.isHouse);

                        currentState = House.HouseStates.fullyUpgraded;
                    }
                    break;
        }
        // The House receives currentState, not newState, so it always gets the last state that was
        // actually applied.
        house.SetStatus(currentState);
        orderedConstruction = false;
    }

	/// <summary>
	/// О прибытии разработчика на место стройки.
	/// </summary>
	/// <param name="newWorker">Новый разработчик.</param>
    public void OnWorkerArrived(Worker newWorker)
    {
        int randIndex;
        // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can come
        // out. For example, with 3 free positions it returns 0, 1 or 2.
        if (unusedPositions.Count > 1)
        {
            randIndex = Random.Range(0, unusedPositions.Count);
        }
        else randIndex = 0;
        GameObject pos = unusedPositions[randIndex];
        unusedPositions.RemoveAt(randIndex);
        newWorker.target = pos.GetComponent<Waypoint2>();
        newWorker.status = Worker.WorkerStatus.GoingToRepairPosition;
        Waypoint2 wp = pos.GetComponent<Waypoint2>();

        if (wp == null)
        {
            Debug.LogError("Cannot get Waypoint2 component from broken domik position waypoint by \"" + gameObject.name + "\"");
        }
        // The path starts at the zone's waypoint thisWP, not at the house waypoint, and ends at
        // the chosen position.
        newWorker.way = CommonActs.makeWay(thisWP, wp);
    }
    /// <summary>
    /// Called when a worker reaches its position. The worker joins the crew and readiness is
    /// checked on every arrival, so the last required arrival starts construction.
    /// </summary>
    public void OnWorkerArrivedToBuildingPosition(Worker newWorker)
    {
        Waypoint2 wp = newWorker.target;
        workers.Add(newWorker);
        CheckReadiness();
    }
    
    private void CheckReadiness()
    {
        // The test is exact equality, so construction starts only on the arrival that makes the
        // count match. With constructWorkersQuantity 0 it never starts.
        if (workers.Count == constructWorkersQuantity)
        {
            StartConstruct();
        }
    }

	/// <summary>
	/// Начать постройку.
	/// </summary>
    private void StartConstruct()
    {
        for (int i = 0; i < workers.Count; i++)
        {
            // Each worker turns toward the sprite and then has its X rotation zeroed, so it faces
            // the house without tilting up or down.
            workers[i].transform.LookAt(spriteObj.transform.position);
            workers[i].transform.eulerAngles = new Vector3(0f, workers[i].transform.eulerAngles.y, workers[i].transform.eulerAngles.z);
            workers[i].SetStatus(Worker.WorkerStatus.Repairing);
        }
        dustStorm.particleEmitter.enabled = true;
        dustStorm.particleEmitter.minEmission = dustMinEmission;
        dustStorm.particleEmitter.maxEmission = dustMaxEmission;
        // The timer is reset here, and Update counts it up while isConstructing is true.
        constructTimer = 0;
        isConstructing = true;
    }

	/// <summary>
	/// Перевести домик в состояние targetState, а разработчиков – в Waiting.
	/// </summary>
    private void StopConstruct()
    {
        // Workers are set to Waiting, and the crew and the position pool are rebuilt before the
        // state switch, so the next order starts with every position free.
        foreach (Worker worker in workers)
        {
            worker.SetStatus(Worker.WorkerStatus.Waiting);
        }
        workers = new List<Worker>();
        unusedPositions = new List<GameObject>();
        foreach (var pos in positions)
        {
            unusedPositions.Add(pos);
        }
        SwitchState(targetState);
        dustStorm.particleEmitter.minEmission = 0;
        dustStorm.particleEmitter.maxEmission = 0;
        orderedConstruction = false;
        isConstructing = false;
    }

    public void Config(House.HouseStates newTargetState)
    {
        // The current state is read from the House on the parent object, not from this component's
        // own field, and the zone waypoint is marked as a build area. orderedConstruction is
        // raised only in play mode.
        House domik = transform.parent.GetComponent<House>();
        currentState = domik.status;
        thisWP.SetStatus(Waypoint2.WPStatuses.isBuildArea);
        if (Application.isPlaying)
        {
            orderedConstruction = true;
        }

        // Duration and crew depend on both the target and the current state. A target of simple
        // uses the repair settings when coming from broken and the build settings when coming from
        // unbuilt, both only in play mode. Water and electric upgrades read their settings only
        // when coming from simple. A full upgrade reads them from any state, taking the time from
        // houseFullUpgradeTime and the crew from houseElUpgradeWorkers. A target of unbuilt sets
        // neither value.
        switch (newTargetState)
        {
            case House.HouseStates.simple:
                if (manager != null)
                {
                    if (currentState == House.HouseStates.broken)
                    {
                        if (Application.isPlaying)
                        {
                            this.constructMaxTime = this.manager.houseRepairTime;
                            this.constructWorkersQuantity = this.manager.houseRepairWorkers;
                        }
                    }
                    else if (currentState == House.HouseStates.unbuilt)
                    {
                        if (Application.isPlaying)
                        {
                            constructMaxTime = manager.houseBuildTime;
                            constructWorkersQuantity = manager.houseBuildWorkers;
                        }
                    }
                }
                else
                {
                    Debug.LogError("cannot find manager");
                }
                this.targetState = House.HouseStates.simple;
                break;
            case House.HouseStates.unbuilt:
                {
                    this.targetState = House.HouseStates.unbuilt;
                }
                break;
            case House.HouseStates.waterUpgraded:
                {
                    if (manager != null)
                    {
                        if (currentState == House.HouseStates.simple)
                        {
                            this.constructMaxTime = this.manager.houseWaterUpgradeTime;
                            this.constructWorkersQuantity = this.manager.houseWaterUpgradeWorkers;
                        }
                    }
                    else
                    {
                        Debug.LogError("cannot find manager");
                    }
                    this.targetState = House.HouseStates.waterUpgraded;
                }
                break;
            case House.HouseStates.elUpgraded:
                {
                    if (manager != null)
                    {
                        if (currentState == House.HouseStates.simple)
                        {
                            this.constructMaxTime = this.manager.houseElUpgradeTime;
                            this.constructWorkersQuantity = this.manager.houseElUpgradeWorkers;
                        }
                    }
                    else
                    {
                        Debug.LogError("cannot find manager");
                    }
                    this.targetState = House.HouseStates.elUpgraded;
                }
                break;
            case House.HouseStates.fullyUpgraded:
                {
                    if (manager != null)
                    {
                        this.constructMaxTime = this.manager.houseFullUpgradeTime;
                        this.constructWorkersQuantity = this.manager.houseElUpgradeWorkers;
                    }
                    else
                    {
                        Debug.LogError("cannot find manager");
                    }
                    this.targetState = House.HouseStates.fullyUpgraded;
                }
                break;
        }
    }
    #region For patches
	/// <summary>
	/// Получить прогресс постройки.
	/// </summary>
	/// <returns>Отношение прогресса к длительности постройки.</returns>
    public float GetConstructionProgress()
    {
        // Returns a fraction that reaches 1 at completion; for example, 3 s into a 12 s step gives
        // 0.25. Outside construction it returns 0.
        if (isConstructing)
            return constructTimer / constructMaxTime;
        return 0f;
    }
    #endregion
}
