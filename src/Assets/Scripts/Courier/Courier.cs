/*
 * Drives one courier along a chain of Waypoint2 nodes with a per-frame state machine keyed on
 * persStatus. An errand method (Dostavka, DostavkaOnce, DeliveryMail, PickUp, TakeGift,
 * UtilityCharge, Shopping or GoToPay) sets the status and target. Update then steers the rigidbody
 * toward nextWP, pops the next entry from way when within distOfTouch, and at the errand's end
 * changes cargo, books earnings as money cargo and routes home through GoBack. Waiting and paying
 * freeze the courier on timers and afterwards restore prevStatus, and CameBack hands the load to
 * the Baza and destroys the object. animationObj_cargos is assigned only in ChangeCourierType and
 * changeAnim, so one of them must run before any code that toggles cargo meshes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Courier : MonoBehaviour
{
    /// <summary>
    /// Only package has an explicit value, so the numbers are none=0, oreChunk=1, package=3,
    /// goods=4, gift=5, money=6, and no member has the value 2.
    /// </summary>
    public enum PossibleCargo
    {
        none,
        oreChunk,
        package = 3,
        goods,
        gift,
        money
    }

    /// <summary>
    /// Update moves the courier in twelve of these seventeen states. Waiting and paying run timers,
    /// PenaltyRelease waits for a clip, and Penalty and PenaltyShaking get no per-frame work.
    /// </summary>
    public enum PersStatus
    {
        Forward,
        Dostavka,
        Penalty,
        PenaltyShaking,
        PenaltyRelease,
        DostavkaOnce,
        DeliveryMail,
		Pickup,
		UtilityCharge,
        Shopping,
        goingForGift,
        goingToPay,
        goingToPayInWorkroom,
        paying,
        Waiting,
        GoBack,
        GoBackWithCargo,

    }

    /// <summary>
    /// nextWP is the waypoint the courier is currently steering to, while way holds the waypoints
    /// after it. Each arrival moves way[0] into nextWP and removes it from the list.
    /// </summary>
    public Waypoint2 nextWP;
    /// <summary>
    /// target is the end of the current errand. The arrival branches in Update compare it with
    /// market, baza and haveNeedWP to decide what happens on arrival.
    /// </summary>
    public Waypoint2 target;

    /// <summary>
    /// ChangeCourierType overwrites this field: it becomes 1 on a bicycle and
    /// manager.courierSpeedWithCargoMultiplier on foot. The inspector value matters only until that
    /// first call.
    /// </summary>
    public float speedWithBagMultiplier = 0.5f;
    /// <summary>
    /// Update and init copy manager.distOfTouch into this field, so the level manager's value is
    /// the arrival radius that counts.
    /// </summary>
    public float distOfTouch = 0.5f;
    public float waitAfter = 0.3f;
    public float waitFor = 4f;

    /// <summary>
    /// speed is the magnitude MoveToWP applies as rigidbody velocity. Update recomputes it every
    /// moving frame from defaultSpeed and the cargo and dirt multipliers.
    /// </summary>
    public float speed;
    public GameObject moneyWaver;
    /// <summary>
    /// While this is above zero, a courier that is not a catamaran uses defaultSpeed times
    /// manager.courierOnDirtSpeedMultiplier. This replaces any cargo slowdown for that frame.
    /// </summary>
    public int isOnDirt = 0;

    /// <summary>
    /// persStatus is read-only from outside and changes only through this class's own methods.
    /// </summary>
    private PersStatus persStatus = PersStatus.Forward;
    public PersStatus _PersStatus
    {
        get { return persStatus; }
    }

    /// <summary>
    /// prevStatus is the state to return to when Waiting, paying, PenaltyRelease or the penalty end
    /// finishes. The Forward-after-Dostavka check in Update also reads it.
    /// </summary>
    private PersStatus prevStatus = PersStatus.Forward;
    public List<Waypoint2> way = new List<Waypoint2>();
    public GameObject catamaranEmitter;

    /// <summary>
    /// cargoAmount goes with cargo. For money it is the sum paid to the Baza, and for ore it is the
    /// amount taken from the mine or chunk.
    /// </summary>
    public PossibleCargo cargo = PossibleCargo.none;
    public int cargoAmount = 0;
    /// <summary>
    /// shoulderedBag records whether the load-up animation ("take" for a catamaran, "shouldering"
    /// on foot) has started for the current load. Setting it to false makes Update play that
    /// animation again.
    /// </summary>
    private bool shoulderedBag = false;
    /// <summary>
    /// sholdPlayed is used only by the catamaran path. It becomes true once the cargo meshes are
    /// switched during "take", and when "take" ends it triggers a single 180-degree turn.
    /// </summary>
    private bool sholdPlayed = false;

    public float animationSpeed = 1;

    /// <summary>
    /// ChangeCourierType rewrites these clip names. For goods, package and gift only
    /// movement_animation becomes "Take 001", and the with-bag name keeps its earlier value.
    /// </summary>
    private string movement_animation = "run";
    private string movment_with_bag_animation = "run-with-bag";

    public GameObject animationObj;
    private CourierAnimCargo animationObj_cargos;

    /// <summary>
    /// defaultSpeed is set only by ChangeCourierType. Start copies it into speed, so a courier that
    /// skips that call starts at speed 0.
    /// </summary>
    private float defaultSpeed;
    public float heightOverGround = 1.5f;

    /// <summary>
    /// Start finds the level manager, reads the bicycle and catamaran flags and sets the starting
    /// speed. It builds the route only when way has entries and nextWP is still unset, then faces
    /// way[0] and logs any missing market or target.
    /// </summary>
    private void Start()
    {
        if (manager == null)
        {
            manager = CommonActs.GetManager(this);
        }
        isBicycle = manager.isCourierRiding;
        isCatamaran = manager.isCourierKatamaran;

        speed = defaultSpeed;

		// A catamaran plays every clip on its model at animationSpeed.
		if(isCatamaran){
			foreach(AnimationState anim in animationObj.animation){
				anim.normalizedSpeed = animationSpeed;
			}
		}
        if (way.Count > 0 && !nextWP)
        {
            init();
        }

        if (way.Count > 0)
        {
            transform.LookAt(way[0].transform);
        }

        if (market == null)
        {
            Debug.LogWarning("Courier has no market waypoint");
        }

        if (target == null)
        {
            Debug.LogError("Courier has no target");
        }
    }

    /// <summary>
    /// manager is filled lazily by Start or ChangeCourierType, whichever runs first. isPaused marks
    /// the edge so OnPauseStart and OnPauseEnd each run once per pause.
    /// </summary>
    private LevelManager manager;
    private bool isPaused = false;
    private bool isBicycle;
    private bool isCatamaran;
    /// <summary>
    /// This flag makes the level-completed branch call GoBack only on its first frame, and then
    /// just follow the route home.
    /// </summary>
    private bool sentBackOnLevelCompleted;

    /// <summary>
    /// SwitchCargo shows the mesh that matches cargo and hides the others. Each case touches only
    /// the meshes it names, so for goods the small_bag and medium_bag keep whatever state they had.
    /// </summary>
    private void SwitchCargo()
    {
        switch (cargo)
        {
            case (PossibleCargo.none):
                animationObj_cargos.medium_bag.renderer.enabled = false;
                animationObj_cargos.bag.renderer.enabled = false;
                animationObj_cargos.package.renderer.enabled = false;
                animationObj_cargos.goods.renderer.enabled = false;
                animationObj_cargos.gift.renderer.enabled = false;
                // Not every model has a rum mesh, so each case checks it for null before hiding
                // it.
                if ((animationObj_cargos.rum != null))
                    animationObj_cargos.rum.renderer.enabled = false;
                break;
            case (PossibleCargo.goods):
                animationObj_cargos.bag.renderer.enabled = false;
                animationObj_cargos.package.renderer.enabled = false;
                animationObj_cargos.goods.renderer.enabled = true;
                animationObj_cargos.gift.renderer.enabled = false;
                if ((animationObj_cargos.rum != null))
                    animationObj_cargos.rum.renderer.enabled = false;
                break;
            case (PossibleCargo.oreChunk):
                animationObj_cargos.small_bag.renderer.enabled = false;
                animationObj_cargos.package.renderer.enabled = false;
                animationObj_cargos.goods.renderer.enabled = false;
                animationObj_cargos.gift.renderer.enabled = false;
                animationObj_cargos.bag.renderer.enabled = true;
                if ((animationObj_cargos.rum != null))
                    animationObj_cargos.rum.renderer.enabled = false;
                break;
            case (PossibleCargo.package):
                animationObj_cargos.small_bag.renderer.enabled = false;
                animationObj_cargos.bag.renderer.enabled = false;
                animationObj_cargos.goods.renderer.enabled = false;
                animationObj_cargos.gift.renderer.enabled = false;
                animationObj_cargos.package.renderer.enabled = true;
                if ((animationObj_cargos.rum != null))
                    animationObj_cargos.rum.renderer.enabled = false;
                break;
            case (PossibleCargo.gift):
                animationObj_cargos.small_bag.renderer.enabled = false;
                animationObj_cargos.bag.renderer.enabled = false;
                animationObj_cargos.package.renderer.enabled = false;
                animationObj_cargos.goods.renderer.enabled = false;
                animationObj_cargos.gift.renderer.enabled = true;
                if ((animationObj_cargos.rum != null))
                    animationObj_cargos.rum.renderer.enabled = false;
                break;
            case (PossibleCargo.money):
                animationObj_cargos.medium_bag.renderer.enabled = true;
                animationObj_cargos.bag.renderer.enabled = false;
                animationObj_cargos.package.renderer.enabled = false;
                animationObj_cargos.goods.renderer.enabled = false;
                animationObj_cargos.gift.renderer.enabled = false;
                if ((animationObj_cargos.rum != null))
                    animationObj_cargos.rum.renderer.enabled = false;
                break;
        }
    }

    /// <summary>
    /// ChangeCourierType picks the model, its clip names and its speeds for the current cargo.
    /// ISBicycle chooses riding or running. When IsNew is false, changeAnim first swaps the model
    /// for manager.courier (bags) or manager.courierBox (carried boxes), and only then are the
    /// meshes toggled on the fresh model. On foot, courierSpeed 4 and a multiplier of 0.5 give ore
    /// a speed of 4 * 0.5 = 2.
    /// </summary>
    public void ChangeCourierType(bool ISBicycle, bool IsNew)
    {
        if (animationObj == null)
        {
            // With no model assigned, the first child of the courier is taken as the model.
            animationObj = transform.GetChild(0).gameObject;
        }

        if (animationObj_cargos == null)
        {
            animationObj_cargos = animationObj.GetComponent<CourierAnimCargo>();
        }

        if (manager == null)
        {
            manager = CommonActs.GetManager(this);
        }
        // A bicycle uses "ride" for both clips and a multiplier of 1, so cargo never slows it.
        // This branch does not write speed, only defaultSpeed.
        if (ISBicycle)
        {
            movement_animation = "ride";
            movment_with_bag_animation = "ride";
            defaultSpeed = manager.courierBicycleSpeed;
            speedWithBagMultiplier = 1f;
            SwitchCargo();
        }
        else
        {
            defaultSpeed = manager.courierSpeed;
            speedWithBagMultiplier = manager.courierSpeedWithCargoMultiplier;
            switch (cargo)
            {
                case (PossibleCargo.none):
                    speed = defaultSpeed;
                    movement_animation = "run";
                    movment_with_bag_animation = "run-with-bag";
                    // changeAnim replaces animationObj_cargos, so the mesh toggles that follow act
                    // on the new model and not on the one being destroyed.
                    if (!IsNew) { changeAnim(manager.courier); }
                    animationObj_cargos.bag.renderer.enabled = false;
                    animationObj_cargos.medium_bag.renderer.enabled = false;
                    animationObj_cargos.small_bag.renderer.enabled = false;
                    break;
                case (PossibleCargo.oreChunk):
                    movement_animation = "run";
                    movment_with_bag_animation = "run-with-bag";
                    if (!IsNew) { changeAnim(manager.courier); }
                    animationObj_cargos.medium_bag.renderer.enabled = false;
                    animationObj_cargos.small_bag.renderer.enabled = false;
                    animationObj_cargos.bag.renderer.enabled = true;
                    speed = defaultSpeed * speedWithBagMultiplier;
                    break;
                case (PossibleCargo.goods):
                    movement_animation = "Take 001";
                    if (!IsNew) { changeAnim(manager.courierBox); }
                    animationObj_cargos.goods.renderer.enabled = true;
                    animationObj_cargos.package.renderer.enabled = false;
                    animationObj_cargos.gift.renderer.enabled = false;
                    if (animationObj_cargos.bag)
                        animationObj_cargos.bag.renderer.enabled = false;
                    speed = defaultSpeed * speedWithBagMultiplier;
                    break;
                case (PossibleCargo.package):
                    movement_animation = "Take 001";
                    if (!IsNew) { changeAnim(manager.courierBox); }
                    animationObj_cargos.package.renderer.enabled = true;
                    animationObj_cargos.goods.renderer.enabled = false;
                    animationObj_cargos.gift.renderer.enabled = false;
                    if (animationObj_cargos.bag)
                        animationObj_cargos.bag.renderer.enabled = false;
                    speed = defaultSpeed * speedWithBagMultiplier;
                    break;
                case (PossibleCargo.gift):
                    movement_animation = "Take 001";
                    if (!IsNew) { changeAnim(manager.courierBox); }
                    animationObj_cargos.gift.renderer.enabled = true;
                    animationObj_cargos.goods.renderer.enabled = false;
                    animationObj_cargos.package.renderer.enabled = false;
                    if (animationObj_cargos.bag)
                        animationObj_cargos.bag.renderer.enabled = false;
                    speed = defaultSpeed * speedWithBagMultiplier;
                    break;
                case (PossibleCargo.money):
                    movement_animation = "run";
                    movment_with_bag_animation = "run-with-bag";
                    if (!IsNew) { changeAnim(manager.courier); }
                    animationObj_cargos.medium_bag.renderer.enabled = true;
                    animationObj_cargos.small_bag.renderer.enabled = false;
                    animationObj_cargos.bag.renderer.enabled = false;
                    speed = defaultSpeed;
                    break;
            }
        }
        // The clip rate is set only on movement_animation: 2.5 when riding, 1.3 on foot. The name
        // must exist on the current model's Animation.
        if (ISBicycle)
        {
            animationObj.animation[movement_animation].speed = 2.5f;
        }
        else
        {
            animationObj.animation[movement_animation].speed = 1.3f;
        }
    }

    private float dist;

    /// <summary>
    /// Only GameMode.def runs the state machine. In levelCompleted the courier is sent home once
    /// and walked there, and any other mode is treated as a pause.
    /// </summary>
    private void Update()
    {
        distOfTouch = manager.distOfTouch;
        if (manager.curMode == LevelManager.GameMode.def)
        {
            // This is the first frame back in def mode after a pause.
            if (isPaused)
            {
                OnPauseEnd();
                isPaused = false;
            }
            // Each moving frame sets the animation and speed, measures the distance to nextWP, and
            // then runs one arrival branch or steps toward nextWP.
            if (persStatus == PersStatus.Forward || persStatus == PersStatus.goingForGift ||
                persStatus == PersStatus.GoBack || persStatus == PersStatus.GoBackWithCargo ||
                persStatus == PersStatus.Dostavka || persStatus == PersStatus.DostavkaOnce
                || persStatus == PersStatus.Pickup || persStatus == PersStatus.Shopping
                || persStatus == PersStatus.DeliveryMail || persStatus == PersStatus.UtilityCharge
                || persStatus == PersStatus.goingToPay || persStatus == PersStatus.goingToPayInWorkroom)
            {
                if (isCatamaran)
                {
                    // With no cargo or with money, and on the way to anywhere but baza, the
                    // courier counts as already loaded, so "take" is skipped. With other cargo, or
                    // when heading to baza, "take" is played once.
                    if (cargo == PossibleCargo.none || cargo == PossibleCargo.money)
                    {
                        if (target != baza)
                        {
                            shoulderedBag = true;
                        }
                    }
                    if (!shoulderedBag)
                    {
                        shoulderedBag = true;
                        // The return skips movement for this frame. Until "take" ends, the next
                        // frames hold the courier still.
                        animationObj.animation.CrossFade("take");
                        return;
                    }
                    else if (shoulderedBag && animationObj.animation.IsPlaying("take"))
                    {
                        rigidbody.velocity = Vector3.zero;
                        // 2 seconds into "take", the visible cargo is switched once; sholdPlayed
                        // stops it repeating on later frames.
                        if (animationObj.animation["take"].time >= 2f && !sholdPlayed)
                        {
                            SwitchCargo();
                            sholdPlayed = true;
                        }
                        return;
                    }
                    else if (shoulderedBag && !animationObj.animation.isPlaying)
                    {
                        // After a "take" that reached the switch point, the boat turns around once
                        // and then loops the with-bag clip.
                        if (sholdPlayed)
                        {
                            transform.Rotate(new Vector3(0, 180, 0));
                            sholdPlayed = false;
                        }
                        animationObj.animation.Play(movment_with_bag_animation);
                        animationObj.animation[movment_with_bag_animation].wrapMode = WrapMode.Loop;
                    }
                }
                else
                {
                    // For any cargo but ore, on foot, only the movement clip is kept running. Each
                    // restart of that clip clears shoulderedBag and resets speed, which the lines
                    // below may change again.
                    if (cargo != PossibleCargo.oreChunk)
                    {
                        if (!animationObj.animation.IsPlaying(movement_animation))
                        {
                            animationObj.animation.Play(movement_animation);
                            shoulderedBag = false;
                            speed = defaultSpeed;
                        }
                    }
                    else
                    {
                        // Ore on foot goes through three phases: stop and start "shouldering",
                        // keep turning toward nextWP while it plays and show the bag from 0.4 s,
                        // then play the carry clip. A bicycle just shows the bag at once.
                        if (!shoulderedBag)
                        {
                            shoulderedBag = true;
                            if (isBicycle)
                            {
                                animationObj_cargos.bag.renderer.enabled = true;
                            }
                            else
                            {
                                speed = 0;
                                Quaternion oldpos = transform.rotation;
                                transform.LookAt(nextWP.transform.position);
                                Quaternion newpos = transform.rotation;
                                // Lerp with 0.25 covers about a quarter of the remaining turn per
                                // frame, so a 90-degree gap closes to roughly 67 and then 50
                                // degrees.
                                transform.rotation = Quaternion.Lerp(oldpos,newpos,0.25f);
                                animationObj.animation.CrossFade("shouldering");
                            }
                        }
                        else if (shoulderedBag && animationObj.animation.IsPlaying("shouldering"))
                        {
                            Quaternion oldpos = transform.rotation;
                            transform.LookAt(nextWP.transform.position);
                            Quaternion newpos = transform.rotation;
                            transform.rotation = Quaternion.Lerp(oldpos,newpos,0.25f);
                            if (animationObj.animation["shouldering"].time >= .4f)
                            {
                                animationObj_cargos.bag.renderer.enabled = true;
                            }

                        }
                        else if (shoulderedBag && !animationObj.animation.IsPlaying("shouldering") && !animationObj.animation.IsPlaying(movment_with_bag_animation))
                        {
                            animationObj.animation.Play(movment_with_bag_animation);
                        }
                    }

                    // A carried load slows a walker to defaultSpeed * speedWithBagMultiplier.
                    // While "shouldering" plays, speed stays 0.
                    if (cargo != PossibleCargo.none && cargo != PossibleCargo.money && !isBicycle)
                    {
                        if (!animationObj.animation.IsPlaying("shouldering"))
                        {
                            speed = defaultSpeed * speedWithBagMultiplier;
                        }
                    }
                    if (isOnDirt > 0)
                    {
                        speed = defaultSpeed * manager.courierOnDirtSpeedMultiplier;
                    }
                }
                // CheckDist may rebuild the route, or call GoBack, if nextWP has been destroyed.
                dist = CheckDist();

                
                // Reaching a base ends the trip. Dostavka is left out because its own baza branch
                // below sends the courier back to the market.
                if (target.isBaza && nextWP == target && dist <= distOfTouch && persStatus!=PersStatus.Dostavka)
                { CameBack(); }
                else if (persStatus == PersStatus.goingForGift && nextWP == target && dist <= distOfTouch)
                {
                    animationObj.animation.Play ("take");
                    int amount = target.GetComponent<BonusBox>().OnCourierArrived(this);
                    OnCourierEarned(amount);
                    GoBack();
                    
                    if (!isCatamaran)
                        ChangeCourierType(isBicycle, false);
                    else
                        animationObj_cargos.rum.renderer.enabled = true;
                    waitingMaxTime = manager.giftTakingTime;
                    StartCoroutine(Wait(0, manager.giftTakingTime));
                }
                else if (dist <= distOfTouch)
                {
                    // If route is left and nextWP is not flagged isMonster, the courier just
                    // advances to the next waypoint.
                    if (!nextWP.isMonster && way.Count > 0)
                    {
                        nextWP = way[0];
                        way.RemoveAt(0);
                        // This arises when WasFired was called during a WaitInvisible in a
                        // Dostavka: the wait ended with status Forward while prevStatus still held
                        // Dostavka. On reaching the target, the courier is paid the house's
                        // delivery rate and sent home hidden for timeInHouse.
                        if (persStatus == PersStatus.Forward && prevStatus == PersStatus.Dostavka && nextWP == target)
                        {
                            waitingMaxTime = manager.timeInHouse;
                            DeliveriesManager houseDM = haveNeedWP.GetComponent<DeliveriesManager>();
                            if (houseDM == null)
                            {
                                Debug.LogError("Have Need waypoint haven't \"Domik\" component");
                            }
                            else
                            {
                                OnCourierEarned(houseDM.deliveryRate);
                            }
                            if (!isCatamaran)
                            
                                ChangeCourierType(isBicycle, false);
                                
                            GoBack();
                            WaitInvisible();

                        }
                    }
                    else if (target == market)
                    {
                        // The courier loads goods and hides for timeInMarket, then routes to
                        // haveNeedWP along the house's selectedWay. WaitInvisible saved Dostavka
                        // in prevStatus, so the route set here is followed when the wait ends. A
                        // catamaran instead replays "take".
                        if (persStatus == PersStatus.Dostavka)
                        {
                            waitingMaxTime = manager.timeInMarket;
                            cargo = PossibleCargo.goods;
							
                                
                            if (!isCatamaran)
                            {
                                ChangeCourierType(isBicycle, false);
                            WaitInvisible();

                            }
                            else
                               shoulderedBag = false;
                            way = CommonActs.CopyWPList(haveNeedWP.GetComponent<DeliveriesManager>().selectedWay);
                            target = haveNeedWP;
                            nextWP = way[0];
                            way.RemoveAt(0);
                            MoveToWP(nextWP);
                        }
                        if (persStatus == PersStatus.DostavkaOnce)
                        {
                            cargo = PossibleCargo.goods;
                            waitingMaxTime = manager.timeInMarket;
							
                                
                            if (!isCatamaran)
                            {
                                ChangeCourierType(isBicycle, false);
                            WaitInvisible();

                            }
                            
                            else
                               shoulderedBag = false;
                            // wayToSpecWP is the list passed to DostavkaOnce, used by reference,
                            // so the RemoveAt below also shortens the caller's list.
                            way = wayToSpecWP;
                            target = haveNeedWP;
                            nextWP = way[0];
                            way.RemoveAt(0);
                            MoveToWP(nextWP);
                        }
                        // If the user buys, the courier carries proposal.ore as ore. Otherwise the
                        // sale's proposal.gold becomes money cargo. In both cases the market is
                        // set back to waitingStatus and the courier heads home.
                        if (persStatus == PersStatus.Shopping)
                        {
                            waitingMaxTime = manager.timeInMarket;
                            if (proposal.userBuys)
                            {
                                cargo = PossibleCargo.oreChunk;
                                cargoAmount = proposal.ore;
                                if (!isCatamaran)
                                {
                                    animationObj_cargos.medium_bag.renderer.enabled = false;
                                    animationObj_cargos.bag.renderer.enabled = true;
                                }
                            }
                            else
                            {
                                cargo = PossibleCargo.none;
                                if(!isCatamaran)
                                {
                                    animationObj_cargos.bag.renderer.enabled = false;
                                    animationObj_cargos.medium_bag.renderer.enabled = true;
                                }
                                OnCourierEarned(proposal.gold);
                            }
                            Market m = target.GetComponent<Market>();
                            m.SetStatus(Market.MarketStatus.waitingStatus);
                            GoBack();
                            
							
                            if (!isCatamaran)
                                
                                WaitInvisible();
                            else
                               shoulderedBag = false;
                        }
                    }
                    else if (target == haveNeedWP && persStatus == PersStatus.DeliveryMail)
                    {
                        if (wayToSpecWP.Count > 0 && target != wayToSpecWP[wayToSpecWP.Count - 1])
                        {
                            cargo = PossibleCargo.package;
                            waitingMaxTime = manager.timeInHouse;
							
                                
                            if (!isCatamaran)
                            {
                                ChangeCourierType(isBicycle, false);
                            WaitInvisible();

                            }
                            
                            else
                               shoulderedBag = false;
                            way = wayToSpecWP;
                            haveNeedWP = wayToSpecWP[wayToSpecWP.Count - 1];
                            target = wayToSpecWP[wayToSpecWP.Count - 1];
                        }
                        else
                        {
                            waitingMaxTime = manager.timeInHouse;
                            cargo = PossibleCargo.none;

                            DeliveriesManager man = target.GetComponent<DeliveriesManager>();
                            OnCourierEarned(man.deliveryMailRate);
                            man.EndMailDelivery();
                            man.letterDeliveryAmount++;
                            GoBack();
                            
                            
							
                            if (!isCatamaran)
                            {
                                ChangeCourierType(isBicycle, false);
                            WaitInvisible();

                            }
                            
                            else
                               shoulderedBag = false;
                        }
                    }
                    else if (target == haveNeedWP && persStatus == PersStatus.Dostavka)
                    {
                        waitingMaxTime = manager.timeInHouse;
                        cargo = PossibleCargo.none;
                        DeliveriesManager houseDM = haveNeedWP.GetComponent<DeliveriesManager>();
                        if (houseDM == null)
                        {
                            Debug.LogError("Have Need waypoint haven't \"Domik\" component");
                        }
                        else
                        {
                            OnCourierEarned(houseDM.deliveryRate);
                        }
						
                            
                        if (!isCatamaran)
                        {
                            ChangeCourierType(isBicycle, false);
                            WaitInvisible();

                        }
                        
                        else
                           shoulderedBag = false;
                        way = CommonActs.makeWay(haveNeedWP, baza);
                        target = baza;
                        startNewWay();
                        nextWP = way[0];
                        way.RemoveAt(0);
                        MoveToWP(nextWP);

                    }
                    else if (target == baza && persStatus == PersStatus.Dostavka)
                    {
                        if (cargo == PossibleCargo.money)
                        {
                            baza.GetComponent<Baza>().CourierEarned(cargoAmount);
                            Instantiate(moneyWaver, transform.position, transform.rotation);
                            cargo = PossibleCargo.none;
                            cargoAmount = 0;
                            animationObj_cargos.medium_bag.renderer.enabled = false;
                        }
                        way = CommonActs.makeWay(baza, market);
                        target = market;
                        startNewWay();
                        nextWP = way[0];
                        way.RemoveAt(0);
                        MoveToWP(nextWP);
                    }
                    else if (target == haveNeedWP && persStatus == PersStatus.DostavkaOnce)
                    {
                        waitingMaxTime = manager.timeInHouse;
                        cargo = PossibleCargo.none;
                        GoBack();
                        DeliveriesManager houseDM = haveNeedWP.GetComponent<DeliveriesManager>();
                        if (houseDM == null)
                        {
                            Debug.LogError("Have Need waypoint haven't \"DeliveriesManager\" component");
                        }
                        else
                        {
                            OnCourierEarned(houseDM.deliveryOnceRate);
                            houseDM.prevStatus = houseDM.status;
                            houseDM.status = DeliveriesManager.DeliveriesManagerStatuses.defaultStatus;
                            houseDM.foodDeliveryAmount++;
                        }
						
                            
                        if (!isCatamaran)
                        {
                            ChangeCourierType(isBicycle, false);

                            WaitInvisible();
                        }
                        
                        else
                           shoulderedBag = false;
                        
                    }
                    else if (persStatus == PersStatus.Pickup)
                    {
                        cargo = PossibleCargo.oreChunk;
                        Mine mine = target.GetComponent<Mine>();
                        ZavalOreChunkIcon oreChunk = target.oreChunkBag;
                        if (mine)
                        {
                            if (mine.oreChunksStoring <= 0)
                            {
                                cargo = PossibleCargo.none;
                                GoBack();
                                return;
                            }
                            cargoAmount = mine.oreAmount;
                        }
                        else if (oreChunk)
                        {
                            cargoAmount = oreChunk.OreAmount;
                        }
                        else
                        {
                            Debug.LogError("Courier picking up unknow amount of unknown cargo!!!");
                        }
                        target.SendMessage("PickedUp");

                        // A catamaran replays "take" for the ore. On foot, the ore branch above
                        // plays "shouldering" once shoulderedBag is false.
                        if (isCatamaran)
                        {
                            shoulderedBag = false;
                        }
                        GoBack();
                    }
                    else if (target.status == Waypoint2.WPStatuses.isHouse && persStatus == PersStatus.UtilityCharge)
                    {
                        cargo = PossibleCargo.none;
                        House thisHouse = target.GetComponent<House>();
                        if (thisHouse)
                        {
                            thisHouse.OnCourierGotCharge();
                            int amount = thisHouse.utilityChargeSize;
                            OnCourierEarned(amount);
                        }
                        else
                        {
                            Debug.LogError("cannot send a message to house");
                        }
                        GoBack();
                        if (isBicycle && !isCatamaran)
                        {
                            waitingMaxTime = 1;
                            WaitInvisible();
                        }
                    }
                    else if (persStatus == PersStatus.goingToPayInWorkroom)
                    {
                        cargo = PossibleCargo.none;
                        cargoAmount = 0;
                        ChangeCourierType(isBicycle, false);
                        target.SendMessage("OnCourierArrived");
                        GoBack();
                        waitingMaxTime = manager.timeInHouse;
                        WaitInvisible();
                    }
                }
                else
                {
                    MoveToWP(nextWP);
                }

            }
            else if (persStatus == PersStatus.Waiting)
            {
                waitingTimer += Time.deltaTime;
                if (waitingTimer >= waitingMaxTime)
                {
                    animationObj.SetActiveRecursively(true);
                    persStatus = prevStatus;
                    if (!isCatamaran)
                        speed = defaultSpeed;
                    else
                    {
                        ParticleEmitter emitter = catamaranEmitter.GetComponent<ParticleEmitter>();
                        emitter.maxEmission = 80;
                        emitter.minEmission = 50;
                    }
                }
                else
                {
                    rigidbody.velocity = Vector3.zero;
                }
            }
            else if (persStatus == PersStatus.paying)
            {
                waitingTimer += Time.deltaTime;
                if (waitingTimer >= givAfter)
                {
                    animationObj_cargos.medium_bag.renderer.enabled = false;
                    animationObj_cargos.small_bag.renderer.enabled = false;
                }
                if (waitingTimer >= waitingMaxTime)
                {
                    OnPayEnd();
                }
                else
                {
                    rigidbody.velocity = Vector3.zero;
                }
            }
            else if (persStatus == PersStatus.PenaltyRelease && !animationObj.animation.IsPlaying("release"))
            {
                persStatus = prevStatus;
                nextWP = way[0];
                way.RemoveAt(0);
            }
            else if (persStatus == PersStatus.Penalty)
            {

            }
        }
        else if (manager.curMode == LevelManager.GameMode.levelCompleted)
        {
            if (!animationObj.animation.isPlaying)
            {
                animationObj.animation.Play(movement_animation);
            }
            if (!sentBackOnLevelCompleted)
            {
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
        else
        {
            if(!isPaused){
                OnPauseStart();
                isPaused = true;
            }
        }
    }

    /// <summary>
    /// With at least two waypoints, the courier snaps onto way[0] and faces way[1]. Callers then
    /// move way[0] into nextWP, so the next frame is already within touch and advances.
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

    /// <summary>
    /// GoBack routes home from the waypoint under target's parent that lies nearest the courier.
    /// target must have a parent transform.
    /// </summary>
    private void GoBack()
    {

        GameObject targetParent = target.transform.parent.gameObject;
        // GetComponentInChildren also returns the parent's own Transform. The starting distance is
        // from that parent to baza, so a child wins only if it is closer to the courier than the
        // parent is to baza.
        Transform nearestWP = targetParent.GetComponentInChildren<Transform>();
        float dist = Vector3.Distance(nearestWP.transform.position, baza.transform.position);

        foreach (Transform wp in targetParent.transform)
        {
            float newDist = Vector3.Distance(wp.transform.position, transform.position);
            if (newDist < dist)
            {
                dist = newDist;
                nearestWP = wp;
            }
        }
        way = CommonActs.makeWay(nearestWP.GetComponent<Waypoint2>(), baza);
        target = baza;
        startNewWay();
        // The first waypoint is dropped when the headings to way[0] and way[1] differ by more than
        // 50 degrees.
        if (way.Count > 1)
        {
            Vector3 direction = way[0].transform.position - gameObject.transform.position;
            Vector3 forward = way[1].transform.position - gameObject.transform.position;
            float angle = Vector3.Angle(direction, forward);
            if (angle > 50)
            {
                way.RemoveAt(0);
            }
        }
        // The return status depends on cargo: GoBackWithCargo with any cargo, GoBack with none.
        bool gotCargo = false;
        if (cargo != PossibleCargo.none) { gotCargo = true; }
        if (gotCargo) { persStatus = PersStatus.GoBackWithCargo; }
        else { persStatus = PersStatus.GoBack; }
        nextWP = way[0];


    }

    /// <summary>
    /// WasFired ends the current job. During a wait it only rewrites prevStatus, so the courier
    /// becomes Forward when the wait ends. A courier still heading to the market is sent home.
    /// </summary>
    public void WasFired()
    {

        if (persStatus == PersStatus.Waiting)
        {
            prevStatus = PersStatus.Forward;
        }
        else
        {
            Forward();
        }
        if (target == market)
        {
            GoBack();
        }
    }

    public void Forward()
    {
        persStatus = PersStatus.Forward;
    }

    private float waitingTimer = 0;
    private float waitingMaxTime = 0;
    private float givAfter = 0;

    /// <summary>
    /// Pay keeps an inactive clone of the whole courier in prevAnim, so OnPayEnd can restore its
    /// model; being inactive, the clone's own Update does not run. The courier then switches to the
    /// plain model and plays "pay" with a medium bag for the big penalty or a small one otherwise.
    /// It stays frozen for the clip's length, and givedAfter is when the bags vanish.
    /// </summary>
    public void Pay(bool isTakingBigPenalty, float givedAfter)
    {

        prevAnim = Instantiate(gameObject) as GameObject;
        prevAnim.SetActiveRecursively(false);
        givAfter = givedAfter;
        changeAnim(manager.courier);
        animationObj.animation.CrossFade("pay", 0.2f);
        animationObj_cargos.bag.renderer.enabled = false;
        if(isTakingBigPenalty){
            animationObj_cargos.medium_bag.renderer.enabled = true;
            animationObj_cargos.small_bag.renderer.enabled = false;
        }else{
            animationObj_cargos.small_bag.renderer.enabled = true;
            animationObj_cargos.medium_bag.renderer.enabled = false;
        }
        waitingTimer = 0;
        waitingMaxTime = animationObj.animation["pay"].length;
        rigidbody.velocity = Vector3.zero;
        prevStatus = persStatus;
        persStatus = PersStatus.paying;
    }

    /// <summary>
    /// OnPayEnd restores the model from the clone's first child and discards the clone. goingToPay
    /// and Shopping head home, and Dostavka is rerouted from nextWP to the market.
    /// </summary>
    private void OnPayEnd()
    {
        changeAnim(prevAnim);
        Destroy(prevAnim);
        persStatus = prevStatus;
        speed = defaultSpeed;
        animationObj_cargos.small_bag.renderer.enabled = false;
        animationObj_cargos.medium_bag.renderer.enabled = false;
        if (persStatus == PersStatus.goingToPay)
        {
            GoBack();
        }
        if (persStatus == PersStatus.Dostavka)
        {
            target = market;
            way = CommonActs.makeWay(nextWP, market);
            startNewWay();
        }
        if (persStatus == PersStatus.Shopping)
        {
            GoBack();
        }
    }
    
    /// <summary>
    /// Wait is a coroutine that waits afterSeconds and then freezes the courier visibly for
    /// forSeconds. prevStatus is taken when the delay ends, so status changes made during the delay
    /// are what resumes.
    /// </summary>
    IEnumerator Wait(float afterSeconds,float forSeconds)
    {
        yield return new WaitForSeconds(afterSeconds);
        rigidbody.velocity = Vector3.zero;
        if (isCatamaran)
        {
            catamaranEmitter.active = true;
            ParticleEmitter pe = catamaranEmitter.GetComponent<ParticleEmitter>();
            pe.maxEmission = 0;
            pe.minEmission = 0;
        }
        waitingTimer = 0;
        animationObj.animation.Stop();
        waitingMaxTime = forSeconds;
        prevStatus = persStatus;
        persStatus = PersStatus.Waiting;
    }

    /// <summary>
    /// WaitInvisible freezes the courier at once and hides its model. The Waiting branch of Update
    /// shows the model again and restores the saved status after waitingMaxTime, which the caller
    /// sets.
    /// </summary>
    public void WaitInvisible()
    {
        rigidbody.velocity = Vector3.zero;
        animationObj.SetActiveRecursively(false);
        if (isCatamaran)
        {
            catamaranEmitter.active = true;
            ParticleEmitter pe = catamaranEmitter.GetComponent<ParticleEmitter>();
            pe.maxEmission = 0;
            pe.minEmission = 0;
        }
        prevStatus = persStatus;
        persStatus = PersStatus.Waiting;
        waitingTimer = 0;
        animationObj.animation.Stop();
    }

    /// <summary>
    /// Dostavka starts the repeating loop: first to birjaWP as the market, then to targetWP as the
    /// house.
    /// </summary>
    public void Dostavka(Waypoint2 targetWP, Waypoint2 birjaWP)
    {
        persStatus = PersStatus.Dostavka;
        haveNeedWP = targetWP;
        market = birjaWP;
        target = market;
    }

    /// <summary>
    /// DostavkaOnce is a single run through the market. wayToDomik is kept by reference and
    /// consumed after the goods are loaded.
    /// </summary>
    public void DostavkaOnce(Waypoint2 targetWP, Waypoint2 birjaWP, List<Waypoint2> wayToDomik)
    {
        persStatus = PersStatus.DostavkaOnce;
        haveNeedWP = targetWP;
        market = birjaWP;
        target = market;
        wayToSpecWP = wayToDomik;
    }

    /// <summary>
    /// GoToPay picks the workroom status if thug has a Workshop component. The courier is snapped
    /// onto a route from baza with manager.banditPenaltySize carried as money.
    /// </summary>
    public void GoToPay(Waypoint2 thug)
    {

        if (thug.GetComponent<Workshop>() != null)
        {
            persStatus = PersStatus.goingToPayInWorkroom;
        }
        else
        {
            persStatus = PersStatus.goingToPay;
        }
        target = thug;
        way = CommonActs.makeWay(baza, thug);
        startNewWay();
        animationObj_cargos.medium_bag.renderer.enabled = true;
        cargo = PossibleCargo.money;
        cargoAmount = manager.banditPenaltySize;

    }

    /// <summary>
    /// DeliveryMail sets the status and target only, leaving way and nextWP as they are. The same
    /// goes for PickUp, TakeGift and UtilityCharge below.
    /// </summary>
    public void DeliveryMail(Waypoint2 houseFromWP, List<Waypoint2> wayHouseToWp)
    {
        persStatus = PersStatus.DeliveryMail;
        haveNeedWP = houseFromWP;
        target = houseFromWP;
        wayToSpecWP = wayHouseToWp;
    }

    public void PickUp(Waypoint2 targetWP)
    {
        persStatus = PersStatus.Pickup;
        target = targetWP;
    }

    public void TakeGift(Waypoint2 targetWP)
    {
        persStatus = PersStatus.goingForGift;
        target = targetWP;
    }

    public void UtilityCharge(Waypoint2 targetWP)
    {
        persStatus = PersStatus.UtilityCharge;
        target = targetWP;
    }

    private Market.Proposal proposal;
    /// <summary>
    /// Shopping leaves target as it is. Its settlement in Update runs only when target is the
    /// market.
    /// </summary>
    public void Shopping(Market.Proposal chosenProposal)
    {
        persStatus = PersStatus.Shopping;
        proposal = chosenProposal;
    }

    /// <summary>
    /// These clips play on the courier's root Animation, not on animationObj.
    /// </summary>
    public void Shaking()
    {
        persStatus = PersStatus.PenaltyShaking;
        animation.CrossFade("oneShake");
    }

    public void Release()
    {
        persStatus = PersStatus.PenaltyRelease;
        animation.CrossFade("release");
    }

    /// <summary>
    /// PenaltyLift saves the status, freezes the courier and turns it and nextWP's monsterGO to
    /// face each other. It then places the courier at the monster and plays "lift". nextWP must
    /// have a monsterGO.
    /// </summary>
    public void PenaltyLift()
    {
        Debug.Log("nextWP is: "+nextWP.gameObject.name);
        rigidbody.velocity = Vector3.zero;
        prevStatus = persStatus;
        persStatus = PersStatus.Penalty;
        nextWP.monsterGO.transform.LookAt(transform.position);
        transform.LookAt(nextWP.monsterGO.transform.position);
        transform.position = nextWP.monsterGO.transform.position;
        animation.Play("lift");
    }

    private void Stay4Penalty()
    {

    }

    /// <summary>
    /// Stay4PenaltyEnd puts the courier back on nextWP and charges banditPenaltySize through the
    /// Baza. It then advances to the next waypoint, fading into the movement clip over one second.
    /// </summary>
    private void Stay4PenaltyEnd()
    {
        persStatus = prevStatus;
        transform.position = nextWP.transform.position;
        Baza thisBaza = baza.GetComponent<Baza>();
        thisBaza.CourierPaidPenalty(manager.banditPenaltySize);
        nextWP = way[0];
        way.RemoveAt(0);

        animation.CrossFade(movement_animation, 1f);
        MoveToWP(nextWP);
    }
    
    void OnPauseStart(){
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }
    
    void OnPauseEnd(){
    
    }
    
    /// <summary>
    /// CameBack settles the load at the base: a gift is reported, and money is paid with an effect.
    /// The Baza gets CourierIsBack, and the catamaran emitter is reparented so it survives the
    /// Destroy.
    /// </summary>
    private void CameBack()
    {
        if (cargo == PossibleCargo.gift)
        {
            baza.GetComponent<Baza>().CourierBringsGift();
        }
        if (cargo == PossibleCargo.money)
        {
            baza.GetComponent<Baza>().CourierEarned(cargoAmount);
            Instantiate(moneyWaver, transform.position, transform.rotation);
        }
        Baza thisBaza = baza.GetComponent<Baza>();
        thisBaza.SendMessage("CourierIsBack", this);
        if (isCatamaran)
        {
            catamaranEmitter.GetComponent<Waves>().Destroy();
            catamaranEmitter.transform.parent = transform.parent;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// CheckWay filters destroyed waypoints, which compare equal to null in Unity, out of a copy of
    /// way. It goes backward so earlier indices in the copy still line up. If nothing is left, the
    /// courier goes home.
    /// </summary>
    private void CheckWay()
    {
        List<Waypoint2> tempWay = new List<Waypoint2>(way);
        for (int i = way.Count - 1; i >= 0; i--)
        {
            if (way[i] == null)
            {
                tempWay.RemoveAt(i);
            }
        }
        way = tempWay;
        if (way.Count > 0)
        {
            nextWP = way[0];
        }
        else
        {
            GoBack();
        }
    }

    /// <summary>
    /// CheckDist returns the distance to nextWP, rebuilding the route first when nextWP has been
    /// destroyed.
    /// </summary>
    private float CheckDist()
    {
        if (nextWP == null)
        {
            CheckWay();
        }
        return Vector3.Distance(transform.position, nextWP.transform.position);
    }

    /// <summary>
    /// If nextWP is over 160 degrees behind the facing, or the courier is already nearer way[0]
    /// than nextWP is, the courier jumps onto nextWP and faces way[0]. With way[0] 1 unit away
    /// while nextWP is 3 units from it, the jump happens. way is not changed here.
    /// </summary>
    private void MoveToWP(Waypoint2 nextWP)
    {
        bool placedOnNextWP = false;
        if (way.Count > 0)
        {
            Vector3 direction = nextWP.transform.position - transform.position;
            float turnAngle = Vector3.Angle(direction, transform.forward);
            float dist0 = Vector3.Distance(transform.position, way[0].transform.position);
            float dist1 = Vector3.Distance(nextWP.transform.position, way[0].transform.position);
            if (turnAngle > 160 || dist0 < dist1)
            {
                transform.position = nextWP.transform.position;
                transform.LookAt(way[0].transform.position);
                placedOnNextWP = true;
            }
        }
        if (!placedOnNextWP)
        {
            transform.LookAt(nextWP.transform.position);
        }
        // Physics does the moving: the rigidbody gets the facing times speed each frame.
        rigidbody.velocity = transform.forward * speed;

    }
    
    public int smoothTurnsErrorsMaxCount = 3;
    SmoothTurnsSwitcher smoothTurnsSwitcher = null;

    /// <summary>
    /// init takes the first waypoint as nextWP if none is set and makes the last one the target if
    /// none is set. It sets up a gravity-free rigidbody of mass 70 and faces nextWP, which must
    /// exist by then.
    /// </summary>
    public void init()
    {
        distOfTouch = manager.distOfTouch; 
        if(way.Count > 0 && nextWP == null)
        {
            nextWP =  way[0];
            way.RemoveAt(0);
        }
        
        if(way.Count > 0 && target == null)
        {
            target = way[way.Count - 1];
        }

        Rigidbody temp_rigidbody = GetComponent<Rigidbody>();
        if(!temp_rigidbody)
        {
            temp_rigidbody = gameObject.AddComponent("Rigidbody") as Rigidbody;
        }
        
        temp_rigidbody.useGravity = false;
        temp_rigidbody.mass = 70;
        transform.LookAt(nextWP.transform);
        smoothTurnsSwitcher = new SmoothTurnsSwitcher();
        smoothTurnsSwitcher.currentWP = nextWP;
        smoothTurnsSwitcher.charTransform = transform;
        smoothTurnsSwitcher.smoothTurnsErrorsMaxCount = smoothTurnsErrorsMaxCount;
    }

    /// <summary>
    /// prevAnim holds the inactive clone only between Pay and OnPayEnd. baza is home, haveNeedWP
    /// the house of the current delivery, and market the trading point.
    /// </summary>
    private GameObject prevAnim;
    public Waypoint2 baza;
    public Waypoint2 haveNeedWP;
    public Waypoint2 market;

    /// <summary>
    /// changeAnim replaces the first child with a copy of ObjectWithAnim's first child at the
    /// courier's pose and rebinds the cargo component. Unity defers Destroy to the end of the
    /// frame.
    /// </summary>
    private void changeAnim(GameObject ObjectWithAnim)
    {
        Destroy(transform.GetChild(0).gameObject);
        GameObject anim = Instantiate(ObjectWithAnim.transform.GetChild(0).gameObject, transform.position, transform.rotation) as GameObject;
        anim.transform.parent = gameObject.transform;
        animationObj = anim;
        animationObj_cargos = animationObj.GetComponent<CourierAnimCargo>();
    }

    /// <summary>
    /// wayToSpecWP is the route from DostavkaOnce or DeliveryMail, held by reference.
    /// </summary>
    private List<Waypoint2> wayToSpecWP;


    /// <summary>
    /// Earnings are not paid here. They become money cargo that CameBack or the Dostavka base
    /// branch pays out, and any earlier cargo and amount are overwritten.
    /// </summary>
    private void OnCourierEarned(int amount)
    {
        cargo = PossibleCargo.money;
        cargoAmount = amount;
    }
    
    public List<Waypoint2> selectedWay = new List<Waypoint2>();
}
