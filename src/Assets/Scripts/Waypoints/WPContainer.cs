/*
 * Makes the scene's waypoint links two-way: at startup it gathers the Waypoint2 objects found in
 * the scene, adds the missing reverse link for each one-way link, and drops null neighbor entries.
 * It also looks for a base waypoint among its children and counts additions reported through
 * OnWPAdded.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class WPContainer : MonoBehaviour {
	public float linkMaxDistance = 200f;
	public bool isMaze;
	public int WPCount = 0;
	
	public Waypoint2 baseWP;

	private bool noBaseWP = false;

	public List<Waypoint2> AllWaypoints;

	public void start () {
		// noBaseWP stops repeated child scans once a scan has found no child with isBaza set.
		if (baseWP == null && (!noBaseWP)) {
			foreach(Transform wp in transform){
				Waypoint2 tempWP = wp.GetComponent<Waypoint2>(); 
				if(tempWP && tempWP.isBaza){
					baseWP = tempWP;
					break;
				}
			}
			if(baseWP == null){
				noBaseWP = true;
			}
		}
	}

	void Start () {
		makeneighborsneighbors ();
	}

	public void OnWPAdded () {
		WPCount++;
	}

	public List<Waypoint2> makeneighborsneighbors () {
		AllWaypoints = new List<Waypoint2> (FindObjectsOfType (typeof(Waypoint2)) as Waypoint2[]);

		List<Waypoint2> newWaypoints = new List<Waypoint2> ();

		foreach (Waypoint2 wp in AllWaypoints) {
			if(wp){
				for (int i = 0; i < wp.neighbors.Count; i++) {
					Waypoint2 wp2 = wp.neighbors [i];
					if (wp2 != null) {
						bool nh = false;
						foreach (Waypoint2 wp3 in wp2.neighbors) {
							if (wp3 == wp) {
								nh = true;
								break;
							}
						}
						if (!nh) {
							wp2.neighbors.Add (wp);
							// A waypoint that gains several links is listed once per link.
							newWaypoints.Add (wp2);
							Debug.Log ("Added " + wp.gameObject.name + " to " + wp2.gameObject.name);
						}
					} else {
						// Decrementing i keeps the loop on the entry that shifted into slot i.
						wp.neighbors.RemoveAt (i);
						i--;
					}
				}
			}
		}
		return newWaypoints;
	}
	
	void Update () {
	}
}
