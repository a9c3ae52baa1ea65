/*
 * The three mission results are recomputed every frame and must all be true in the same frame to
 * end the level.
 */
using UnityEngine;

public class DesertLevel40 : AbstractLevel {

	public University lightningAttractor;

	protected override void Update() {
		if (manager.curMode == LevelManager.GameMode.def) {
			var m1 = EarnOre(0);
			var m2 = MissionWaterUpgrade(1);
			var m3 = Mission3();
			if (m1 && m2 && m3) {
				EndLevel();
			}
		}
		base.Update();
	}
	
	private bool Mission3 () {
		// After the build mission succeeds, turns on the fixed lightning and records its position
		// once. The lookup needs an object named Decorations to exist in the scene.
		if (MissionBuild(2, lightningAttractor)) {
			if (decorations == null) {
				decorations = GameObject.Find("Decorations").GetComponent<Decorations>();
			}
			if (decorations != null && !decorations.FixedLightning) {
				decorations.FixedLightning = true;
				decorations.FixedLightningPosition.Add(new Vector2(-60, 355));
			}
			return true;
		}
		return false;
	}
}
