/*
 * Ends the level in the first def-mode frame in which the ore, water-upgrade and courier checks
 * all return true; none of them are latched.
 */
using UnityEngine;

public class ProvinceLevel23 : AbstractLevel {

    protected override void Start()
    {
        base.Start();
        MissionWaterUpgrade(1 , 3);
    }
	
	protected override void Update()
	{
		if (manager.curMode == LevelManager.GameMode.def)
        {
            bool m0 = EarnOre(0);
            bool m1 = MissionWaterUpgrade(1 , 3);
			bool m2 = HireCouriers(2 , 5);
            if (m0 && m1 && m2)
            {
                EndLevel();
            }
        }
		base.Update();
	}

}
