/*
 * Checks three missions each frame until the level is completed, ending the level once all hold;
 * the second is done when the scene's bonus box is gone.
 */
using UnityEngine;

public class ProvinceLevel46 : AbstractLevel
{
	BonusBox box;
	protected override void Start ()
	{
		base.Start ();
		box = FindObjectOfType(typeof(BonusBox)) as BonusBox;
		MissionFullUpgrade(0, 3);
	}
	protected override void Update ()
	{
		if (manager.curMode != LevelManager.GameMode.levelCompleted)
		{
			bool mission1 = MissionFullUpgrade(0, 3);
        
			bool mission2 = Mission2();
        
			bool mission3 = MissionFoodDelivery(2, 3);
		
			if (mission1 && mission2 && mission3)
			{
				EndLevel();
			}
		}
		
		base.Update();
	}
	bool Mission2()
	{
		// Unity's null test also passes for a destroyed box, and it passes at once if no box
		// existed at Start.
		if (box == null)
		{
			manager.dialog.missions[1].MarkAsDone();
			return true;
		}
		
		return false;
	}
}
