/*
 * Records the waypoints blocked at start, then ends the level when three checks pass: the water
 * power plant is no longer unbuilt, the electric upgrade check for slot 1 passes, and none of the
 * recorded waypoints is still blocked.
 */
using System.Collections.Generic;
using System.Linq;

public class SeaLevel33 : AbstractLevel 
{
    public WaterPowerPlant PowerPlant;
    private readonly List<Waypoint2> blockedWPs = new List<Waypoint2>();

    protected override void Start() {
        base.Start();
        foreach (var wp in manager.BazaGO.GetComponent<Baza>().wpContGO.GetComponent<WPContainer>().AllWaypoints)
        {
            if (wp.isBlock) blockedWPs.Add(wp);
        }
    }

    protected override void Update() {
        if (manager.curMode != LevelManager.GameMode.levelCompleted) {
            var mission1 = Mission1();

            var mission2 = MissionElUpgrade(1);

            var mission3 = Mission3();

            if (mission1 && mission2 && mission3) EndLevel();
        }

        base.Update();
    }

    private bool Mission3() {
        // Only waypoints blocked at start are checked, so waypoints blocked later do not hold the
        // mission back; an empty list passes immediately.
        if (blockedWPs.Any(wp => wp.isBlock)) {
            return false;
        }

        manager.dialog.missions[2].MarkAsDone();
        return true;
    }

    private bool Mission1() {
        if (this.PowerPlant.status == global::PowerPlant.PowerPlantStatuses.unbuilt)
        {
            return false;
        }

        manager.dialog.missions[0].MarkAsDone();
        return true;
    }
}
