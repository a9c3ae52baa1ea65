/*
 * Spawns generated bonus boxes on random free waypoints, one every manager.timeBetweenBonusHelps
 * seconds while fewer than manager.maxBonusBoxes are alive, and raises OnBoxCreation with the
 * chosen waypoint's object.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusBoxGenerator : MonoBehaviour
{
	public GameObject giftIcon;
	public delegate void OnBoxCreationEventHandler (GameObject box);
	public event OnBoxCreationEventHandler OnBoxCreation;

	private LevelManager manager;
	private List<BonusBox> boxes = new List<BonusBox> ();
	private float timer;

	void Start ()
	{
		manager = CommonActs.GetManager (this);
	}

	void Update ()
	{
		// A destroyed BonusBox compares equal to null through Unity's overload, so a collected box
		// frees a slot.
		boxes.RemoveAll (box => box == null);
		if (boxes.Count >= manager.maxBonusBoxes)
			return;
		timer += Time.deltaTime;
		if (timer >= manager.timeBetweenBonusHelps) {
			timer = 0;
			CreateBox ();
		}
	}

	void CreateBox ()
	{
		List<Waypoint2> free = new List<Waypoint2> ();
		foreach (Waypoint2 wp in FindObjectsOfType (typeof(Waypoint2)) as Waypoint2[]) {
			if (wp.status == Waypoint2.WPStatuses.defaultStatus && wp.neighbors.Count > 0 && !wp.isBaza && !wp.isBlock &&
				!wp.isImpassable && !wp.isMine && !wp.isMonster && wp.GetComponent<BonusBox> () == null)
				free.Add (wp);
		}
		// The timer was already reset, so with no free waypoint the next try waits a full
		// interval.
		if (free.Count == 0)
			return;
		Waypoint2 place = free [Random.Range (0, free.Count)];
		GameObject icon = Instantiate (giftIcon) as GameObject;
		icon.transform.parent = place.transform;
		icon.transform.localPosition = giftIcon.transform.localPosition;
		BonusBox box = place.gameObject.AddComponent<BonusBox> ();
		// Start runs after AddComponent returns, so setting isStatic here makes the waypoint get
		// withBonusBox.
		box.isStatic = false;
		boxes.Add (box);
		if (OnBoxCreation != null)
			OnBoxCreation (place.gameObject);
	}
}
