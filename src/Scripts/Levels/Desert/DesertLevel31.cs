/*
 * Gates the beach behind the gas station: the beach's collider and mission 2 stay off until
 * mission 0 is met. Then dialog 1 plays, and when all three missions hold, dialog 2 plays before
 * the level ends.
 */
using UnityEngine;

public class DesertLevel31 : AbstractLevel {

	public University gasStation;

	public University beach;

	private bool d1sh = false;

	private bool d2sh = false;

	protected override void Start() {
		base.Start();
		// Turns off the collider so the beach cannot be used before the gas station is built.
		beach.gameObject.collider.enabled = false;
		MissionFoodDelivery(1, 3);
		manager.dialog.missions[2].MakeInvisible();
	}

	protected override void Update() {
		if (manager.curMode == LevelManager.GameMode.def) {
			var m1 = MissionBuild(0, gasStation);
			var m2 = MissionFoodDelivery(1, 3);
			var m3 = MissionBuild(2, beach);
			if (m1 && !d1sh) {
				d1sh = true;
				beach.gameObject.collider.enabled = true;
				manager.dialog.missions[2].MakeVisible();
				manager.dialog.ShowDialog(1);
			}
			if (m1 && m2 && m3) {
				// d2sh defers EndLevel to a later frame, after dialog 2 stops playing.
				if (!d2sh) {
					d2sh = true;
					manager.dialog.ShowDialog(2);
				} else if (!manager.dialog.IsDialogPlaying) {
					EndLevel();
				}
			}
		}
		 base.Update();
	}
}
