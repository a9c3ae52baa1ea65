/*
 * Tracks three missions each frame until the level is completed, then shows dialog 1 and ends the
 * level once that dialog stops playing. Mission 0 counts as met outright when every house is
 * upgraded; otherwise it falls back to the food-delivery check.
 */
using UnityEngine;

public class DesertLevel09 : AbstractLevel {

	private bool d1sh = false;
	
	public bool m1 = false;
	
	public bool m2 = false;
	
	public bool m3 = false;

	protected override void Update() {
		if (manager.curMode != LevelManager.GameMode.levelCompleted) {
			// Stays false when houses is empty and when any house is still simple, so the fallback
			// check runs in both cases.
			bool AllUpgraded = false;
			foreach (House _h in houses) {
				if (_h.status == House.HouseStates.simple) {
					AllUpgraded = false;
					break;
				}
				else {
					AllUpgraded = true;
				}
			}
			if (AllUpgraded) {
				m2 = true;
				manager.dialog.missions[0].MarkAsDone();
			} else {
				m2 = MissionFoodDelivery(0, 3);
			}
			m1 = MissionWaterUpgrade(1, 3);
			// Once ore is earned, m3 stays true and EarnOre is no longer called.
			if (m3 == false) {
				m3 = EarnOre (2);
			}
			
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
}
