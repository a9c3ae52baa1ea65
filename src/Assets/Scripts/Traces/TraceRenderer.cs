/*
 * Spawns trace objects at the given points, one every localTimeInBetween seconds, cycling through
 * the points and alternating left and right prefabs in a fixed ring of slots. Init must run before
 * Update, since it allocates the ring. Show starts rendering. With once set, rendering stops after
 * a full pass, the RemoveTraces coroutine clears the slots, and then Destroy runs. After each full
 * pass a RedHighlight on the waypoint is shown for manager.gameMessageDelay seconds. If the
 * renderer stays inactive for lifetime seconds, it destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TraceRenderer : MonoBehaviour {
	public bool renderingNow;
	List<Transform> localPoints;
	float localTimeInBetween;
	DateTime timer;
	float lifetimer;
	float lifetime = 60; // seconds
	public bool once;
	public bool shouldEnd;
	public bool removed;
	GameObject leftTrace, rightTrace;
	int counter;
	int numberOFTraces;
	/// <summary>
	/// Ring of numberOFTraces slots; filling a slot first destroys the trace it held.
	/// </summary>
	GameObject[] tracesShown;
	int shownTracesCounter;
	RedHighlight redLight;

	LevelManager manager;

	public bool isHiglightVisible;
	float higlightDissaperaringTime;
	DateTime higlightDisapearringTimer;
	TimeSpan span;
	float floatTimeSpan;

	public void Init (List<Transform> points, float timeInBetween, Waypoint2 wp, GameObject leftTraceGO, GameObject rightTraceGO, int numberOFTracesShownAtOnce) {
		leftTrace = leftTraceGO;
		rightTrace = rightTraceGO;
		numberOFTraces = numberOFTracesShownAtOnce;
		localTimeInBetween = timeInBetween;
		localPoints = points;
		timer = DateTime.Now;
		redLight = wp.gameObject.GetComponent<RedHighlight>();
		if (redLight == null) {
			Debug.LogError("Can't find highlight of " + wp.gameObject);
		}
		tracesShown = new GameObject[numberOFTraces];
		manager = CommonActs.GetManager(this);
		higlightDissaperaringTime = manager.gameMessageDelay;
	}

	/// <summary>
	/// Without a waypoint, redLight stays null, so no highlight is shown.
	/// </summary>
	public void Init (List<Transform> points, float timeInBetween, GameObject leftTraceGO, GameObject rightTraceGO, int numberOFTracesShownAtOnce) {
		leftTrace = leftTraceGO;
		rightTrace = rightTraceGO;
		numberOFTraces = numberOFTracesShownAtOnce;
		localTimeInBetween = timeInBetween;
		localPoints = points;
		timer = DateTime.Now;
		tracesShown = new GameObject[numberOFTraces];
		manager = CommonActs.GetManager(this);
		higlightDissaperaringTime = manager.gameMessageDelay;
	}

	public void Show (bool renderOnce) {
		renderingNow = true;
		once = renderOnce;
	}

	/// <summary>
	/// Rendering continues until counter next wraps to 0.
	/// </summary>
	public void Stop () {
		once = true;
	}

	/// <summary>
	/// Calls with an argument go to UnityEngine.Object.Destroy; Destroy(this) removes only this
	/// component, not its GameObject.
	/// </summary>
	public void Destroy () {
		renderingNow = false;
		for(int i = 0; i < tracesShown.Length; i++){
			if(tracesShown[i] != null){
				Destroy(tracesShown[i]);
			}
		}
		foreach (var point in localPoints) {
			if(point != null){
				Destroy(point.gameObject);
			}
		}
		Destroy (this);
	}

	void Update () {
		// Any active flag resets the idle countdown, so only 60 continuous seconds of inactivity
		// trigger Destroy.
		if (!renderingNow && !once && !shouldEnd && !isHiglightVisible) {
			lifetimer += Time.deltaTime;
			if (lifetime < lifetimer) {
				Destroy();
			}
		} else {
			lifetimer = 0;
		}


		if(!isHiglightVisible){
			// Keeping the highlight timer at now holds floatTimeSpan near zero until the highlight
			// turns on.
			higlightDisapearringTimer = DateTime.Now;
			if(shouldEnd){
				Destroy();
			}
		}else if(floatTimeSpan >= higlightDissaperaringTime){
			if (redLight != null) {
				redLight.MakeInvisible ();
			}
			isHiglightVisible = false;
			if(shouldEnd){
				Destroy();
			}
		}

		span = DateTime.Now - higlightDisapearringTimer;
		// Adds the Seconds component (0–59) of the span to its milliseconds. Example: a span of
		// 2.35 s gives 2 + 0.35.
		floatTimeSpan = span.Seconds + (span.Milliseconds/1000f);
		if (renderingNow) {
			span = DateTime.Now - timer;
			float traceTimeSpan = span.Seconds + (span.Milliseconds/1000f);
			if (traceTimeSpan >= localTimeInBetween) {
				if(tracesShown[shownTracesCounter] != null){
					Destroy(tracesShown[shownTracesCounter]);
				}
				// Even slots take the left prefab and odd slots the right; with an odd slot count,
				// slot 0 follows the last even slot, so two left traces appear in a row.
				if(shownTracesCounter % 2 == 0){
					tracesShown[shownTracesCounter] = Instantiate(leftTrace, localPoints[counter].position, localPoints[counter].rotation) as GameObject;
				}else{
					tracesShown[shownTracesCounter] = Instantiate(rightTrace, localPoints[counter].position, localPoints[counter].rotation) as GameObject;
				}
				tracesShown[shownTracesCounter].transform.Rotate(new Vector3(90, 0, 0));
				shownTracesCounter++;
				if(shownTracesCounter >= tracesShown.Length){
					shownTracesCounter = 0;
				}
				timer = DateTime.Now;
				counter++;
				// The first wrap to 0 after the last point turns the highlight on, unless it is
				// already visible.
				if (counter >= localPoints.Count) {
					counter = 0;
					if(redLight != null && !isHiglightVisible){
						if (redLight != null) {
							redLight.MakeVisible();
						}
						isHiglightVisible = true;
						higlightDisapearringTimer = DateTime.Now;
					}
				}
				// If once is set mid-pass, the pass finishes before rendering stops.
				if (counter == 0 && once) {
					renderingNow = false;
					shouldEnd = true;
				}
			}
		}else {
			// Holding timer at now makes the first trace after Show wait one full interval.
			timer = DateTime.Now;
			if(shouldEnd && !removed){
				removed = true;
				StartCoroutine(RemoveTraces());
			}
		}
	}
	
	/// <summary>
	/// Destroys slots in index order, not by age, and waits one interval after each trace it
	/// removes.
	/// </summary>
	IEnumerator RemoveTraces () {
		for (int i = 0; i < tracesShown.Length; i++) {
			if (tracesShown [i] != null) {
				Destroy (tracesShown [i]);
				yield return new WaitForSeconds(localTimeInBetween);
			}
		}
	}
}
