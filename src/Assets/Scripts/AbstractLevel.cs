/*
 * Base behaviour for a level. In Start it caches the level manager, the base, its houses and the
 * worker-assignable buildings, then offers mission checks that subclasses call to mark each dialog
 * mission done or undone and to return whether it is met. Many checks recount house states or
 * resource values on every call and write progress counts into the dialog's placeholder
 * dictionary, clamped to the target. Update drives the end of the level: the first EndLevel call
 * switches to levelCompleted and starts a countdown, and fireworks fire while the level is
 * completed. When the countdown runs out, EndLevel runs again to grant achievements and compute
 * statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class AbstractLevel : MonoBehaviour
{
    /// <summary>
    /// Placeholder keys under which the mission checks store progress numbers in the dialog's
    /// CustomReplaceMissionTextDictionary; each key is added on first use and overwritten
    /// afterwards.
    /// </summary>
    private const string FoodDeliveryPlaceholder = "%foodCount%";
    private const string AllFoodDeliveryPlaceholder = "%foodCountAll%";

    private const string ElUpgradeNeededPlaserholder = "%ElUpgradeNeeded%";
    private const string ElUpgradeDonePlaserholder = "%ElUpgradeDone%";
    private const string FullUpgradeNeededPlaserholder = "%FullUpgradeNeeded%";
    private const string FullUpgradeDonePlaserholder = "%FullUpgradeDone%";

    private const string dealsPlaceholder = "%deals%";


    private const string WaterUpgradeNeededPlaserholder = "%WaterUpgradeNeeded%";
    private const string WaterUpgradeDonePlaserholder = "%WaterUpgradeDone%";

    private const string HouseRepairedPlaseholder = "%HouseRepaired%";

    /// <summary>
    /// Set in Start from the LevelManager on this same GameObject; every mission check reaches the
    /// dialog and its missions through it, so none of them may run before Start.
    /// </summary>
    protected LevelManager manager;
    protected Decorations decorations;
    protected Baza baza;
    /// <summary>
    /// A copy of baza.Houses taken once in Start; houses added to the base later are not seen by
    /// the checks.
    /// </summary>
    protected List<House> houses = new List<House>();

    /// <summary>
    /// Seconds between the first EndLevel call and the second one, which grants achievements and
    /// computes statistics; Update counts it down with Time.deltaTime.
    /// </summary>
    public float levelEndDelayTime = 5f;


    public GameObject levelCompletedObj;
    public Color levelCompletedMesColor;
    public Texture darkMenuButtonTexture;

    /// <summary>
    /// Remaining countdown, reloaded from levelEndDelayTime whenever levelEndDelay is set.
    /// </summary>
    private float levelEndDelayTime_elapsed;
    private bool levelEndDelay;

    /// <summary>
    /// Time left before the next firework; it is reset to a random 0.5 to 1 second after each one.
    /// </summary>
    private float _fireworksRndTime;

    /// <summary>
    /// Filled once in Start from every active AbstractWorkerAssignableBuilding; HireWorkers sums
    /// workers from it.
    /// </summary>
    private List<AbstractWorkerAssignableBuilding> workerAssignableBuildings = new List<AbstractWorkerAssignableBuilding>();

    /// <summary>
    /// Built lazily by the onlyBuild MissionRepair overload on its first call, holding the houses
    /// that were unbuilt at that moment.
    /// </summary>
    private List<House> housesLocal;

    /// <summary>
    /// Couriers already counted as a deal by MissionShopping, so each courier is counted once;
    /// destroyed couriers are pruned on each call.
    /// </summary>
    private List<GameObject> chekedCouriers = new List<GameObject>();
    /// <summary>
    /// Latches for EarnOre and EarnGold: once a target is reached, the mission stays met even if
    /// the resource drops later.
    /// </summary>
    private bool _earnedOre;
    private bool _earnedGold;

    /// <summary>
    /// Running total of shopping deals; it only grows.
    /// </summary>
    private int currentDeals = 0;

    // Use this for initialization
    protected virtual void Start()
    {
        _earnedOre = false;
        _earnedGold = false;
        // The LevelManager must sit on this same GameObject and its BazaGO must carry a Baza; a
        // scene object named Decorations is also required.
        manager = gameObject.GetComponent<LevelManager>();


        baza = manager.BazaGO.GetComponent<Baza>();
        decorations = GameObject.Find("Decorations").GetComponent<Decorations>();

        houses.AddRange(baza.Houses);


        // FindObjectsOfType returns the active instances at this moment, so buildings spawned
        // later are not included.
        workerAssignableBuildings.AddRange(FindObjectsOfType(typeof(AbstractWorkerAssignableBuilding)) as AbstractWorkerAssignableBuilding[]);

        manager.dialog.ShowDialog(0);
    }

    protected virtual void Update()
    {
        ShouldLoadNext();
        // EndLevel's first call sets levelEndDelay; once the countdown reaches zero or below,
        // EndLevel is called again and clears the flag, so it runs once per delay. With
        // levelEndDelayTime 5, the second call comes on the first frame after about 5 seconds.
        if (levelEndDelay)
        {
            if (levelEndDelayTime_elapsed > 0)
            { levelEndDelayTime_elapsed -= Time.deltaTime; }
            else
            { EndLevel(); }
        }
        // EndLevel sets levelCompleted on its first call, so fireworks already run during the
        // countdown and keep running afterwards.
        if (manager.curMode == LevelManager.GameMode.levelCompleted)
            EmmiterFireworks();
    }

    void ShouldLoadNext()
    {
        if (manager.curMode == LevelManager.GameMode.levelCompleted)
        {
            Statistics stats = gameObject.GetComponent<Statistics>();
        }
    }

    /// <summary>
    /// Called each frame while the level is completed. It counts down a random interval and, when
    /// that expires, sets emit on one randomly chosen FireworkEmmiter.
    /// </summary>
    public void EmmiterFireworks()
    {
        if (_fireworksRndTime > 0)
        {
            _fireworksRndTime -= Time.deltaTime;
        }
        else
        {

            // Looks Decorations up again if the cached reference is null; if it is still absent,
            // only the timer is reset.
            if (decorations == null)
            {
                decorations = GameObject.Find("Decorations").GetComponent<Decorations>();
            }
            if (decorations != null)
                decorations.FireworkEmmiter[UnityEngine.Random.Range(0, decorations.FireworkEmmiter.Length)].emit = true;

            _fireworksRndTime = UnityEngine.Random.Range(.5f, 1f);
        }
    }

    public void ForceEndLevel()
    {
        EndLevel();
    }

    /// <summary>
    /// Runs in two phases. The first call, with levelEndDelay false, disables the bottom menu,
    /// darkens its parent button texture, hides the cursor, switches to levelCompleted, starts the
    /// countdown and returns. The second call, made by Update after the countdown, repeats those UI
    /// steps, clears the flag, then grants achievements and computes statistics; a further call
    /// would start a new countdown.
    /// </summary>
    protected void EndLevel()
    {
        GameObject g = GameObject.Find("inGameMenuCollider");
        if (g)
        {
            g.layer = 0;
            g.collider.enabled = true;
        }
        GameObject menuBottom = GameObject.Find("Menu");
        menuBottom.collider.enabled = false;
        menuBottom.transform.parent.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", darkMenuButtonTexture);

        manager.cursor.cursorType = Cursor.CursorTypes.none;
        manager.curMode = LevelManager.GameMode.levelCompleted;

        if (!levelEndDelay)
        {
            levelEndDelay = true;
            levelEndDelayTime_elapsed = levelEndDelayTime;
            return;
        }
       
        
        levelEndDelay = false;

        Vector3 pos = new Vector3(0f, 620f, -620f);
        Vector3 rot = new Vector3(45f, 0f, 0f);
        BasePlayer.Player player = BasePlayer.Instance.ActivePlayer;

        if (player != null)
        {
            // Achievement 15 needs strictly more water upgrades than the level's maximum; an equal
            // count does not qualify.
            if (player.houseWaterUpgradeCount > manager.houseWaterUpgradeCountMax)
            {
                player.GetAchivment(15);
            }
        }
        else Debug.LogError("can't find <<ActivePlater>> at " + gameObject.name.ToString());
        // The cross-level achievements are checked only once the player has at least 59 saved
        // level records.
        if (player != null && player.Levels.Count >= 59)
        {
            float sum_time = 0f;
            bool all_goldes = true;
            for (int i = 0; i < player.Levels.Count; i++)
            {
                sum_time += player.Levels[i].LevelPlayTime;
                if (player.Levels[i].levelAward != BaseLevel.LevelAward.gold)
                    all_goldes = false;
            }
            // Adds this level's finish time to the sum of saved play times; e.g. 59 records of 600
            // each plus 300 gives 35700, not above 36000 (10*60*60), so achievement 17 is not
            // granted.
            sum_time += manager.levelFinishTime;
            if (sum_time > 10f * 60f * 60f)
                player.GetAchivment(17);
            // Achievement 18 depends only on every saved record being gold; the current level's
            // award is not checked here.
            if (all_goldes)
                player.GetAchivment(18);
        }
        // Statistics must be on this GameObject; it is computed only in the second phase.
        gameObject.GetComponent<Statistics>().CalcStats();
    }

    /// <summary>
    /// Done only when no house is unbuilt or broken; it marks the mission undone and returns at the
    /// first such house. An empty house list counts as done.
    /// </summary>
    protected bool MissionRepair(int mission_number)
    {
        foreach (House house in houses)
        {
            if (house.status == House.HouseStates.unbuilt || house.status == House.HouseStates.broken)
            { manager.dialog.missions[mission_number].MarkAsUndone(); return false; }
        }
        manager.dialog.missions[mission_number].MarkAsDone(); return true;
    }

    /// <summary>
    /// Counts houses in any state other than unbuilt or broken, publishes that count clamped to the
    /// target under the HouseRepaired key, and is done at count &gt;= target; e.g. 7 repaired with
    /// a target of 5 shows 5 and returns true.
    /// </summary>
    protected bool MissionRepair(int mission_number, int number_of_repaired_buildings)
    {
        int repairedCount = 0;
        foreach (House house in houses)
        {
            if (house.status != House.HouseStates.unbuilt && house.status != House.HouseStates.broken)
            {
                repairedCount++;
            }
        }

        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(HouseRepairedPlaseholder))
        {
            manager.dialog.CustomReplaceMissionTextDictionary[HouseRepairedPlaseholder] = string.Empty + (repairedCount > number_of_repaired_buildings ? number_of_repaired_buildings : repairedCount);
        }
        else
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(HouseRepairedPlaseholder, string.Empty + (repairedCount > number_of_repaired_buildings ? number_of_repaired_buildings : repairedCount));
        }

        if (repairedCount >= number_of_repaired_buildings)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// With onlyBuild false this defers to the two-argument overload. Otherwise only houses that
    /// were unbuilt on the first call are counted, so houses that were merely broken at that time
    /// never add progress.
    /// </summary>
    protected bool MissionRepair(int mission_number, int number_of_repaired_buildings, bool onlyBuild)
    {
        if (onlyBuild == false) { return MissionRepair(mission_number,number_of_repaired_buildings); }

        // The snapshot is taken once and kept for the object's lifetime; e.g. 10 houses with 3
        // unbuilt at the first call leaves a pool of just those 3 houses.
        if (housesLocal == null)
        {
            housesLocal = new List<House>();
            foreach (House house in houses)
            {
                if (house.status == House.HouseStates.unbuilt)
                {
                    housesLocal.Add(house);
                }
            }
        }
        int repairedCount = 0; ;
        foreach (House house in housesLocal)
        {
            // A snapshot house that is built and later broken stops counting until it is repaired.
            if (house.status != House.HouseStates.unbuilt && house.status != House.HouseStates.broken)
            {
                repairedCount++;
            }
        }

        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(HouseRepairedPlaseholder))
        {
            manager.dialog.CustomReplaceMissionTextDictionary[HouseRepairedPlaseholder] = string.Empty + (repairedCount > number_of_repaired_buildings ? number_of_repaired_buildings : repairedCount);
        }
        else
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(HouseRepairedPlaseholder, string.Empty + (repairedCount > number_of_repaired_buildings ? number_of_repaired_buildings : repairedCount));
        }

        if (repairedCount >= number_of_repaired_buildings)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// Requires every house to be waterUpgraded or fullyUpgraded; either state satisfies it. It
    /// marks the mission undone at the first house that fails.
    /// </summary>
    protected bool MissionWaterUpgrade(int mission_number)
    {
        foreach (House house in houses)
        {
            if (house.status != House.HouseStates.waterUpgraded && house.status != House.HouseStates.fullyUpgraded)
            { manager.dialog.missions[mission_number].MarkAsUndone(); return false; }
        }
        manager.dialog.missions[mission_number].MarkAsDone(); return true;
    }

    /// <summary>
    /// Publishes the target once under the WaterUpgradeNeeded key and the clamped done count on
    /// each call; fullyUpgraded houses count too.
    /// </summary>
    protected bool MissionWaterUpgrade(int mission_number, int number_of_upgraded_houses)
    {
        // Added only if absent, so a later call with a different target leaves the first value
        // shown.
        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(WaterUpgradeNeededPlaserholder) == false)
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(WaterUpgradeNeededPlaserholder, string.Empty + number_of_upgraded_houses); //it's constant
        }

        int doneCount = 0;
        foreach (House house in houses)
        {
            if (house.status == House.HouseStates.waterUpgraded || house.status == House.HouseStates.fullyUpgraded)
            {
                doneCount++;
            }
        }

        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(WaterUpgradeDonePlaserholder))
        {
            manager.dialog.CustomReplaceMissionTextDictionary[WaterUpgradeDonePlaserholder] = string.Empty + (doneCount > number_of_upgraded_houses ? number_of_upgraded_houses : doneCount);
        }
        else
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(WaterUpgradeDonePlaserholder, string.Empty + (doneCount > number_of_upgraded_houses ? number_of_upgraded_houses : doneCount));
        }

        if (doneCount >= number_of_upgraded_houses)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// Sums foodDeliveryAmount over every house's DeliveriesManager, so each house needs that
    /// component. The target and the clamped progress go to the placeholder keys; e.g. 12
    /// deliveries against a target of 10 shows 10.
    /// </summary>
    protected bool MissionFoodDelivery(int mission_number, int number_of_deliveries)
    {
        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(AllFoodDeliveryPlaceholder) == false)
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(AllFoodDeliveryPlaceholder,string.Empty+number_of_deliveries);
        }

        int summ = 0;
        foreach (House house in houses)
        {
            summ += house.GetComponent<DeliveriesManager>().foodDeliveryAmount;
        }

        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(FoodDeliveryPlaceholder))
        {
            manager.dialog.CustomReplaceMissionTextDictionary[FoodDeliveryPlaceholder] = string.Empty + (summ > number_of_deliveries ? number_of_deliveries : summ);
        }
        else
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(FoodDeliveryPlaceholder, string.Empty + (summ > number_of_deliveries ? number_of_deliveries : summ));
        }

        if (summ >= number_of_deliveries)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// The same kind of sum over letterDeliveryAmount, but without publishing any progress
    /// placeholder.
    /// </summary>
    protected bool MissionMailDelivery(int mission_number, int number_of_deliveries)
    {
        int result = houses.Sum(h => h.GetComponent<DeliveriesManager>().letterDeliveryAmount);
        if (result >= number_of_deliveries)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// Same rule as the water check with elUpgraded in place of waterUpgraded; fullyUpgraded also
    /// satisfies it.
    /// </summary>
    protected bool MissionElUpgrade(int mission_number)
    {
        
        foreach (House house in houses)
        {
            if (house.status != House.HouseStates.elUpgraded && house.status != House.HouseStates.fullyUpgraded)
            { manager.dialog.missions[mission_number].MarkAsUndone(); return false; }
        }
        manager.dialog.missions[mission_number].MarkAsDone(); return true;
    }

    /// <summary>
    /// Same as the counted water check, using the ElUpgrade placeholders and counting houses that
    /// are elUpgraded or fullyUpgraded.
    /// </summary>
    protected bool MissionElUpgrade(int mission_number, int number_of_upgraded_houses)
    {
        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(ElUpgradeNeededPlaserholder) == false)
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(ElUpgradeNeededPlaserholder, string.Empty + number_of_upgraded_houses); //it's constant
        }

        int doneCount = 0;
        foreach (House house in houses)
        {
            if (house.status == House.HouseStates.elUpgraded || house.status == House.HouseStates.fullyUpgraded)
            {
                doneCount++;
            }
        }

        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(ElUpgradeDonePlaserholder))
        {
            manager.dialog.CustomReplaceMissionTextDictionary[ElUpgradeDonePlaserholder] = string.Empty + (doneCount > number_of_upgraded_houses ? number_of_upgraded_houses : doneCount);
        }
        else
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(ElUpgradeDonePlaserholder, string.Empty + (doneCount > number_of_upgraded_houses ? number_of_upgraded_houses : doneCount));
        }

        if (doneCount >= number_of_upgraded_houses)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// Only fullyUpgraded satisfies it; a house with a single upgrade blocks the mission.
    /// </summary>
    protected bool MissionFullUpgrade(int mission_number)
    {
        
        foreach (House house in houses)
        {
            if (house.status != House.HouseStates.fullyUpgraded)
            { manager.dialog.missions[mission_number].MarkAsUndone(); return false; }
        }
        manager.dialog.missions[mission_number].MarkAsDone(); return true;
    }

    /// <summary>
    /// Counts fullyUpgraded houses only, publishing the target once and the clamped count on each
    /// call.
    /// </summary>
    protected bool MissionFullUpgrade(int mission_number, int number_of_upgraded_houses)
    {
        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(FullUpgradeNeededPlaserholder) == false)
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(FullUpgradeNeededPlaserholder, string.Empty + number_of_upgraded_houses); //it's constant
        }

        int doneCount = 0;
        foreach (House house in houses)
        {
            if (house.status == House.HouseStates.fullyUpgraded)
            {
                doneCount++;
            }
        }

        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(FullUpgradeDonePlaserholder))
        {
            manager.dialog.CustomReplaceMissionTextDictionary[FullUpgradeDonePlaserholder] = string.Empty + (doneCount > number_of_upgraded_houses ? number_of_upgraded_houses : doneCount);
        }
        else
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(FullUpgradeDonePlaserholder, string.Empty + (doneCount > number_of_upgraded_houses ? number_of_upgraded_houses : doneCount));
        }

        if (doneCount >= number_of_upgraded_houses)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// Marks the mission done once the given building reports isBuild; it never marks it undone, so
    /// the previous state stays while the building is unbuilt.
    /// </summary>
    protected bool MissionBuild(int mission_number, University building)
    {
        if (building.isBuild == true)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        return false;
    }

    /// <summary>
    /// After the first success it returns true without touching the mission again, even if oreValue
    /// later falls below levelTargetOre.
    /// </summary>
    protected bool EarnOre(int mission_number)
    {
        if (_earnedOre) { return true; }
        if (baza.oreValue >= manager.levelTargetOre)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            _earnedOre = true;
            return true;
        }
        else manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// Same latch, applied to goldValue against levelTargetGold.
    /// </summary>
    protected bool EarnGold(int mission_number)
    {
        if (_earnedGold) { return true; }
        if (baza.goldValue >= manager.levelTargetGold)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            _earnedGold = true;
            return true;
        }
        else { manager.dialog.missions[mission_number].MarkAsUndone(); return false; }
    }

    /// <summary>
    /// Adds idle workers at the base, workers outside and workers assigned to the buildings cached
    /// in Start; e.g. 2 available, 1 outside and 3 in buildings meets a count of 6.
    /// </summary>
    protected bool HireWorkers(int mission_number, int count)
    {
        int wInBuildings = 0;
        if (workerAssignableBuildings.Count > 0)
        {
            foreach (AbstractWorkerAssignableBuilding wab in workerAssignableBuildings)
            {
                if (!(wab is University)) //уунниверситет не считаем
                {
                    wInBuildings += wab.workersWorking;
                }
            }
        }
        if (baza.workersAvailable + baza.workersOutside.Count + wInBuildings >= count)
        {

            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// Adds available couriers to those currently outside and compares the total with count.
    /// </summary>
    protected bool HireCouriers(int mission_number, int count)
    {
        if (baza.couriersAvailable + baza.couriersOutside.Count >= count)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        manager.dialog.missions[mission_number].MarkAsUndone();
        return false;
    }

    /// <summary>
    /// The placeholder shows the deal count from before this call's scan, so a new deal appears in
    /// the text one call later.
    /// </summary>
    protected bool MissionShopping(int mission_number, int number_of_deals)
    {
        if (manager.dialog.CustomReplaceMissionTextDictionary.ContainsKey(dealsPlaceholder))
        {
            manager.dialog.CustomReplaceMissionTextDictionary[dealsPlaceholder] = string.Empty+currentDeals;
        }
        else
        {
            manager.dialog.CustomReplaceMissionTextDictionary.Add(dealsPlaceholder, string.Empty+currentDeals);
        }

        // Removes destroyed couriers: Unity's overloaded == makes a destroyed GameObject compare
        // equal to null, and the index advances only when nothing was removed.
        int i = 0;
        while(i<chekedCouriers.Count)
        {
            if (chekedCouriers[i] == null)
            {
                chekedCouriers.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        // A courier outside the base with Shopping status counts as one deal the first time it is
        // seen.
        foreach(GameObject courier in baza.couriersOutside)
        {
            if (chekedCouriers.Contains(courier) == false && courier.GetComponent<Courier>()._PersStatus == Courier.PersStatus.Shopping)
            {
                currentDeals++;
                chekedCouriers.Add(courier);
            }
        }
        

        // Needs enough deals and no tracked courier still alive, so the mission completes only
        // after every counted courier's object has been destroyed; this method never marks the
        // mission undone.
        if (currentDeals >= number_of_deals && chekedCouriers.Count==0)
        {
            manager.dialog.missions[mission_number].MarkAsDone();
            return true;
        }
        return false;
    }
}
