/*
 * Ends the level, with no dialog, on the first default-mode frame where the gas station is built,
 * couriers are hired and the water upgrade holds.
 */
using UnityEngine;

public class DesertLevel26 : AbstractLevel {

	public University gasStation;

	protected override void Start() {
		base.Start();
		
		MissionWaterUpgrade(2, 5);
	}

	protected override void Update() {
		if (manager.curMode == LevelManager.GameMode.def) {
			var m1 = Mission1();
			var m2 = HireCouriers(1, 5);
			var m3 = MissionWaterUpgrade(2, 5);
			if (m1 && m2 && m3) {
				EndLevel();
			}
		}
		base.Update();
	}

	/// <summary>
	/// Checks only the building's isBuild flag and marks mission 0 done each frame that flag is
	/// set.
	/// </summary>
	private bool Mission1() {
		if (gasStation.isBuild) {
			manager.dialog.missions[0].MarkAsDone();
			return true;
		}
		return false;
	}
}
