/*
 * Moves an object along a waypoint path by setting its rigidbody velocity. GoToDestinationWP
 * builds the path from the nearest waypoint to destinationWP. Update then steers toward the head
 * of the list and drops each waypoint as it is reached. When the waypoint after the current target
 * is a block, the object stops, sets blocked and shows an info panel, and moves on once the block
 * clears. The moving and arrived flags are read by WagonWheel.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleObjectMover : MonoBehaviour
{
	public float speed = 100f;
	public bool moving;
	public bool arrived;
	public bool blocked;

	private LevelManager manager;
	public Waypoint2 destinationWP;

	public List<Waypoint2> way;
	private float distOfTouch;
	private float dist;

	private WPContainer wpCont;
	private GameObject infoPanGO;

	void Start()
	{
		manager = CommonActs.GetManager(this);
		distOfTouch = manager.distOfTouch;
		Baza baza_script = manager.BazaGO.GetComponent<Baza>();
		wpCont = baza_script.wpContGO.GetComponent<WPContainer>();
	}

	void Update()
	{
		if (moving && !arrived)
		{
			if (way.Count == 0)
			{
				arrived = true;
				return;
			}
			else if (way.Count >= 2 && way[1].isBlock)
			{
				rigidbody.velocity = Vector3.zero;

				// The panel is created once per stop. blocked is set only when the block waypoint
				// has a CleanBlockIcon child.
				if (infoPanGO == null)
				{
					if (way[1].GetComponentInChildren<CleanBlockIcon>())
					{
						Baza baza = manager.BazaGO.GetComponent<Baza>();
						infoPanGO = CommonActs.InstantiateInfoPan(way[1].GetComponentInChildren<CleanBlockIcon>().infoPanPos, way[1].gameObject);
						InfoPan infoPanScript = infoPanGO.GetComponent<InfoPan>();
						if (infoPanScript != null)
						{
							infoPanScript.Init(System.Convert.ToString(baza.dialog.InfopanelLabels["blocked_way"]), baza);
						}
						else
						{
							Destroy(infoPanGO);
							Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
						}
						blocked = true;
					}
				}
				return;
			}

			if (infoPanGO != null)
			{
				Destroy(infoPanGO);
				blocked = false;
			}

			dist = Vector3.Distance(transform.position, way[0].transform.position);
			// The destination gets twice the touch radius. With distOfTouch 0.5, the trip ends
			// within 1 unit of destinationWP.
			if (way[0] == destinationWP && dist <= distOfTouch * 2f)
			{
				arrived = true;
			}
			else
			{
				if (dist <= distOfTouch)
				{
					way.RemoveAt(0);
				}
				else
				{
					MoveToWP(way[0]);
				}
			}
		}
		else if (arrived)
		{
			rigidbody.velocity = Vector3.zero;
		}
	}

	public void GoToDestinationWP()
	{
		float minDist = float.MaxValue;
		Waypoint2 nearestWP = wpCont.GetComponentInChildren<Waypoint2>();
		foreach (Waypoint2 wp in wpCont.AllWaypoints)
		{
			if (wp != null)
			{
				float currDist = Vector3.Distance(wp.transform.position, transform.position);
				if (currDist < minDist)
				{
					nearestWP = wp;
					minDist = currDist;
				}
			}
		}

		Debug.Log(nearestWP.name + " is closest WP");
		way = CommonActs.makeWay(nearestWP, destinationWP);
		// The first entry is the nearest waypoint the object starts from, so it is removed.
		way.RemoveAt(0);
		moving = true;
	}

	private void MoveToWP(Waypoint2 nextWP)
	{
		if (way.Count > 1)
		{
			Vector3 vectorToNextNode = way[0].transform.position - transform.position;
			float angleToNextNode = Vector3.Angle(vectorToNextNode, transform.forward);
			float distanceToNextNode = Vector3.Distance(transform.position, way[1].transform.position);
			float distanceBetweenNodes = Vector3.Distance(way[0].transform.position, way[1].transform.position);
			// Skips way[0] when it lies behind the object (more than 160 degrees off forward). It
			// is also skipped when the object is already closer to way[1] than way[0] is, for
			// example 8 units from way[1] with the two nodes 10 apart. The object snaps onto
			// way[0] before dropping it.
			if (angleToNextNode > 160 || distanceToNextNode < distanceBetweenNodes)
			{
				transform.position = way[0].transform.position;
				way.RemoveAt(0);
			}
		}
		transform.LookAt(way[0].transform);
		if (rigidbody == null)
		{
			Rigidbody rb = gameObject.AddComponent("Rigidbody") as Rigidbody;
			rb.useGravity = false;
			rb.mass = 70f;
		}
		rigidbody.velocity = transform.forward * speed;
	}
}
