/*
 * Latches the gold, courier and water-upgrade goals while in def mode and ends the level once all
 * three have been met; Start calls the water-upgrade check once and ignores its result.
 */
using UnityEngine;

public class ProvinceLevel21 : AbstractLevel {

	bool m1;
    bool m2;
    bool m3;

    protected override void Start()
    {
        base.Start();
        MissionWaterUpgrade(2 , 2);
    }
	
	protected override void Update()
	{
        if (manager.curMode == LevelManager.GameMode.def)
        {
            if (!m1) m1 = EarnGold(0);
            if (!m2) m2 = HireCouriers(1, 4);
            if (!m3) m3 = MissionWaterUpgrade(2, 2);
            if ( m1 && m2 && m3 )
            {
                EndLevel();
            }
        }
		base.Update();
	}
}
