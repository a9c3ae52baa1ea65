/*
 * Sorts the base's waypoints at Start into power plants, windmills and blocked waypoints. Then
 * each frame until completion, three checks require all windmills built, no unbuilt power plant
 * and every collected waypoint unblocked, marking each dialog mission as it holds and ending the
 * level when all do.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProvinceLevel51 : AbstractLevel {
    private readonly List<PowerPlant> pps = new List<PowerPlant>();
    private readonly List<WindmillStateSwitcher> windmills = new List<WindmillStateSwitcher>();
    private readonly List<Waypoint2> blocks = new List<Waypoint2>();

    protected override void Start() {
        base.Start();

        foreach (var wayPoint in base.baza.wpContGO.GetComponent<WPContainer>().AllWaypoints) {
            var pp = wayPoint.GetComponent<PowerPlant>();
            var wss = wayPoint.GetComponent<WindmillStateSwitcher>();
            // The else-if chain puts a waypoint in one list only: a power plant wins over a
            // windmill, and only waypoints with neither component that are blocked at Start go
            // into blocks.
            if (pp != null) {
                pps.Add(pp);
            }
            else if (wss != null) {
                this.windmills.Add(wss);
            } else if (wayPoint.isBlock) this.blocks.Add(wayPoint);
        }
    }
    protected override void Update() {
        if (this.manager.curMode == LevelManager.GameMode.levelCompleted); else {
            var mission1 = Mission1();

            var mission2 = Mission2();

            var mission3 = Mission3();

            if (mission1 && mission2 && mission3) EndLevel();
        }

        base.Update();
    }

    private bool Mission1() {
        // With an empty list the check passes at once.
        foreach (var turbine in windmills)
        {
            if (!turbine.isBuild)
            {
                return false;
            }
        }

        this.manager.dialog.missions[0].MarkAsDone();
        return true;
    }

    private bool Mission2() {
        foreach (var pp in pps)
        {
            if (pp.status == PowerPlant.PowerPlantStatuses.unbuilt) {
                return false;
            }
        }

        this.manager.dialog.missions[1].MarkAsDone();
        return true;
    }

    private bool Mission3() {
        foreach (var block in this.blocks)
        {
            if (block.isBlock) {
                return false;
            }
        }

        this.manager.dialog.missions[2].MarkAsDone();
        return true;
    }
}
