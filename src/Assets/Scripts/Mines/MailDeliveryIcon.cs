/*
 * Shows and drives the mail-sender icon above a house. Each frame it checks the house's selection,
 * the delivery manager's state and the receiver, then either makes the icon live on layer 0 and
 * pulses it, or resets it and parks it on layer 8. A press starts a delivery when the base has
 * couriers: it switches the cursor and flags both the sender and receiver managers. The release
 * then hands mail to a hovered receiver, asks the receiver icon to order delivery, or cancels.
 * Hover shows an income panel, and a failed press shows a warning panel that Update removes after
 * infoPanTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MailDeliveryIcon : MonoBehaviour {
												LevelManager manager;
												DeliveriesManager deliveriesManager;
												House house;
		public 					Material transparent;
												Material defMat;

		/// <summary>
		/// Peak scale as a multiple of the starting x scale, so 1.28 lets the icon pulse up to 28%
		/// larger.
		/// </summary>
		public 					float maxScale 								= 1.28f;
												float maxSize;
												float growStepPerSec;
												float origSize;
	private 			bool 						isGrowing 										= true;
		public 					float 					pulseCycleTime 								= 4f;
		/// <summary>
		/// Set when a press starts a delivery and cleared by cancelDelivery; while it is set the
		/// icon stops pulsing and no hover panel is created.
		/// </summary>
		public 					bool 						ordered;
												float 					infoPanTime										= 2f;
											 /// <summary>
											 /// Zero means no countdown, so hover panels stay until
											 /// the mouse leaves; a positive value counts seconds
											 /// since a warning panel appeared, and Update destroys
											 /// that panel once it reaches infoPanTime.
											 /// </summary>
											 float 					infoPanTimer;
												bool						hovered;

		public					Transform		infoPanPos;
												GameObject 					infoPanGO;

		// Use this for initialization
		void Start() {
								// Kept so OnMouseExit can put back the material that OnMouseDown
								// swaps for the transparent one.
								defMat = renderer.material;
								manager = CommonActs.GetManager(this);
								// house is still null at this point, so the delivery manager is
								// found by walking up the parents; GetHouse then takes the House
								// from that same object.
								deliveriesManager = GetDeliveriesManager();
								house = GetHouse();
								gameObject.layer = 8;

								// animation preparing
								maxSize = transform.localScale.x * maxScale;
								// Example: an x scale of 1 with maxScale 1.28 gives maxSize 1.28
								// and a step of 0.28 / 4 / 2 = 0.035 per second, so one grow or
								// shrink half takes 8 seconds.
								growStepPerSec = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
								origSize = transform.localScale.x;
						}
		
		// Update is called once per frame
		void Update() {

								// delete infopanel
								if (infoPanGO && (infoPanTimer > 0) && (infoPanTimer < infoPanTime))
										infoPanTimer += Time.deltaTime;
								else if (infoPanGO && (infoPanTimer >= infoPanTime)) {
										Destroy(infoPanGO);
										infoPanTimer = 0;
								}
						
								// Visibility is recomputed only in the default game mode; in other
								// modes the icon keeps its last layer and scale.
								if (manager.curMode == LevelManager.GameMode.def) {
										if ((house.highlight.IsSelected || (ordered && hovered)) && deliveriesManager.ReadyToMail && deliveriesManager.status == DeliveriesManager.DeliveriesManagerStatuses.haveMail && deliveriesManager.recieverDM != null && !deliveriesManager.recieverDM.MailCourierSend
												&& (house.status == House.HouseStates.simple || house.status == House.HouseStates.elUpgraded || house.status == House.HouseStates.fullyUpgraded || house.status == House.HouseStates.waterUpgraded)) {
												// While ordered, the icon stays live but is held at
												// the size restoreIcon gave it instead of pulsing.
												gameObject.layer = 0;
												if (!ordered)
														animateIcon();
										}
										else {
												// Any failed condition snaps the scale back, so the
												// next pulse starts from origSize.
												restoreIcon();
												gameObject.layer = 8;
										}
								}

								// cancel delivery order if mouse released
								if (deliveriesManager.isMailSenderClicked && Input.GetMouseButton(0) && mouseReleased)
										cancelDelivery();
				}

		/// <summary>
		/// Clears the click flags on both the sender and receiver managers, frees this sender and
		/// drops the mail cursor; when there is no receiver it does nothing.
		/// </summary>
		void cancelDelivery() {

								if (deliveriesManager.recieverDM != null) {
										// deactivate both senderDM and recieverDM
										deliveriesManager.isMailSenderClicked = false;
										deliveriesManager.recieverDM.isMailSenderClicked = false;
										DefHighlight defHighlight = deliveriesManager.recieverDM.GetComponent<DefHighlight>();

										// free senderDM
										ordered = false;

										// restore UI
										if (manager.cursor.cursorType == Cursor.CursorTypes.mailIcon)
												manager.cursor.cursorType = Cursor.CursorTypes.none;
								}
						}

		DeliveriesManager GetDeliveriesManager() {
								if (house != null)
										return house.GetComponent<DeliveriesManager>();
								else {
										DeliveriesManager dM = null;
										// The walk starts at the parent, not this object, and
										// climbs until a DeliveriesManager is found; it returns
										// null once the root is passed.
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
								// The direction flips test the scale from before this frame's
								// step, so the icon can pass maxSize or origSize by one step
								// before it turns.
								if (isGrowing && scaleV.x >= maxSize)
										isGrowing = false;
						
								maxSize = origSize;
								if (!isGrowing && scaleV.x <= maxSize)
										isGrowing = true;
						}
		
		void restoreIcon() {
								transform.localScale = new Vector3(origSize, origSize, 1);
						}

		// sender CLICK
		// sender CLICK

		public bool mouseReleased 							= true;

		void OnMouseDown() {

								Baza baza = manager.BazaGO.GetComponent<Baza>();

								List<GameObject> freeCouriers = baza.GetFreeCouriersGOList();

								// A delivery can start if the base has either a free courier
								// object or a positive courier count.
								if (freeCouriers.Count > 0 || baza.couriersAvailable > 0) {

										// begin mails dilivering proces
										mouseReleased = false;
										// Both managers are flagged so the receiver side knows a
										// drag from this sender is under way, and mouseReleased
										// false records that the press began on this icon.
										manager.cursor.cursorType = Cursor.CursorTypes.mailIcon;
										deliveriesManager.isMailSenderClicked = true;
										deliveriesManager.recieverDM.isMailSenderClicked = true;
										DefHighlight defHighlight = deliveriesManager.recieverDM.GetComponent<DefHighlight>();
										ordered = true;
										restoreIcon();
										if (infoPanGO != null)
												Destroy(infoPanGO);
								}
								else {

										// string on resources lack
										if (infoPanGO)
												Destroy(infoPanGO);
										// Reached only when no courier is free; the warning panel
										// is attached to the house and timed so that Update
										// removes it.
										infoPanGO = CommonActs.InstantiateInfoPan(transform, house.gameObject);
										if (baza.couriersAvailable + baza.GetFreeCouriersGOList().Count < 1)
												baza.dialog.ShowMessageInfoPanel(0, 0, 0, 1, infoPanGO);
										else {
												InfoPan iPC = infoPanGO.GetComponent<InfoPan>();
												iPC.negative = true;
												iPC.Init(Convert.ToString(baza.dialog.InfopanelLabels["blocked_way"]), manager.BazaGO.GetComponent<Baza>());
										}
										// A positive start value arms the countdown in Update.
										infoPanTimer = Time.deltaTime;
								}

								// texture to transparent to see through button texture
								renderer.material = transparent;
						}

		// sender CLICK RELEASED
		// sender CLICK RELEASED

		void OnMouseUp() {

								// place is free - forced attempt to deliver
								if (ordered && deliveriesManager.recieverDM.Hovered)
										deliveriesManager.recieverDM.ReceiveMail();

								else if (!hovered && !mouseReleased) {
										// This branch runs when the button is released away from
										// this icon after pressing on it: if the pointer is not
										// over the receiver icon the delivery is cancelled,
										// otherwise the receiver icon orders it.
										MailRecieverIcon mRI = deliveriesManager.recieverDM.gameObject.GetComponentInChildren<MailRecieverIcon>();
										if (mRI && !mRI.isMouseOver)
												cancelDelivery();
										else
												mRI.OrderDelivery();
								}

								mouseReleased = true;
						}

		// sender MOUSE ENGAGED
		// sender MOUSE ENGAGED

		void OnMouseOver() {

								hovered = true;

				if (!ordered && infoPanGO == null && infoPanPos != null) {

										// The hover panel shows the mail rate as income and one
										// courier needed; it is parented to the house and left
										// untimed, so OnMouseExit removes it.
										infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, this.gameObject);
										infoPanGO.transform.parent = house.transform;

										InfoPan iPC = infoPanGO.GetComponent<InfoPan>();
										Baza baza = manager.BazaGO.GetComponent<Baza>();

										if (iPC != null) {
												iPC.gold = manager.defaultdeliveryMailRate;
												iPC.goldPlus = true;
												iPC.couriers = 1;
												iPC.negative = false;
												iPC.Init(Convert.ToString(baza.dialog.BuildingNames["Mail"]), baza);

										}
										else {
												Destroy(infoPanGO);
												Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
										}
								}

						}

		// sender MOUSE DEAPART
		// sender MOUSE DEAPART

		void OnMouseExit() {

								hovered = false;

								if (infoPanGO != null) {
										InfoPan iPC = infoPanGO.GetComponent<InfoPan>();
										// Hover panels close at once, but warning panels stay
										// until their countdown finishes.
										if (!iPC.negative)
												Destroy(infoPanGO);
										else if (infoPanTimer >= infoPanTime) { // when warning display AFTER its timer runs out

												Destroy(infoPanGO);
												infoPanTimer = 0;
										}
								}

								// Undoes the transparent material set in OnMouseDown.
								renderer.material = defMat;
						}
}
