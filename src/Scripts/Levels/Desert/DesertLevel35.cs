/*
 * Gathers the Thug components on the base's waypoints at start, then ends the level after dialog 1
 * once repair, the removal of every thug and payment for the airport are all done. Each flag is
 * checked only until its mission entry is marked done, and after that it keeps its value.
 */
using System.Collections.Generic;
using UnityEngine;

public class DesertLevel35 : AbstractLevel {

	public Workshop airport;

	private bool m1 = false;

	private bool m2 = false;

	private bool m3 = false;

	private bool d1sh = false;
	
	private List<Thug> thugs = new List<Thug>();

	protected override void Start() {
		base.Start();

		// Only waypoints that carry a Thug component are added; if none do, mission 1 is done on
		// the first check.
		foreach(Waypoint2 w2 in manager.BazaGO.GetComponent<Baza>().wpContGO.GetComponent<WPContainer>().AllWaypoints) {
			Thug thug = null;
			thug = w2.GetComponent<Thug>();
			if (thug != null)
				thugs.Add(thug);
		}

		MissionRepair(0, 5);
	}

	protected override void Update () {
		if (manager.curMode == LevelManager.GameMode.def) {
			// The IsDone guards stop a later false result from clearing a flag that was already
			// set.
			if (!manager.dialog.missions[0].IsDone) {
				m1 = MissionRepair(0, 5);
			}
			if (!manager.dialog.missions[1].IsDone) {
				m2 = Mission2();
			}
			if (!manager.dialog.missions[2].IsDone) {
				m3 = Mission3();
			}
			if (m1 && m2 && m3) {
				if (!d1sh) {
					d1sh = true;
					manager.dialog.ShowDialog(1);
				}
				if (!manager.dialog.IsDialogPlaying && d1sh) {
					EndLevel();
				}
			}
		}
		
		base.Update ();
	}

	private bool Mission2() {
		// i advances only when nothing is removed, so the next element, which shifts into slot i,
		// is not skipped. For example, with [a(away), b], a is removed and b is then checked at
		// index 0.
		for (int i = 0; i < thugs.Count; ) {
			if (thugs[i].GoingAway) {
				thugs.RemoveAt(i);
			}
			else {
				++i;
			}
		}
		
		if (thugs.Count == 0) {
			manager.dialog.missions[1].MarkAsDone();
			return true;
		}
		return false;
	}

	private bool Mission3() {
		// This is true only on the frame it marks the mission done; the m3 field keeps that
		// result.
		if (airport.payed && !manager.dialog.missions[2].IsDone) {
			manager.dialog.missions[2].MarkAsDone();
			return true;
		}
		return false;
	}
}
