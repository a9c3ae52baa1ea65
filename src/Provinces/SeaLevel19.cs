/*
 * Each frame until completion, requires the park and palace to be built and a repair mission to
 * pass, then plays dialog 1 with achievement 5.
 */
using UnityEngine;

public class SeaLevel19 : AbstractLevel 
{
	public University park;
	public University palace;
	
	bool d1sh;

	protected override void Update() 
	{
		if (manager.curMode != LevelManager.GameMode.levelCompleted)
		{
			var mission1 = MissionBuild(1, this.park);
			var mission2 = MissionBuild(2, this.palace);

			var mission3 = MissionRepair(0);

			if (mission1 && mission2 && mission3)
			{
				// d1sh limits the dialog and achievement to one frame; later frames end the level
				// once the dialog finishes.
				if (!this.d1sh) {
					this.d1sh = true;
					this.manager.dialog.ShowDialog(1);
	                var player = BasePlayer.Instance.ActivePlayer;
	                player.GetAchivment(5);
				} else if (!manager.dialog.IsDialogPlaying) EndLevel();
			}
		}

		base.Update();
	}
}
