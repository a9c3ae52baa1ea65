/*
 * Each frame until completion, ends the level when the windmill is built and the inherited
 * full-upgrade and shopping checks for slots 1 and 2 both pass in the same frame.
 */
using UnityEngine;

public class ProvinceLevel45 : AbstractLevel
{
	public WindmillStateSwitcher windmill;
    
	int _proposals;
	
	protected override void Start ()
	{
		base.Start ();
	}
	protected override void Update ()
	{
		if (manager.curMode != LevelManager.GameMode.levelCompleted)
		{
			bool mission1 = Mission1();
        
			bool mission2 = MissionFullUpgrade(1);
        
			bool mission3 = MissionShopping(2, 3);
		
			if (mission1 && mission2 && mission3) EndLevel();
		}
        
		base.Update();
	}
	bool Mission1()
	{
		if (windmill.isBuild)
		{
			manager.dialog.missions[0].MarkAsDone();
			return true;
		}
		return false;
	}
}
