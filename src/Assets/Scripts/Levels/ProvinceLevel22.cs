/*
 * Ends the level in a def-mode frame where the tunnel is built, the repair and water-upgrade
 * checks pass, and the sandwalker mover has arrived.
 */
using UnityEngine;


public class ProvinceLevel22 : AbstractLevel
{

    public TunnelLvl22 tunnel;
	public SimpleObjectMover sandwalker;

    protected override void Start()
    {
        base.Start();
        MissionWaterUpgrade(2 , 4);
    }
	
	protected override void Update()
	{
		if (manager.curMode == LevelManager.GameMode.def)
        {
			bool m0 = Mission1();
            bool m1 = MissionRepair( 1 );
			bool m2 = MissionWaterUpgrade(2 , 4 );
			// None of these results are latched, so all four conditions must hold together in one
			// frame; the mover's arrival has no mission entry.
			if (m0 && m1 && m2 && sandwalker.arrived)
            {
                EndLevel();
            }
        }
		base.Update();
	}
	
    private bool Mission1()
    {
        if (tunnel.isBuild)
        {
            manager.dialog.missions[0].MarkAsDone();
            return true;
        }
        else return false;
    }

}
