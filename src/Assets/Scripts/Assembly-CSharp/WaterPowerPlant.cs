/*
 * Shows a water power plant's state. Ready applies the plant materials and activates each cage
 * object; unbuilt enables the DefHighlight, applies the build-area materials and deactivates the
 * cages, and other statuses only store status.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterPowerPlant : PowerPlant
{
	public List<GameObject> cageObj;

	public override void SwitchStatus (PowerPlantStatuses newStatus)
	{
		MatSwitcher spriteObjSwitcher = spriteObj.GetComponent<MatSwitcher>();
		// spriteObj needs a MatSwitcher, and the unbuilt case also needs a DefHighlight on this
		// object.
		DefHighlight highlight = GetComponent<DefHighlight>();
		status = newStatus;
		switch (newStatus) {
		case PowerPlantStatuses.ready:
			Debug.Log("switching to ready");
			spriteObj.renderer.material = powerPlantMat;
			spriteObjSwitcher.WSMMat = powerPlantWSMMat;
			foreach (GameObject go in cageObj) {
				go.SetActiveRecursively(true);
			}
			break;
		case PowerPlantStatuses.unbuilt:
			highlight.enabled = true;
			Debug.Log("switching to build area");
			spriteObj.renderer.material = powerPlantBuildAreaMat;
			spriteObjSwitcher.WSMMat = powerPlantBuildAreaWSMMat;
			foreach (GameObject go in cageObj) {
				go.SetActiveRecursively(false);
			}
			break;
		}
	}
}
