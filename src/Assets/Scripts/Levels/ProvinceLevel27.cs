/*
 * Latches the repair, water-upgrade and ore goals while in def mode and ends the level once all
 * three have been met.
 */
using UnityEngine;


public class ProvinceLevel27 : AbstractLevel
{  
    bool m1;
    bool m2;
    bool m3;

    protected override void Update()
    {
		if (manager.curMode == LevelManager.GameMode.def)
        {
            if (!m1) m1 = MissionRepair(0);
            if (!m2) m2 = MissionWaterUpgrade(1);
			if( !m3) m3 = EarnOre(2);
            if (m1 && m2 && m3)
            {
                EndLevel();
            }   
        }
		base.Update();
	}
}
