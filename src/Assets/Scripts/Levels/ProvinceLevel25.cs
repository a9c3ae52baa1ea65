/*
 * Records the waypoints blocked at load. It then ends the level in a def-mode frame where the big
 * bridge is built, the water-upgrade check passes, none of the recorded waypoints is still
 * blocked, and the object mover has arrived.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ProvinceLevel25 : AbstractLevel
{

	public TunnelLvl22 bigBrige;
	public SimpleObjectMover som;

	private List<Waypoint2> blockedWPs = new List<Waypoint2>();

    protected override void Start()
    {
        base.Start();
        foreach(Waypoint2 wp in manager.BazaGO.GetComponent<Baza>().wpContGO.GetComponent<WPContainer>().AllWaypoints )
        {
            if ( wp.isBlock )
            {
                blockedWPs.Add(wp);
            }
        }

        MissionWaterUpgrade(1 , 3);
    }
	
	protected override void Update()
	{
		if (manager.curMode == LevelManager.GameMode.def)
        {
			bool m0 = Mission1();
            bool m1 = MissionWaterUpgrade(1 , 3);
			bool m2 = Mission3();
			if (m0 && m1 && m2 && som.arrived )
            {
                EndLevel();
            }
        }
		base.Update();
	}



	bool Mission1()
    {
		if (bigBrige.isBuild)
        {
            manager.dialog.missions[0].MarkAsDone();
            return true;
        }
        return false;
    }

	/// <summary>
	/// Passes once every recorded waypoint has been unblocked, and with no blocked waypoints at
	/// start it passes at once; it marks the third mission entry done.
	/// </summary>
	bool Mission3(  )
	{
		if( blockedWPs.Any(wp => wp.isBlock) ){
			return false;
		}
		manager.dialog.missions[2].MarkAsDone();
		return true;
	}
}
