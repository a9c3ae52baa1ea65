/*
 * Keeps the renderer hidden until the nearest University above this object reports isBuild, then
 * shows it and disables itself so polling stops.
 */
using UnityEngine;

public class UniversitysAirShip : MonoBehaviour {
    University univer;
	// Use this for initialization
	void Start () {
        univer = GetUniver();
        renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
        if (univer.isBuild)
        {
            renderer.enabled = true;
            this.enabled = false;
        }
	}
    private University GetUniver()
    {
        // The search starts at the parent, so this object's own components are skipped, and it
        // returns null when no ancestor has a University.
        Transform t = transform.parent;
        University u = null;
        while (u == null && t != null)
        {
            u = t.GetComponent<University>();
            t = t.parent;
        }
        return u;
    }
}
