/*
 * Keeps this waypoint blocked until the linked blockWP is fully open, then opens it too.
 */
using UnityEngine;

public class Lvl55AutoUnBlock : MonoBehaviour {

	private Waypoint2 thisWP;

	public Waypoint2 blockWP;

	void Start () {
		thisWP = GetComponent<Waypoint2>();
		thisWP.isImpassable = true;
		thisWP.isBlock = true;
	}

    void Update()
    {
		if(!blockWP.isImpassable && !blockWP.isBlock){
            thisWP.isImpassable = false;
            thisWP.isBlock = false;
			// Disabling stops the per-frame check once unblocked.
			enabled = false;
		}
    }

}
