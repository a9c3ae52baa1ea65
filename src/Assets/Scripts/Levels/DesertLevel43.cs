/*
 * Ends the level in the first def-mode frame where the repair, water-upgrade and airport build
 * checks all return true; none of the checks are latched.
 */
using UnityEngine;


public class DesertLevel43 : AbstractLevel {

	public University airport;

	protected override void Update ()
	{
		if(manager.curMode == LevelManager.GameMode.def){
			bool m0 = MissionRepair( 0 );
			bool m1 = MissionWaterUpgrade( 1 );
			bool m2 = MissionBuild( 2, airport );
			if( m0 && m1 && m2 ){
				EndLevel();
			}
		}
		base.Update();
	}

}
