/*
 * Tracks three goals each frame until the level is completed and plays dialog 1 once the repair
 * goal is first met. It ends the level when all goals hold and no dialog plays. Start also
 * collects the waypoints that are blocked at load into blokedWPs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProvinceLevel05 : AbstractLevel {

    List<Waypoint2> allWps = new List<Waypoint2>();
    List<Waypoint2> blokedWPs = new List<Waypoint2>();

    bool m1;
    bool m2;
    bool m3;

    bool d1sh = false;

    protected override void Start()
    {
        base.Start();

        allWps.AddRange(manager.BazaGO.GetComponent<Baza>().wpContGO.GetComponent<WPContainer>().AllWaypoints);
        // This snapshot is taken once at start, so waypoints that become blocked later are not
        // added.
        foreach(Waypoint2 wp in allWps)
        {
            if ( wp.isBlock )
            {
                blokedWPs.Add(wp);
            }
        }

        MissionRepair(0, 5);
    }
	
	// Update is called once per frame
	protected override void Update () {
        
        if (manager.curMode != LevelManager.GameMode.levelCompleted)
        {
            if (!m1) m1 = MissionRepair(0,5);
            if (!m2) m2 = MissionMailDelivery(1, 1);
            // The shopping goal is not latched, so it must still hold in the frame the level ends.
            m3 = MissionShopping(2, 3);

            if ( m1 && !d1sh )
            {
                d1sh = true;
                manager.dialog.ShowDialog(1);
            }

            if( m1 && m2 && m3 && !manager.dialog.IsDialogPlaying )
            {
                EndLevel();
            }
        }
		base.Update();
	}
}
