/*
 * A gift box on a waypoint. Start marks the waypoint as holding a static or a generated box. When
 * a courier arrives, the box clears that mark, destroys its icon and itself, and returns the gold
 * amount the manager sets for its kind.
 */
using UnityEngine;

public class BonusBox : MonoBehaviour
{
	public bool isStatic = true; // поставлен на уровне, а не генератором
	private LevelManager manager;
	private GiftIcon giftIcon;

	void Start ()
	{
		manager = CommonActs.GetManager (this);
		giftIcon = GetComponentInChildren<GiftIcon> ();
		giftIcon.hasGift = true;
		giftIcon.targetWp = GetComponent<Waypoint2> ();
		giftIcon.targetWp.SetStatus (isStatic ? Waypoint2.WPStatuses.withStaticBonusBox : Waypoint2.WPStatuses.withBonusBox);
	}

	public int OnCourierArrived (Courier courier)
	{
		giftIcon.targetWp.SetStatus (Waypoint2.WPStatuses.defaultStatus);
		Destroy (giftIcon.gameObject);
		Destroy (this);
		return isStatic ? manager.bonusBoxStaticGoldAmount : manager.bonusBoxGoldAmount;
	}
}
