/*
 * Hides missions 1 and 2 until the windmill is built, then reveals them and shows dialog 1 once.
 * The level ends when the windmill is built, every power plant found at start is built, and the
 * full upgrade check passes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DesertLevel30 : AbstractLevel {

	public WindmillStateSwitcher windmill;

	public List<PowerPlant> _powerPlants = new List<PowerPlant>();

	private bool d1sh = false;

	protected override void Start() {
		base.Start();
		
		manager.dialog.missions[1].MakeInvisible();
		manager.dialog.missions[2].MakeInvisible();

		_powerPlants.Clear();
		// Collects every PowerPlant in the scene once at start; plants created later are not in
		// the list.
		_powerPlants.AddRange(FindObjectsOfType(typeof(PowerPlant)) as PowerPlant[]);
	}

	protected override void Update() {
		if (manager.curMode == LevelManager.GameMode.def) {
			var m1 = Mission1();
			var m2 = Mission2();
			var m3 = MissionFullUpgrade(2, 4);
			// d1sh keeps dialog 1 from being shown again on later frames where m1 is still true.
			if (!d1sh && m1) {
				d1sh = true;
				manager.dialog.ShowDialog(1);
			}
			
			if (m1 && m2 && m3) {
				EndLevel();
			}
		}
		base.Update();
	}

	private bool Mission2() {
		// With an empty list Any is false, so the mission counts as done right away.
		if (_powerPlants.Any(powerPlant => powerPlant.status == PowerPlant.PowerPlantStatuses.unbuilt)) {
			return false;
		}
		manager.dialog.missions[1].MarkAsDone();
		return true;
	}

	private bool Mission1() {
		if (windmill.isBuild) {
			manager.dialog.missions[0].MarkAsDone();
			// Makes missions 1 and 2 visible again on each frame the windmill is built.
			manager.dialog.missions[1].MakeVisible();
			manager.dialog.missions[2].MakeVisible();
			return true;
		}
		return false;
	}
}
