/*
 * Checks three missions each frame in default mode and latches each flag once it succeeds. Dialog
 * 1 shows once, when the base can afford the ship's minimum prices. After all three missions,
 * dialog 2 plays; when it finishes, achievement 6 is granted and the level ends.
 */
using UnityEngine;

public class DesertLevel12 : AbstractLevel {

	public University azisShip;

	private bool m1 = false;
	
	private bool m2 = false;
	
	private bool m3 = false;

	private bool d1sh = false;
	
	private bool d2sh = false;

	protected override void Update() {
		if (manager.curMode == LevelManager.GameMode.def) {
			if (!m1)
				m1 = EarnOre(0);
			if (!m2)
				m2 = MissionBuild(1, azisShip);
			if (!m3)
				m3 = HireWorkers(2, 3);
			
			if (!d1sh && azisShip.minGoldPrice <= baza.goldValue && azisShip.minOrePrice <= baza.oreValue) {
				manager.dialog.ShowDialog(1);
				d1sh = true;
			}

			if (m1 && m2 && m3) {
				if (!d2sh) {
					d2sh = true;
					manager.dialog.ShowDialog(2);
				} else if (!manager.dialog.IsDialogPlaying) {
					var activePlayer = BasePlayer.Instance.ActivePlayer;
					activePlayer.GetAchivment(6);
					EndLevel();
				}
			}
		}
		base.Update();
	}
}
