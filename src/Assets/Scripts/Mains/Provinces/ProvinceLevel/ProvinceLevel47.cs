/*
 * Each frame until completion, evaluates the inherited upgrade, build and hire-workers checks for
 * slots 1, 0 and 2, and ends the level when all three pass together.
 */
using UnityEngine;

public class ProvinceLevel47 : AbstractLevel
{
    public University airport;
    
	protected override void Update ()
	{
		if (manager.curMode != LevelManager.GameMode.levelCompleted)
		{
			bool mission1 = MissionFullUpgrade(1);
		
			bool mission2 = MissionBuild(0, airport);
		
			bool mission3 = HireWorkers(2, 3);
		
			if (mission1 && mission2 && mission3) this.EndLevel();
		}
		
		base.Update();
	}
}
