/*
 * On start, takes the parent as the broken building and flags this object's waypoint, if present,
 * as a construction spot.
 */
using UnityEngine;

public class BrokenBuildingPosition : MonoBehaviour {

	public GameObject brBuilding;
	
	// Use this for initialization
	void Start () 
	{
		brBuilding = transform.parent.gameObject;
		Waypoint2 wp = gameObject.GetComponent<Waypoint2>();
		if(wp!= null)
		{
			wp.SetStatus(Waypoint2.WPStatuses.isConstructionPos);
		}
	}
	
}
