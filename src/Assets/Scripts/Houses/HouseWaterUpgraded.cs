/*
 * Holds the status of a water-upgraded house on top of DeliveriesManager. Start fetches the level
 * manager and the base object only in play mode, plus the Waypoint2 on the same object, and Init
 * returns the status to def.
 */
using UnityEngine;

/// <summary>
/// Этот скрипт отвечет за состояния домика, в котором житель.
/// </summary>
public class HouseWaterUpgraded : DeliveriesManager
{
    public HouseWaterUpgradedStatuses statusHWU;

    private GameObject baseGO;
    private Waypoint2 thisWP;

    void Start()
    {
        if (Application.isPlaying)
        {
            manager = CommonActs.GetManager(this);
            baseGO = manager.BazaGO;
        }
        thisWP = gameObject.GetComponent<Waypoint2>(); 
        if (thisWP == null)
        {
            Debug.LogError("cannot get waypoint2 component from " + gameObject.name);
        }
    }

    void Update()
    {

    }
    public void Init(GameObject prevHouseStateObj)
    {
        statusHWU = HouseWaterUpgradedStatuses.def;
    }
    /// <summary>
    /// Values start at 1, so a field left at its default of 0 matches none of them until Init or
    /// the inspector sets it.
    /// </summary>
    public enum HouseWaterUpgradedStatuses
    {
        def = 1,
        haveNeed = 2,
        servedNeed = 3,
        haveNeedOnce = 4,
        servedNeedOnce = 5,
        upgrading = 6
    }
}
