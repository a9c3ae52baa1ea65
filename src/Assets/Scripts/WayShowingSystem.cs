/*
 * Lays transforms every distBetweenPoints along a waypoint polyline, then attaches a TraceRenderer
 * that walks them. CommonActs.CheckWayIsPassable supplies blocked waypoints. When there are any,
 * the polyline stops at the first one, that waypoint is passed to the renderer for highlighting,
 * and each later one gets a HighlightBlock. The WayType picks the trace prefab pair, and the
 * interval between traces is distBetweenPoints divided by speed. ShowWay returns false for a
 * blocked way and true otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WayShowingSystem : MonoBehaviour 
{
	public enum WayType{simple, wsmClear, wsmBlocked, wsmBandit}
	
	public float distBetweenPoints;
	public GameObject leftSimpleTrace;
	public GameObject rightSimpleTrace;
	public GameObject leftRedTrace;
	public GameObject rightRedTrace;
	public GameObject leftYellowTrace;
	public GameObject rightYellowTrace;
	public GameObject leftGreenTrace;
	public GameObject rightGreenTrace;
	
	public int numberOFTracesShownAtOnce;
	
	public float speed;

	LevelManager manager;
	Baza baza;

	void Start () {
		manager = CommonActs.GetManager (this);
		baza = manager.BazaGO.GetComponent<Baza> ();
	}
	
	public bool ShowWay (List<Waypoint2> way, WayType type, out TraceRenderer traceRenderer) {
		List<Waypoint2> blockedWaypoints = CommonActs.CheckWayIsPassable(way);
		int n;
		bool blockedWay = false;
		if (blockedWaypoints != null && blockedWaypoints.Count > 0) {
			// n becomes the index of the first blocked waypoint, so points stop at that waypoint.
			for (n = 0; n < way.Count; n++) {
				if(way[n] == blockedWaypoints[0]){
					break;
				}
			}
			blockedWay = true;
		} else {
			n = way.Count - 1;
		}
		// This object is the first point and the template that later points are cloned from.
		GameObject traceGO = new GameObject ();
		Transform trace = traceGO.transform;
		var points = new List<Transform> ();
		Transform step = trace;
		int w = 1;
		// A way of one waypoint adds no points and leaves traceGO at its default position.
		if (way.Count > 1) {
			var curDist = Vector3.Distance (way [w].gameObject.transform.position, way [w - 1].gameObject.transform.position);
			var rest = curDist;
			var currSetsDistance = distBetweenPoints;
			step.position = way [0].gameObject.transform.position;
			step.LookAt (way [1].gameObject.transform);
			points.Add(step);
			while (true) {
				// currSetsDistance is what remains until the next point, and rest is what remains
				// of the current segment. Example: spacing 2 and segments of 5 and 4 give points
				// at 2, 4, then 1 and 3 into the second segment.
				if (currSetsDistance <= rest) {
					step = Instantiate (trace) as Transform;
					rest -= currSetsDistance;
					step.position = way [w - 1].gameObject.transform.position;
					Vector3 dirVect = new Vector3 (way [w].gameObject.transform.position.x - way [w - 1].gameObject.transform.position.x, way [w].gameObject.transform.position.y - way [w - 1].gameObject.transform.position.y, way [w].gameObject.transform.position.z - way [w - 1].gameObject.transform.position.z);
					dirVect = Vector3.Normalize (dirVect);
					// Offset from the segment start equals the segment length minus what remains
					// of it.
					step.Translate (dirVect * (curDist - rest), Space.World);
					step.LookAt (way [w].gameObject.transform);
					points.Add (step);
					currSetsDistance = distBetweenPoints;
				} else {
					w += 1;
					if (w > n) {
						break;
					}
					currSetsDistance -= rest;
					curDist = Vector3.Distance (way [w].gameObject.transform.position, way [w - 1].gameObject.transform.position);
					rest = curDist;
				}
			}
		}
		// Example: spacing 2 and speed 4 give one trace every 0.5 s.
		var timeInBetween = distBetweenPoints / this.speed;
		if (blockedWay) {
			// Starts at 1 because blockedWaypoints[0] is highlighted through the TraceRenderer.
			for (int i = 1; i < blockedWaypoints.Count; i++) {
				HighlightBlock blockage = this.gameObject.AddComponent<HighlightBlock>();
				blockage.Init(blockedWaypoints[i]);
			}
			traceRenderer = this.gameObject.AddComponent<TraceRenderer> ();
			traceRenderer.Init(points, timeInBetween, blockedWaypoints[0], LeftTrace(type), RightTrace(type), numberOFTracesShownAtOnce);
			return false;
		}		
		traceRenderer = this.gameObject.AddComponent<TraceRenderer> ();
		traceRenderer.Init (points, timeInBetween, LeftTrace(type), RightTrace(type), numberOFTracesShownAtOnce);
		return true;
	}

	/// <summary>
	/// Simple and any unlisted type fall back to the simple prefabs, and RightTrace does the same.
	/// </summary>
	private GameObject LeftTrace (WayType type) {
		switch (type) {
		case WayType.wsmBandit:
			return leftYellowTrace;
		case WayType.wsmBlocked:
			return leftRedTrace;
		case WayType.wsmClear:
			return leftGreenTrace;
		default:
			return leftSimpleTrace;
		}
	}

	private GameObject RightTrace (WayType type) {
		switch (type) {
		case WayType.wsmBandit:
			return rightYellowTrace;
		case WayType.wsmBlocked:
			return rightRedTrace;
		case WayType.wsmClear:
			return rightGreenTrace;
		default:
			return rightSimpleTrace;
		}
	}
	
}
