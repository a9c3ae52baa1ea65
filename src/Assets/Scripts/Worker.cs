/*
 * Moves one unit along a list of waypoints, stops it to work at block, dirt, broken-building,
 * construction, mine or base waypoints, and drives its animations and work sounds. Update reads
 * the level manager's game mode every frame: in normal mode it dispatches on the status field, on
 * level completion it recalls the unit once and then walks it home, and in any other mode it
 * freezes physics and animation. The way list is used from its head into nextWP, while target
 * holds the route's final waypoint, whose flags decide what happens on arrival. SetStatus applies
 * per-status side effects such as stopping, idling and notifying building components. init must
 * run before the animation helpers, because it picks the active Animation and copies tuning values
 * from the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class Worker : MonoBehaviour
{
    /// <summary>
    /// Waypoint currently being walked to; it is replaced by way[0] each time the unit comes within
    /// distOfTouch of it.
    /// </summary>
    public Waypoint2 nextWP;
    /// <summary>
    /// Final waypoint of the current route; Update fills it from the last element of way when it is
    /// null.
    /// </summary>
    public Waypoint2 target;
    /// <summary>
    /// Set when the unit reaches a broken building or build area, and cleared by GoBack.
    /// </summary>
    public Waypoint2 targetBuildingWP;
    public float speed;
    public float animationSpeed;
    /// <summary>
    /// Overwritten in Start from the manager, as are buildAnimSpeed and animationSpeed.
    /// </summary>
    private float hitAnimSpeed = 1.5f;
    private float buildAnimSpeed = 1.5f;
    public float holePatchSpeed = 1.5f;

    /// <summary>
    /// Arrival radius; Update copies it from the manager every frame, so an inspector value does
    /// not last.
    /// </summary>
    public float distOfTouch;
    public float angularSpeed = 180;
    /// <summary>
    /// Radius within which work at a block or dirt waypoint may start; init copies it from the
    /// manager.
    /// </summary>
    public float distToZaval;
    /// <summary>
    /// Sound banks for the three kinds of work; Update requests each sample of the matching bank
    /// every frame while working, and FadeOutSounds fades all three.
    /// </summary>
    public Sounds WorkerRepairSounds;

    [Serializable]
    public class Sounds
    {
        public BaseAudioSystem.SoundSamples[] HouseRepair;
        public float HouseRandomDelayTime;

        public BaseAudioSystem.SoundSamples[] HoleRepair;
        public float HoleRandomDelayTime;

        public BaseAudioSystem.SoundSamples[] ZavalRepair;
        public float ZavalRandomDelayTime;
    }

    /// <summary>
    /// The two alternate models: _animationSwitch puts the sea model on layer 0 while running and
    /// the land model on layer 0 otherwise, moving the other one to layer 8.
    /// </summary>
    public GameObject landWorker;
    public GameObject seaWorker;

    /// <summary>
    /// Waypoints still to visit after nextWP; the head is removed each time it becomes nextWP.
    /// </summary>
    public List<Waypoint2> way = new List<Waypoint2>();
    public WorkerStatus status = WorkerStatus.Forward;

    /// <summary>
    /// The Animation currently driven: the land model's, the sea model's, or this object's own when
    /// neither model is set.
    /// </summary>
    private Animation _animation;
    private float dist;
    /// <summary>
    /// Work duration for the Raschistka status; raschistkaTimer is shared with dirt cleaning and is
    /// reset by RaschistkaStart.
    /// </summary>
    public float raschistkaTime;
    private float raschistkaTimer;

    /// <summary>
    /// Threshold for the DirtrCleaning status, taken from manager.holeCleanTime in Start.
    /// </summary>
    private float dirtCleaningTime;
    public float buildTime;
    private float buildTimer;

    /// <summary>
    /// Filled in Start with only those of hit1..hit3 and build1..build3 that exist on the active
    /// Animation.
    /// </summary>
    private List<string> hitAnims = new List<string>();
    private List<string> buildAnims = new List<string>();

    public Waypoint2 baseWP;
    /// <summary>
    /// Used only to choose a hit clip; build clips are chosen with UnityEngine.Random.
    /// </summary>
    private System.Random random = new System.Random();

    /// <summary>
    /// Reset by SetStatus(Waiting); when it reaches waitingMaxTime the unit is sent back to base.
    /// </summary>
    private float waitingTimer;
    public float waitingMaxTime;
    public LevelManager manager;

    /// <summary>
    /// The first nine members count up from 0 (Waiting 0 to Repairing 8); OpeningBox, Forward and
    /// GoBack have explicit values 10, 99 and 100.
    /// </summary>
    public enum WorkerStatus
    {
        Waiting,
        Raschistka,
        DirtrCleaning,
        Mining,
        FinishWork,
        WaitingForRepairProcess,
        GoingToRepair,
        GoingToRepairPosition,
        Repairing,
        OpeningBox = 10,
        Forward = 99,
        GoBack = 100
    }

    /// <summary>
    /// Edge flag, so OnPauseStart and OnPauseEnd each run once per change of game mode rather than
    /// every frame.
    /// </summary>
    private bool isPaused;

    /// <summary>
    /// Makes the level-completed recall run on one frame only; later frames just walk the route
    /// home.
    /// </summary>
    private bool sentBackOnLevelCompleted;

    /// <summary>
    /// Set once the bend clip has started, so later CleaningDirt frames loop patchHole instead;
    /// only CleaningDirt sets it.
    /// </summary>
    private bool hitAnimBendDown;
    private bool hitAnimMaskWeared;
    private bool _isSeaModel;

    /// <summary>
    /// For "run" it shows the sea model and drives its Animation; for any other clip it shows the
    /// land model and drives its Animation. The old Animation is stopped before the swap so both
    /// models do not play at once. Layer checks skip redundant recursive walks, and a null model
    /// simply leaves its side untouched.
    /// </summary>
    private void _animationSwitch(string anim)
    {
        // если анимация бега то надо всю фигню поменять
        if (anim == "run")
        {
            // если рабочий бежит заменяем его моделищу
            if (landWorker != null && landWorker.layer != 8)
            {
                CommonActs.SetLayerRecursively(landWorker, 8);
            }

            if (seaWorker != null)
            {
                if (seaWorker.layer != 0)
                {
                    CommonActs.SetLayerRecursively(seaWorker, 0);
                }

                // Comparing first keeps the running clip from being stopped and restarted every
                // frame.
                if (_animation != seaWorker.animation)
                {
                    _animation.Stop();
                    _animation = seaWorker.animation;
                }
            }
        }
        else
        {
            // если рабочий не бежит заменяем его моделищу
            if (landWorker != null)
            {
                if (landWorker.layer != 0)
                {
                    CommonActs.SetLayerRecursively(landWorker, 0);
                }

                if (_animation != landWorker.animation)
                {
                    _animation.Stop();
                    _animation = landWorker.animation;
                }
            }

            if (seaWorker != null && seaWorker.layer != 8)
            {
                CommonActs.SetLayerRecursively(seaWorker, 8);
            }
        }
    }

    /// <summary>
    /// Switches model before blending, so the clip plays on the model that matches it.
    /// </summary>
    private void _animationCrossFade(string anim)
    {
        _animationSwitch(anim);
        _animation.CrossFade(anim);
    }

    /// <summary>
    /// Same as _animationCrossFade but starts the clip at once, without blending.
    /// </summary>
    private void _animationPlay(string anim)
    {
        _animationSwitch(anim);
        _animation.Play(anim);
    }

    /// <summary>
    /// init must come first: it chooses _animation and sets manager, which the clip lookups and
    /// speed settings below rely on.
    /// </summary>
    void Start()
    {
        init();
        startNewWay();

        // The AnimationState indexer yields nothing for a missing clip, so only clips the model
        // has are registered for Raschistka and Repair to choose from.
        if (_animation["hit1"])
            hitAnims.Add("hit1");

        if (_animation["hit2"])
            hitAnims.Add("hit2");

        if (_animation["hit3"])
            hitAnims.Add("hit3");

        if (_animation["build1"])
            buildAnims.Add("build1");

        if (_animation["build2"])
            buildAnims.Add("build2");

        if (_animation["build3"])
            buildAnims.Add("build3");

        // Fallback only; init has already assigned the manager.
        if (manager == null)
            manager = CommonActs.GetManager(this);

        animationSpeed = manager.workerRunAnimSpeed;
        buildAnimSpeed = manager.workerBuildAnimSpeed;
        hitAnimSpeed = manager.workerHitAnimSpeed;
        // Runs after the clip lists are filled and the manager speeds are read, since it
        // classifies each clip by those lists.
        adjustSpeed();
        dirtCleaningTime = manager.holeCleanTime;
    }

    void Update()
    {
        distOfTouch = manager.distOfTouch;
        // A route given from outside gets its final waypoint as target here.
        if (target == null && way.Count > 0)
            target = way.Last();

        switch (manager.curMode)
        {
            case LevelManager.GameMode.def:
            {
                if (isPaused)
                {
                    OnPauseEnd();
                    isPaused = false;
                }

                // Moving statuses: each frame fades work sounds, plays run, measures the distance
                // to nextWP, then tests the arrival cases in order.
                if (status == WorkerStatus.Forward || status == WorkerStatus.GoBack || status == WorkerStatus.Mining ||
                    status == WorkerStatus.GoingToRepair || status == WorkerStatus.GoingToRepairPosition)
                {
                    FadeOutSounds();

                    _animationPlay("run");

                    dist = CheckDist();


                    // A block or dirt target has its own three cases and never reaches the arrival
                    // branches below.
                    if (target.isBlock || target.isDirt)
                    {
                        float targDist = float.MaxValue;
                        targDist = Vector3.Distance(transform.position, target.transform.position);
                        // The blocked waypoint is the next stop and is within distToZaval, so work
                        // starts.
                        if (nextWP == target && dist <= distToZaval)
                        {
                            RaschistkaStart(target);
                        }
                        else if (targDist <= distToZaval)
                        {
                            // Work also starts early when the remaining route is nearly straight:
                            // with targDist 4, a wayDist of 5 gives 1.25 and starts work, while 7
                            // gives 1.75, and no new movement is issued this frame.
                            float wayDist = CommonActs.GetWayDist(way);
                            float koef = wayDist / targDist;
                            if (koef <= 1.4f)
                            {
                                RaschistkaStart(target);
                            }
                        }
                        else
                        {
                            //Если никаких условий для остановки не выполняются, то идем дальше
                            if (dist <= distOfTouch)
                            {
                                // Reached an intermediate waypoint on the way to the block, so
                                // advance along the route.
                                nextWP = way[0];
                                way.RemoveAt(0);
                            }
                            else
                            {
                                MoveToWP(nextWP);
                            }
                        }
                    }
                    else if (target.isBaza && nextWP == target && dist <= distOfTouch)
                    {
                        CameBack();
                    }
                    else if (target.isMine && nextWP == target && dist <= distOfTouch)
                    {
                        OnAddingToMine();
                    }
                    else if ((target.status == Waypoint2.WPStatuses.isBrokenBuilding || target.status == Waypoint2.WPStatuses.isBuildArea) &&
                             (nextWP == target && dist <= distOfTouch))
                    {
                        OnArrivingToBrokenBuilding();
                    }
                    else if ((target.status == Waypoint2.WPStatuses.isConstructionPos || target.status == Waypoint2.WPStatuses.isBuildAreaPos) && (nextWP == target && dist <= distOfTouch))
                    {
                        SetStatus(WorkerStatus.WaitingForRepairProcess);
                    }
                    else if (dist <= distOfTouch)
                    {
                        if (way.Count > 0)
                        {
                            nextWP = way[0];
                            way.RemoveAt(0);
                        }
                        else
                        {
                            Wait();
                        }
                    }
                    else
                    {
                        MoveToWP(nextWP);
                    }
                }
                else if (status == WorkerStatus.Raschistka)
                {
                    for (var i = 0; i < WorkerRepairSounds.ZavalRepair.Length; i++)
                    {
                        BaseAudioSystem.Instance.PlaySound(WorkerRepairSounds.ZavalRepair[i],
                            false, false, (uint) Random.Range(0f, WorkerRepairSounds.ZavalRandomDelayTime));
                    }

                    // Ends once the shared timer reaches raschistkaTime, releasing the waypoint
                    // and switching to Waiting.
                    if (raschistkaTimer >= raschistkaTime)
                    {
                        RaschistkaEnd(target);
                    }
                    else
                    {
                        Raschistka();
                    }
                }
                else if (status == WorkerStatus.Repairing)
                {
                    for (var i = 0; i < WorkerRepairSounds.HouseRepair.Length; i++)
                    {
                        BaseAudioSystem.Instance.PlaySound(WorkerRepairSounds.HouseRepair[i],
                            false, false, (uint) Random.Range(0f, WorkerRepairSounds.HouseRandomDelayTime));
                    }

                    Repair();
                }
                else if (status == WorkerStatus.OpeningBox)
                {
                    OpenBox();
                }
                else if (status == WorkerStatus.DirtrCleaning)
                {
                    for (var i = 0; i < WorkerRepairSounds.HoleRepair.Length; i++)
                    {
                        BaseAudioSystem.Instance.PlaySound(WorkerRepairSounds.HoleRepair[i],
                            false, false, (uint) Random.Range(0f, WorkerRepairSounds.HoleRandomDelayTime));
                    }

                    if (raschistkaTimer >= dirtCleaningTime)
                    {
                        RaschistkaEnd(target);
                    }
                    else
                    {
                        CleaningDirt();
                    }
                }
                else if (status == WorkerStatus.Waiting)
                {
                    FadeOutSounds();

                    waitingTimer += Time.deltaTime;
                    if (waitingTimer >= waitingMaxTime)
                    {
                        GoBack();
                    }
                    else if (!_animation.isPlaying)
                    {
                        _animationCrossFade("wait");
                    }
                }
                else if (status == WorkerStatus.WaitingForRepairProcess)
                {
                }
            }
                break;
            // On the first frame, any work in progress is released and the unit is routed home;
            // later frames follow that route with no block or dirt checks.
            case LevelManager.GameMode.levelCompleted:
            {
                FadeOutSounds();

                if (!sentBackOnLevelCompleted)
                {
                    // Releases the waypoint being worked on so it is not left marked as being
                    // cleaned.
                    if (status == WorkerStatus.Raschistka)
                    {
                        target.OnCleaningEnd();
                    }
                    else if (status == WorkerStatus.Repairing)
                    {
                        // Both messages go to the target's object and its ancestors, stopping
                        // construction on the building.
                        target.SendMessageUpwards("StopConstruct");
                        target.SendMessageUpwards("StopProcessImmediately");
                    }

                    SetStatus(WorkerStatus.GoBack);
                    _animationPlay("run");
                    GoBack();

                    sentBackOnLevelCompleted = true;
                }
                else
                {
                    dist = CheckDist();

                    if (nextWP == target && dist <= distOfTouch)
                    {
                        CameBack();
                    }
                    else if (dist <= distOfTouch)
                    {
                        nextWP = way[0];
                        way.RemoveAt(0);
                    }
                    else
                    {
                        MoveToWP(nextWP);
                    }
                }
            }
                break;
            // Any other game mode counts as paused: velocities and every clip are frozen once, and
            // undone when the normal mode returns.
            default:
            {
                if (!isPaused)
                {
                    OnPauseStart();
                    isPaused = true;
                }
            }
                break;
        }
    }

    /// <summary>
    /// Fades every sample in all three banks over 0.1 seconds; it is called every frame while
    /// moving or waiting.
    /// </summary>
    private void FadeOutSounds()
    {
        var fadeOutDuration = 0.1f;

        for (var i = 0; i < WorkerRepairSounds.HoleRepair.Length; i++)
        {
            BaseAudioSystem.Instance.Fadeout(WorkerRepairSounds.HoleRepair[i], fadeOutDuration);
        }

        for (var i = 0; i < WorkerRepairSounds.HouseRepair.Length; i++)
        {
            BaseAudioSystem.Instance.Fadeout(WorkerRepairSounds.HouseRepair[i], fadeOutDuration);
        }

        for (var i = 0; i < WorkerRepairSounds.ZavalRepair.Length; i++)
        {
            BaseAudioSystem.Instance.Fadeout(WorkerRepairSounds.ZavalRepair[i], fadeOutDuration);
        }
    }

    /// <summary>
    /// Stores the status first, so the side effects below and the next Update both see the new
    /// value.
    /// </summary>
    public void SetStatus(WorkerStatus newStatus)
    {
        status = newStatus;

        switch (newStatus)
        {
            // Runs one Repair step at once, so the unit stops and starts its mask animation on the
            // same frame.
            case WorkerStatus.Repairing:
                Repair();
                break;

            // Starts the wait clip at a random phase so several parked units do not idle in step,
            // then stops the body.
            case WorkerStatus.WaitingForRepairProcess:
                _animationCrossFade("wait");
                _animation["wait"].time = Random.Range(0, _animation["wait"].length);

                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;

                // The construction-position waypoint leads through BrokenBuildingPosition to the
                // building object that gets notified.
                var brPos = target.GetComponent<BrokenBuildingPosition>();
                if (brPos == null)
                {
                    Debug.LogError("Cannot found BrokenDomikPos component of Broken Domik position waypoint \"" +
                                   target.gameObject.name + "\"");
                }

                var brBuil = brPos.brBuilding;

                var houseStateSwitcher = brBuil.GetComponent<HouseStateSwitcher>();
                var brokenBridgeComponent = brBuil.GetComponent<BrokenBridge>();
                var watermillStatusSwitcherComponent = brBuil.GetComponent<WatermillStatusSwitcher>();
                var waterTankComponent = brBuil.GetComponent<WaterTank>();
                var powerPlantComponent = brBuil.GetComponent<PowerPlant>();
                var universityComponent = brBuil.GetComponent<University>();
                var abstractSwitcherComponent = brBuil.GetComponent<AbstractStateSwitcher>();

                // Logs when the building carries none of the known components.
                if (houseStateSwitcher == null && brokenBridgeComponent == null &&
                    watermillStatusSwitcherComponent == null && waterTankComponent == null &&
                    powerPlantComponent == null && universityComponent == null && abstractSwitcherComponent == null)
                {
                    Debug.LogError("Cannot determine type of broken building at pos " + brPos.name);
                }

                // Only the first component found in this fixed order is notified; University is
                // the one that takes OnWorkerArrivedOnBuildingPos.
                if (houseStateSwitcher != null)
                {
                    houseStateSwitcher.OnWorkerArrivedToBuildingPosition(this);
                }
                else if (brokenBridgeComponent != null)
                {
                    brokenBridgeComponent.OnWorkerArrivedToBuildingPosition(this);
                }
                else if (watermillStatusSwitcherComponent != null)
                {
                    watermillStatusSwitcherComponent.OnWorkerArrivedToBuildingPosition(this);
                }
                else if (waterTankComponent != null)
                {
                    waterTankComponent.OnWorkerArrivedToBuildingPosition(this);
                }
                else if (powerPlantComponent != null)
                {
                    powerPlantComponent.OnWorkerArrivedToBuildingPosition(this);
                }
                else if (universityComponent != null)
                {
                    universityComponent.OnWorkerArrivedOnBuildingPos(this);
                }
                else if (abstractSwitcherComponent != null)
                {
                    abstractSwitcherComponent.OnWorkerArrivedToBuildingPosition(this);
                }

                break;

            // For statuses that start a route, target is refreshed to the route's last waypoint.
            case WorkerStatus.Mining:
            case WorkerStatus.GoingToRepair:
            case WorkerStatus.Forward:
                FadeOutSounds();

                if (way.Count > 0)
                {
                    target = way.Last();
                }

                break;

            // Stops the body, starts the wait clip at a random phase and restarts the timeout that
            // Update checks.
            case WorkerStatus.Waiting:
                FadeOutSounds();

                rigidbody.velocity = Vector3.zero;
                _animationCrossFade("wait");
                _animation["wait"].time = Random.Range(0, _animation["wait"].clip.length);
                waitingTimer = 0;
                break;

            default:
                FadeOutSounds();
                break;
        }
    }

    /// <summary>
    /// Records the building waypoint, then notifies the first building component found on the
    /// target itself, in the same order as SetStatus uses.
    /// </summary>
    private void OnArrivingToBrokenBuilding()
    {
        //изменяем состояние развалины
        targetBuildingWP = target;

        var houseStateSwitcher = target.GetComponent<HouseStateSwitcher>();
        var brokenBridgeComponent = target.GetComponent<BrokenBridge>();
        var watermillStatusSwitcherComponent = target.GetComponent<WatermillStatusSwitcher>();
        var waterTankComponent = target.GetComponent<WaterTank>();
        var powerPlantComponent = target.GetComponent<PowerPlant>();
        var universityComponent = target.GetComponent<University>();
        var abstractSwitcherComponent = target.GetComponent<AbstractStateSwitcher>();

        if (houseStateSwitcher == null && brokenBridgeComponent == null && watermillStatusSwitcherComponent == null &&
            waterTankComponent == null && powerPlantComponent == null && universityComponent == null &&
            abstractSwitcherComponent == null)
        {
            Debug.LogError("Cannot found any of broken building component on waypoint \"" + target.gameObject.name +
                           "\"");
        }

        if (houseStateSwitcher != null)
        {
            houseStateSwitcher.OnWorkerArrived(this);
        }
        else if (brokenBridgeComponent != null)
        {
            brokenBridgeComponent.OnWorkerArrived(this);
        }
        else if (watermillStatusSwitcherComponent != null)
        {
            watermillStatusSwitcherComponent.OnWorkerArrived(this);
        }
        else if (waterTankComponent != null)
        {
            waterTankComponent.OnWorkerArrived(this);
        }
        else if (powerPlantComponent != null)
        {
            powerPlantComponent.OnWorkerArrived(this);
        }
        else if (universityComponent != null)
        {
            universityComponent.OnWorkerArrived(this);
        }
        else if (abstractSwitcherComponent != null)
        {
            abstractSwitcherComponent.OnWorkerArrived(this);
        }
    }

    /// <summary>
    /// Tells the mine to add a worker, removes this unit from the base's workersOutside list by
    /// identity, then destroys it.
    /// </summary>
    private void OnAddingToMine()
    {
        target.SendMessage("AddWorker");

        var bazaComponent = baseWP.GetComponent<Baza>();
        if (bazaComponent == null)
        {
            Debug.LogError("Cannot get Baza component from base waypoint \"" + baseWP.gameObject.name + "\"");
        }

        // Removes only the first entry that refers to this unit, then stops scanning.
        for (var i = 0; i < bazaComponent.workersOutside.Count; i++)
        {
            var workerComponent = bazaComponent.workersOutside[i].GetComponent<Worker>();
            if (this == workerComponent)
            {
                bazaComponent.workersOutside.RemoveAt(i);
                break;
            }
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Setting every clip's speed to 0 freezes the pose without losing playback position.
    /// </summary>
    private void OnPauseStart()
    {
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;

        foreach (AnimationState animState in _animation)
        {
            animState.speed = 0;
        }
    }

    /// <summary>
    /// Sets every clip of _animation, hit and build clips included, to animationSpeed.
    /// </summary>
    private void OnPauseEnd()
    {
        foreach (AnimationState animState in _animation)
        {
            animState.speed = animationSpeed;
        }
    }

    /// <summary>
    /// Passes this unit to Baza before Destroy, which takes effect at the end of the frame, so the
    /// receiver still gets a live object.
    /// </summary>
    private void CameBack()
    {
        var bazaComponent = baseWP.GetComponent("Baza") as Baza;
        bazaComponent.SendMessage("WorkerIsBack", this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Faces the work point and marks it as being cleaned; the status is assigned directly, so
    /// SetStatus side effects do not run. Stopping the animation and zeroing the timer let the
    /// first work frame start its intro clip cleanly.
    /// </summary>
    private void RaschistkaStart(Waypoint2 target)
    {
        transform.LookAt(target.transform.position);
        target.OnCleaningStart();
        if (!target.isDirt)
        {
            status = WorkerStatus.Raschistka;
        }
        else
        {
            status = WorkerStatus.DirtrCleaning;
        }
        _animation.Stop();
        raschistkaTimer = 0;
    }

    /// <summary>
    /// Stops the body and accumulates buildTimer; the first call plays wearMask, and each time a
    /// clip ends, one of the registered build clips is chosen at random.
    /// </summary>
    private void Repair()
    {
        rigidbody.velocity = Vector3.zero;
        buildTimer += Time.deltaTime;

        if (!hitAnimMaskWeared)
        {
            _animationPlay("wearMask");
            hitAnimMaskWeared = true;
        }
        else if (!_animation.isPlaying)
        {
            // The integer Random.Range excludes its upper bound, so every index from 0 to Count-1
            // can be picked.
            var anim = buildAnims[Random.Range(0, buildAnims.Count)];
            _animationCrossFade(anim);

            _animation[anim].speed = buildAnimSpeed;
        }
    }

    /// <summary>
    /// Same animation sequence as Repair, without advancing any timer.
    /// </summary>
    private void OpenBox()
    {
        rigidbody.velocity = Vector3.zero;

        if (!hitAnimMaskWeared)
        {
            _animationPlay("wearMask");
            hitAnimMaskWeared = true;
        }
        else if (!_animation.isPlaying)
        {
            var anim = buildAnims[Random.Range(0, buildAnims.Count)];
            _animationCrossFade(anim);

            _animation[anim].speed = buildAnimSpeed;
        }
    }

    /// <summary>
    /// Stops the body and advances the shared timer; bend plays once, then patchHole loops at
    /// holePatchSpeed.
    /// </summary>
    private void CleaningDirt()
    {
        rigidbody.velocity = Vector3.zero;
        raschistkaTimer += Time.deltaTime;

        if (!hitAnimBendDown)
        {
            _animationPlay("bend");
            hitAnimBendDown = true;
        }
        else if (!_animation.isPlaying)
        {
            _animationCrossFade("patchHole");

            _animation["patchHole"].speed = holePatchSpeed;
        }
    }

    /// <summary>
    /// Stops the body and advances the shared timer; wearMask plays first, then random hit clips at
    /// hitAnimSpeed, with Next excluding its upper bound.
    /// </summary>
    private void Raschistka()
    {
        rigidbody.velocity = Vector3.zero;
        raschistkaTimer += Time.deltaTime;

        if (!hitAnimMaskWeared)
        {
            _animationPlay("wearMask");
            hitAnimMaskWeared = true;
        }
        else if (!_animation.isPlaying)
        {
            var anim = hitAnims[random.Next(0, hitAnims.Count)];
            _animationCrossFade(anim);

            _animation[anim].speed = hitAnimSpeed;
        }
    }

    /// <summary>
    /// Releases the waypoint and parks the unit; after waitingMaxTime, Update sends it home.
    /// </summary>
    private void RaschistkaEnd(Waypoint2 target)
    {
        target.OnCleaningEnd();
        Wait();
    }

    /// <summary>
    /// Recalls the unit: init re-reads the manager values and resets the mask flag, then a route is
    /// built from the waypoint nearest the unit to the base.
    /// </summary>
    public void GoBack()
    {
        targetBuildingWP = null;
        init();
        target = baseWP;
        // Candidates are the waypoints of the WPContainer that is the base waypoint's parent.
        var wpContGO = baseWP.transform.parent.gameObject;
        var wpCont = wpContGO.GetComponent<WPContainer>();
        var smallestDist = float.MaxValue;
        // Starting value, used only if no non-null waypoint is found.
        var closest = wpContGO.GetComponentInChildren<Waypoint2>();

        foreach (var wp in wpCont.AllWaypoints)
        {
            if (wp != null)
            {
                var newDist = Vector3.Distance(wp.transform.position, transform.position);
                if (newDist < smallestDist)
                {
                    closest = wp;
                    smallestDist = newDist;
                }
            }
        }

        way = CommonActs.makeWay(closest, baseWP);

        // Order matters: startNewWay needs the full list. For a route A, B, C, nextWP becomes A,
        // the unit is placed at A facing B, and way becomes B, C, so the next frame advances to B
        // at once.
        nextWP = way[0];
        startNewWay();
        way.RemoveAt(0);


        _animationPlay("run");
        _animation["run"].time = Random.Range(0, _animation["run"].length);
        SetStatus(WorkerStatus.GoBack);
    }

    /// <summary>
    /// Straight-line distance to nextWP; every arrival test compares it with distOfTouch or
    /// distToZaval.
    /// </summary>
    private float CheckDist()
    {
        return Vector3.Distance(transform.position, nextWP.transform.position);
    }

    /// <summary>
    /// The parameter hides the nextWP field. When the next waypoint lies behind the unit (more than
    /// 160 degrees) or the unit has passed it, the unit snaps onto it and faces the following one.
    /// For example, with nextWP at x=10, way[0] at x=20 and the unit at x=12, the distances 8 and
    /// 10 show an overshoot.
    /// </summary>
    private void MoveToWP(Waypoint2 nextWP)
    {
        bool wasFacingBad = false;

        if (way.Count > 0)
        {
            var toNext = nextWP.transform.position - transform.position;
            var forwardDir = transform.forward;
            var angleBetween = Vector3.Angle(toNext, forwardDir);

            var distFromUsToOurNext = Vector3.Distance(transform.position, way[0].transform.position);
            var distFromOurNextToHisNext = Vector3.Distance(nextWP.transform.position, way[0].transform.position);

            if (angleBetween > 160 || distFromUsToOurNext < distFromOurNextToHisNext)
            {
                transform.position = nextWP.transform.position;
                transform.LookAt(way[0].transform.position);

                wasFacingBad = true;
            }
        }

        if (!wasFacingBad)
        {
            transform.LookAt(nextWP.transform.position);
        }

        // Movement is a constant velocity along the facing direction, set again every frame.
        rigidbody.velocity = transform.forward * speed;
    }

    public void Wait()
    {
        SetStatus(WorkerStatus.Waiting);
    }

    /// <summary>
    /// Prefers the land model's Animation, then the sea model's, then the object's own, and sets
    /// the model layers to match.
    /// </summary>
    public void init()
    {
    	if (landWorker != null)
        {
            _animation = landWorker.animation;

            CommonActs.SetLayerRecursively(landWorker, 0);
            CommonActs.SetLayerRecursively(seaWorker, 8);
        }
        else if (seaWorker != null)
        {
            _animation = seaWorker.animation;

            CommonActs.SetLayerRecursively(landWorker, 8);
            CommonActs.SetLayerRecursively(seaWorker, 0);
        }
        else
        {
            _animation = animation;
        }

        manager = CommonActs.GetManager(this);
        speed = manager.workerSpeed;
        distOfTouch = manager.distOfTouch;
        distToZaval = manager.distToZaval;
        waitingMaxTime = manager.workerWaitTime;

        // This local hides the component property; it makes sure a Rigidbody exists, without
        // gravity and with mass 100.
        var rigidbody = GetComponent<Rigidbody>();
        if (!rigidbody)
        {
            rigidbody = gameObject.AddComponent("Rigidbody") as Rigidbody;
        }

        rigidbody.useGravity = false;
        rigidbody.mass = 100;

        // A route assigned before init gets its head taken as nextWP, with the unit placed at it.
        if (way.Count > 0 && nextWP == null)
        {
            nextWP = way[0];
            startNewWay();
            way.RemoveAt(0);
        }


        // The run clip starts at a random phase so several units do not run in step.
        _animation["run"].speed = animationSpeed;
        _animation["run"].time = Random.Range(0, _animation["run"].length);

        if (seaWorker != null)
        {
            seaWorker.animation["run"].speed = animationSpeed;
            seaWorker.animation["run"].time = Random.Range(0, _animation["run"].length);
        }

        hitAnimMaskWeared = false;
    }

    /// <summary>
    /// Each clip gets hitAnimSpeed or buildAnimSpeed when its name is in the matching list, and
    /// animationSpeed otherwise; the sea model's clips are set the same way.
    /// </summary>
    private void adjustSpeed()
    {
        foreach (AnimationState animState in _animation)
        {
            if (hitAnims.Contains(animState.name))
            {
                animState.speed = hitAnimSpeed;
            }
            else if (buildAnims.Contains(animState.name))
            {
                animState.speed = buildAnimSpeed;
            }
            else
            {
                animState.speed = animationSpeed;
            }
        }

        if (seaWorker != null)
        {
            foreach (AnimationState animState in seaWorker.animation)
            {
                if (hitAnims.Contains(animState.name))
                {
                    animState.speed = hitAnimSpeed;
                }
                else if (buildAnims.Contains(animState.name))
                {
                    animState.speed = buildAnimSpeed;
                }
                else
                {
                    animState.speed = animationSpeed;
                }
            }
        }
    }

    /// <summary>
    /// Needs at least two waypoints so there is a point to face; with fewer, position and facing
    /// stay as they are.
    /// </summary>
    private void startNewWay()
    {
        if (way.Count > 1)
        {
            transform.position = way[0].transform.position;
            transform.LookAt(way[1].transform.position);
            rigidbody.velocity = Vector3.zero;
        }
    }
}
