/*
 * Checks three goals each def-mode frame, plays dialog 1 once all of them hold, and ends the level
 * on a later frame once that dialog is done. None of the goals are latched.
 */
using UnityEngine;

public class ProvinceLevel24 : AbstractLevel {
        
    bool d1sh = false;


	protected override void Update()
	{
		if (manager.curMode == LevelManager.GameMode.def)
            {
				bool m0 = Mission1();
				bool m1 = Mission2();
				bool m2 = Mission3();
            if (m0 && m1 && m2)
            {
					if (!d1sh)
					{
						d1sh = true;
						manager.dialog.ShowDialog(1);
					}else if( d1sh && !manager.dialog.IsDialogPlaying){
						EndLevel();
					}
            }
        }
		base.Update();
	}

    /// <summary>
    /// Fails if any house is broken or still in the enum's default state; with an empty houses
    /// list, it passes at once.
    /// </summary>
    bool Mission1()
    {
        foreach(House curHouse in houses)
        {
            if(curHouse.status == House.HouseStates.broken || curHouse.status == default(House.HouseStates))
            {
                return false;
            }
        }
        manager.dialog.missions[0].MarkAsDone();
        return true;
    }

    /// <summary>
    /// Passes only when every house has reached the water-upgraded state.
    /// </summary>
    bool Mission2()
    {
        foreach (House curHouse in houses)
        {
            if (curHouse.status != House.HouseStates.waterUpgraded)
            {
                return false;
            }
        }
        manager.dialog.missions[1].MarkAsDone();
        return true;
    }
	
	/// <summary>
	/// Unlike the other two goals, this one marks its entry undone again when gold drops below the
	/// target, e.g. a target of 500 and gold of 480.
	/// </summary>
	bool Mission3()
	{
        if (baza.goldValue >= manager.levelTargetGold)
        {
            manager.dialog.missions[2].MarkAsDone();
            return true;
        }
        manager.dialog.missions[2].MarkAsUndone();
        return false;
	}
}
