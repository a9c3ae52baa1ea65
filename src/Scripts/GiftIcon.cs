/*
 * Pulses an icon while a gift waits at targetWp and the game is in default mode, and otherwise
 * keeps it on layer 8 at its original scale. The pulse works as in DeliveryIcon. Clicking asks
 * Baza to send a courier to targetWp.
 */
using UnityEngine;

public class GiftIcon : MonoBehaviour
{
	private float maxSize;
	private float growStep;
	private float origSize;
	public float maxScale = 1.2f;
	private bool isGrowing = true;
	public float pulseCycleTime = 0.6f;
	private LevelManager manager;
	
	public bool hasGift;
	public Waypoint2 targetWp;

	void Start ()
	{
		maxSize = transform.localScale.x * maxScale;
		// With scale 1, maxScale 1.2 and pulseCycleTime 0.6, growStep is 0.2 / 0.6 / 2 ≈ 0.17 per
		// second, about 1.2 seconds per half-pulse.
		growStep = (maxSize - transform.localScale.x) / pulseCycleTime / 2.0f;
		origSize = transform.localScale.x;
		manager = CommonActs.GetManager (this);
	}
	
	void Update ()
	{
		if (hasGift && manager.curMode == LevelManager.GameMode.def) {
			Show ();
		} else {
			Hide ();
		}
	}

	void OnMouseDown() {
		if (manager.BazaGO.GetComponent<Baza>().SendCourierToTakeGift(targetWp)) {
			// hasGift clears only when the courier request succeeds, so a refused request leaves
			// the icon pulsing.
			hasGift = false;
		}
	}

	public void Hide() {
		gameObject.layer = 8;
		RestoreIcon();
	}

	public void Show() {
		gameObject.layer = 0;
		AnimateIcon();
	}

	private void AnimateIcon() {
		Vector3 tScale = transform.localScale;

		if( isGrowing ) {
			transform.localScale = new Vector3( tScale.x + growStep * Time.deltaTime, tScale.x + growStep * Time.deltaTime, 0 );
		} else {
			transform.localScale = new Vector3( tScale.x - growStep * Time.deltaTime, tScale.x - growStep * Time.deltaTime, 0 );
		}
		float res = origSize * maxScale;

		if( isGrowing && tScale.x >= res ) {
			isGrowing = false;
		}
		res = origSize;
		if( !isGrowing && tScale.x <= res ) {
			isGrowing = true;
		}
	}

	void RestoreIcon() {
		transform.localScale = new Vector3( origSize, origSize, 1 );
	}
}
