/*
 * Once the building passes the build check for slot 0, achievement 13 is granted on every such
 * frame and dialog 1 is shown once. The level ends on a later frame when no dialog is playing.
 */
using UnityEngine;

public class ProvinceLevel55 : AbstractLevel 
{
	public University building;
	private bool d1sh;

	protected override void Update () 
	{
		if (manager.curMode != LevelManager.GameMode.levelCompleted) {
			var mission = MissionBuild(0, this.building);
			if (mission) {
				var player = BasePlayer.Instance.ActivePlayer;
				player.GetAchivment(13);//Построить новый дом рабочих (55)
				if (!this.d1sh) {
					this.d1sh = true;
					manager.dialog.ShowDialog(1);
				}
				else if (!manager.dialog.IsDialogPlaying) EndLevel();
			}
		}
		base.Update ();
	}
}
