/*
 * Spins the wheel around its local x axis at 500 degrees per second once the SimpleObjectMover on
 * its nearest ancestor starts moving. It stops when that mover reports arrival; rotating itself is
 * never reset.
 */
using UnityEngine;

public class WagonWheel : MonoBehaviour {
	public bool rotating;
	public SimpleObjectMover simpleObjectMover;
	
	// Use this for initialization
	void Start () {
		simpleObjectMover = GetWagon();
	}
	
	// Update is called once per frame
	void Update () {
		if (!rotating && simpleObjectMover.moving)
		{
			rotating = true;
		}
		if (rotating && !simpleObjectMover.arrived)
		{
			transform.Rotate(Vector3.right * Time.deltaTime * -500);
		}
	}
	SimpleObjectMover GetWagon()
	{
		Transform parent = transform.parent;
		SimpleObjectMover result = null;
		while (result == null && parent != null)
		{
			result = parent.GetComponent<SimpleObjectMover>();
			parent = parent.parent;
		}
		return result;
	}
}
