/*
 * Gathers the waypoints blocked at Start. Each frame until completion, it requires the
 * inspector-assigned building1 to be built, an upgrade mission to pass and all gathered waypoints
 * to be cleared before ending the level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SeaLevel18 : AbstractLevel 
{
    public University building1;

    private readonly List<Waypoint2> blockedWPs = new List<Waypoint2>();

    protected override void Start() {
        base.Start();
        MissionElUpgrade(1, 4); 

        foreach (var wp in manager.BazaGO.GetComponent<Baza>().wpContGO.GetComponent<WPContainer>().AllWaypoints.Where(wp => wp.isBlock))
        {
            blockedWPs.Add(wp);
        }
    }

    protected override void Update()
    {
        if (manager.curMode != LevelManager.GameMode.levelCompleted) {
            // The locals are named apart from the methods: mission2 holds Mission3, which marks
            // dialog slot 2, and mission0 holds Mission1, which marks slot 0.
            var mission2 = Mission3();
            var mission1 = MissionElUpgrade(1, 4);
            var mission0 = Mission1();

            if (mission0 && mission1 && mission2) EndLevel();
        }

        base.Update();
    }

    bool Mission1()
    {
        foreach (var wp in this.blockedWPs)
        {
            if (wp.isBlock) return false;
        }
        
        manager.dialog.missions[0].MarkAsDone();
        return true;
    }

    private bool Mission3() {
        if (!this.building1.isBuild) {
            return false;
        }
        
        manager.dialog.missions[2].MarkAsDone();
        return true;
    }
}
