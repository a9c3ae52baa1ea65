/*
 * Waits until the nearest ancestor University reports isBuild. It then moves this object and its
 * children to layer 0 and disables itself, so the check stops.
 */
using UnityEngine;

public class SkverTreeSwitcher : MonoBehaviour {

	University skver;

	// Use this for initialization
	void Start () {
		skver = GetSkver();
	}
	
	// Update is called once per frame
	void Update () {
		if (skver.isBuild)
		{
			CommonActs.SetLayerRecursively(gameObject, 0);
			enabled = false;
		}
	}
	University GetSkver()
	{
		Transform parent = transform.parent;
		University result = null;
		while (parent != null && result == null)
		{
			result = parent.GetComponent<University>();
			parent = parent.parent;
		}
		return result;
	}
}
