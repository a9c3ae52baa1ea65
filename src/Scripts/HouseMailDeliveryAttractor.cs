/*
 * Shows an attention icon when the house has mail to send and nothing else is handling it. The
 * house and its DeliveriesManager are found once in Start, by walking up the parent chain, and
 * checked every frame.
 */
using UnityEngine;

public class HouseMailDeliveryAttractor : AbstractAttentionIcon
{
	private House house;
	private DeliveriesManager deliveriesManager;

	
	protected override void Start ()
	{
		base.Start ();
		house = GetHouse ();
		deliveriesManager = GetDeliveriesManager ();
	}
	
	protected override void Update ()
	{
        // The receiver must exist and not already have a mail courier sent, the sender must not be
        // clicked, and the house must be unselected and neither broken nor unbuilt.
        if (deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.haveMail
            && !house.highlight.IsSelected
            && house.status != House.HouseStates.broken
            && house.status != House.HouseStates.unbuilt
            && !deliveriesManager.isMailSenderClicked
            && deliveriesManager.recieverDM != null
            && !deliveriesManager.recieverDM.MailCourierSend) {
			gameObject.layer = 0;
		} else {
			gameObject.layer = 8;
		}
		base.Update ();
	}
	
	/// <summary>
	/// Uses the house when known; otherwise it returns the nearest ancestor's DeliveriesManager, or
	/// null.
	/// </summary>
	DeliveriesManager GetDeliveriesManager() {
		if (house != null) {
			return house.GetComponent<DeliveriesManager>();			
		}
		else {
			DeliveriesManager dm = null;
			Transform targTransform = transform.parent;
			while (dm == null && targTransform != null) {
				dm = targTransform.GetComponent<DeliveriesManager>();
				targTransform = targTransform.transform.parent;
			}
			return dm;
		}
	}
	
	House GetHouse() {
		// Start calls this before deliveriesManager is set, so there the parent walk is always
		// taken.
		if (deliveriesManager != null) {
			return deliveriesManager.GetComponent<House>();
		} else {
			House hs = null;
			Transform targTransform = transform.parent;
			while (hs == null && targTransform != null) {
				hs = targTransform.GetComponent<House>();
				targTransform = targTransform.transform.parent;
			}
			return hs;
		}
	}
}
