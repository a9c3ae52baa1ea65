/*
 * Ends the level in default mode once missions 0, 1 and 2 all hold; all three checks run each
 * frame.
 */
using UnityEngine;


public class DesertLevel41 : AbstractLevel {

	protected override void Update ()
	{
		if(manager.curMode == LevelManager.GameMode.def){
			bool m0 = MissionRepair( 0 );
			bool m1 = MissionWaterUpgrade( 1 );
			bool m2 = EarnOre( 2 );
			if( m0 && m1 && m2 ){
				EndLevel();
			}
		}
		base.Update();
	}

}
