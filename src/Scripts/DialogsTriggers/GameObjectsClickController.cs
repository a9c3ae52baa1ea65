/*
 * Disables the first Collider found on each object that CommonActs.getAllChilds returns for this
 * object, and stores those colliders in colls. MakeObjectsClickable re-enables that stored set,
 * and does nothing before the first disabling call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectsClickController : MonoBehaviour {
	
	private List<Collider> colls;

	public void MakeObjectsUnclickable() {
		// Each call replaces the stored list, so re-enabling restores only the latest set.
		colls = new List<Collider>();
		
		List<GameObject> childs = new List<GameObject>();
		
		childs.AddRange(CommonActs.getAllChilds(this.gameObject));
		foreach(GameObject chl in childs) {
			if (chl.GetComponent<Collider>() != null) {
				colls.Add(chl.GetComponent<Collider>());
			}
		}
		
		foreach(Collider cl in colls) {
			if (cl != null) {
				cl.enabled = false;
			}
		}
		
	}
	
	public void MakeObjectsClickable() {
		if (colls != null) {
			foreach(Collider cl in colls) {
				if (cl != null) {
					cl.enabled = true;
				}
			}
		}
	}
}
