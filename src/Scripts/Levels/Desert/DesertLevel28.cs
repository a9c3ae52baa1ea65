/*
 * Ends the level at once, with no dialog, when the shopping, repair and water-upgrade checks for
 * missions 0–2 all hold in one frame.
 */
using UnityEngine;

public class DesertLevel28 : AbstractLevel {

	protected override void Start() {
		base.Start();
		
		MissionShopping(0, 5);
	}

	protected override void Update() {
		if (manager.curMode == LevelManager.GameMode.def) {
			var m1 = MissionShopping(0, 5);
			var m2 = MissionRepair(1);
			var m3 = MissionWaterUpgrade(2);
			if (m1 && m2 && m3) {
				EndLevel();
			}
		}
		base.Update();
	}
}
