/*
 * Ends the level without dialog once repair (mission 0), hiring workers (mission 1) and the water
 * upgrade (mission 2) all hold together.
 */
using UnityEngine;

public class DesertLevel29 : AbstractLevel {

	protected override void Start() {
		base.Start();
		
		MissionWaterUpgrade(2, 3);
		MissionRepair(0, 6);
	}

	protected override void Update() {
		if (manager.curMode == LevelManager.GameMode.def) {
			var m1 = MissionRepair(0, 6);
			var m2 = HireWorkers(1, 4);
			var m3 = MissionWaterUpgrade(2, 3);
			if (m1 && m2 && m3) {
				EndLevel();
			}
		}
		base.Update();
	}
}
