/*
 * Shows the waypoint's RedHighlight on the first frame after Init, then hides it and removes this
 * component once the manager's gameMessageDelay seconds have passed since Init.
 */
using UnityEngine;

public class HighlightBlock : MonoBehaviour 
{
	bool IsInited;
	bool higligted;
	float targetTime;
	
	RedHighlight target;
	System.TimeSpan span;
	System.DateTime timer;
	float floatSpan;
	LevelManager manager;

	public void Init(Waypoint2 wp)
	{
		target = wp.GetComponent<RedHighlight>();
		timer = System.DateTime.Now;
		manager = CommonActs.GetManager(this);
		targetTime = manager.gameMessageDelay;
		// A missing highlight, a missing manager or a zero delay removes the component before
		// IsInited is set, so Update does nothing.
		if (target == null || manager == null || targetTime == 0)
		{
			Debug.LogError("HighlightBlock error!");
			Destroy(this);
			return;
		}
		IsInited = true;
	}
	
	void Update () 
	{
		if (IsInited)
		{
			if (!higligted)
			{
				target.MakeVisible();
				higligted = true;
				return;
			}
			// Elapsed time comes from the system clock, so Unity's time scale does not change it.
			span = System.DateTime.Now - timer;
			floatSpan = (float)span.TotalSeconds;
			if (floatSpan >= targetTime)
			{
				target.MakeInvisible();
				Destroy(this);
			}
		}
 	}
}
