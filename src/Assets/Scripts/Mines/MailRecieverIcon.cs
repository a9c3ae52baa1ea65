/*
 * Drives the mail-receiver icon on a house that has a delivery manager. Each frame it reads the
 * manager's status and the house highlight, moves the icon and its okIcon between layers 0 and 8,
 * and then holds the icon at full size, pulses it or restores its start size. Start must run
 * first, because it finds the manager and house among the parents and records the base scale the
 * animation works from. Mail is received either by clicking the icon or through OrderDelivery.
 */
using UnityEngine;

public class MailRecieverIcon : MonoBehaviour {
												LevelManager manager;
												DeliveriesManager deliveriesManager;
												House house;
		public 					GameObject okIcon;

		public 					float maxScale 								=	1.5f;
												float maxSize;
												float growStepPerSec;
												float origSize;
	private 			bool 						isGrowing 										= true;
		public 					float pulseCycleTime						= 0.6f;

		public 					bool 						isHovered											= true;
												DefHighlight 		highlight;
		/// <summary>
		/// Starts true, so until the first OnMouseExit the pointer counts as over the icon for
		/// OrderDelivery.
		/// </summary>
		public 					bool 						isMouseOver										= true;
												MailDeliveryIcon mailDeliveryIcon;

		// Use this for initialization
		void Start() {
				manager = CommonActs.GetManager(this);
				okIcon.layer = 8;
				deliveriesManager = GetDeliveriesManager();
				house = GetHouse();

				highlight = house.GetComponent<DefHighlight>();
				if (deliveriesManager == null || deliveriesManager.enabled == false)
			gameObject.layer = 8;

				// animation preparing
				maxSize = transform.localScale.x * maxScale;
				// Scale gained per second while pulsing: with scale 1, maxScale 1.5 and
				// pulseCycleTime 0.6 this is 0.5 / 0.6 / 2 ≈ 0.42, so each grow or shrink pass
				// takes about 1.2 s, twice pulseCycleTime.
				growStepPerSec = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
				origSize = transform.localScale.x;
		}
	
		// Update is called once per frame
		void Update() {
								if (manager.curMode == LevelManager.GameMode.def && deliveriesManager != null) {
										if ((deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.needMail) && mailDeliveryIcon == null && deliveriesManager.senderDM != null)
												mailDeliveryIcon = deliveriesManager.senderDM.GetComponentInChildren<MailDeliveryIcon>();
										if (deliveriesManager.status != DeliveriesManager.DeliveriesManagerStatuses.needMail)
												mailDeliveryIcon = null;
										// The icon is shown only once mail is needed and either
										// the sender was clicked or a courier is already sent;
										// under the pointer it sits at full size, with a courier
										// sent it also shows okIcon, otherwise it pulses.
										if (deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.needMail && (deliveriesManager.isMailSenderClicked || deliveriesManager.MailCourierSend)) {
												gameObject.layer = 0;

												if (highlight.IsPointed)
														MaxIcon();
												else if (deliveriesManager.MailCourierSend) {
														MaxIcon();
														okIcon.layer = 0;
												}
												else {
														animateIcon();
														okIcon.layer = 8;
												}
										}
										else {
												gameObject.layer = 8;
												okIcon.layer = 8;
												restoreIcon();
										}
								}
								else {
										gameObject.layer = 8;
										okIcon.layer = 8;
										restoreIcon();
								}
						}

		public void OrderDelivery() {
								// All five conditions must hold; the left button must already be
								// up, and mailDeliveryIcon is the icon Update caches while mail is
								// needed.
								if (isMouseOver && deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.needMail && deliveriesManager.isMailSenderClicked && !Input.GetMouseButton(0) && !mailDeliveryIcon.mouseReleased)
										deliveriesManager.ReceiveMail();
						}

		DeliveriesManager GetDeliveriesManager() {
								if (house != null)
										return house.GetComponent<DeliveriesManager>();
								else {
										DeliveriesManager dM = null;
										// Checks the parent first, then each ancestor up to the
										// root, and stops at the first one holding a
										// DeliveriesManager; the icon's own object is not checked.
										for (Transform t = transform.parent; dM == null && t != null; dM = t.GetComponent<DeliveriesManager>(), t = t.transform.parent)
										;
										return dM;
								}
						}
		
		House GetHouse() {
								if (deliveriesManager != null)
										return deliveriesManager.GetComponent<House>();
								else {
										House hS = null;
										for (Transform t = transform.parent; hS == null && t != null; hS = t.GetComponent<House>(), t = t.transform.parent)
			;
										return hS;
								}
						}

		void animateIcon() {
								Vector3 scaleV = transform.localScale;
								if (isGrowing)
										transform.localScale = new Vector3(scaleV.x + growStepPerSec * Time.deltaTime, scaleV.x + growStepPerSec * Time.deltaTime, 1);
								else
										transform.localScale = new Vector3(scaleV.x - growStepPerSec * Time.deltaTime, scaleV.x - growStepPerSec * Time.deltaTime, 1);
						
								float maxSize = origSize * maxScale;
								// Bounds are tested against the scale read before this frame's
								// step, so the size can pass either bound by up to one step before
								// the direction flips.
								if (isGrowing && scaleV.x >= maxSize) isGrowing = false;
						
								maxSize = origSize;
								if (!isGrowing && scaleV.x <= maxSize) isGrowing = true;
						}

		void OnMouseDown() {

										// a resource mail issue on its way. Send it
										if (deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.needMail && deliveriesManager.isMailSenderClicked)
												deliveriesManager.ReceiveMail();
								}

		void MaxIcon() {
								transform.localScale = new Vector3(origSize * maxScale, origSize * maxScale, 1);
						}

		void restoreIcon() {
								transform.localScale = new Vector3(origSize, origSize, 1);
						}

		void OnMouseEnter() {
								isMouseOver = true;
						}

		void OnMouseExit() {
								isMouseOver = false;
						}
}
