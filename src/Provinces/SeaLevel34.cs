/*
 * Dialog 1 is shown on the first frame where three checks all pass together: the gas station is
 * built, the hire-workers check for slot 1 with argument 4 passes, and the repair check for slot 2
 * passes. The level then ends on a later frame where all three still pass and no dialog plays.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class SeaLevel34 : AbstractLevel 
{
	public University gasStation;
    private bool d1sh;

    protected override void Update() {
	    if (manager.curMode != LevelManager.GameMode.levelCompleted) {
		    var mission1 = Mission1();
		    var mission2 = HireWorkers(1, 4);

		    var mission3 = MissionRepair(2);

		    if (mission1 && mission2 && mission3) {
		        if (!this.d1sh) {
		            this.d1sh = true;
		            this.manager.dialog.ShowDialog(1);
		        }
		        else if (!manager.dialog.IsDialogPlaying) EndLevel();
		    }
	    }

	    base.Update();
	}

	bool Mission1()
	{
	    if (gasStation.isBuild)
	    {
	        manager.dialog.missions[0].MarkAsDone();
	        return true;
	    }
	    return false;
	}
}
