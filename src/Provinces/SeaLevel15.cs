/*
 * The repair in slot 0 is latched once done, while gold earning in slot 1 is rechecked every
 * frame. Paying for the workshop marks slot 2 and shows dialog 1 once, and the level ends on a
 * later frame when no dialog plays.
 */
using UnityEngine;

public class SeaLevel15 : AbstractLevel 
{
	public Workshop workroom;
	bool d1sh;
	bool m1;
	bool m2;

	protected override void Update() 
	{
		if (this.manager.curMode != LevelManager.GameMode.levelCompleted)
		{
			if (!this.m1) this.m1 = MissionRepair(0);
			this.m2 = EarnGold(1);

			if (this.workroom.payed) {
				this.manager.dialog.missions[2].MarkAsDone();
				if (!this.d1sh) {
					this.d1sh = true;
					this.manager.dialog.ShowDialog(1);
				} else if (!manager.dialog.IsDialogPlaying && this.m1 && this.m2) this.EndLevel();
			}
		}

		base.Update();
	}
}
