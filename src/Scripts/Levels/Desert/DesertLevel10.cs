/*
 * Ends the level after three missions hold and dialog 1 has played out. The workshop's ordered and
 * payed flags feed missions 0 and 1, and water upgrade covers mission 2.
 */
using UnityEngine;

public class DesertLevel10 : AbstractLevel {

	public Workshop workroom;

	private bool d1sh = false;
	
	protected override void Start() {
		base.Start();
		
		MissionWaterUpgrade(2, 5);
	}

	protected override void Update() {
		if (manager.curMode == LevelManager.GameMode.def) {
			// When workroom.ordered is true, the || skips EarnOre(0), so mission 0 is not
			// evaluated through it.
			var m1 = workroom.ordered || EarnOre (0);
			var m2 = Mission2();
			var m3 = MissionWaterUpgrade(2, 5);
			if (m1 && m2 && m3) {
				if (!d1sh) {
					d1sh = true;
					manager.dialog.ShowDialog(1);
				} else if (!manager.dialog.IsDialogPlaying) {
					EndLevel();
				}
			}
		}

		base.Update();
	}

	/// <summary>
	/// While workroom.payed holds, this marks mission 1 done and calls GetAchivment(1) on the
	/// active player on every frame it runs.
	/// </summary>
	private bool Mission2() {
		if (workroom.payed) {
			manager.dialog.missions[1].MarkAsDone();
			var activePlayer = BasePlayer.Instance.ActivePlayer;
			activePlayer.GetAchivment(1);
			return true;
		}
		return false;
	}
}
