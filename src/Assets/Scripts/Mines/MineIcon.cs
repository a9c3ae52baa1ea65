/*
 * Controls the money icon over a mine. Each frame it picks a dark or normal material from the
 * mine's progress, shows a progress bar while producing, pulses the icon while ore waits and hides
 * it otherwise, moving objects between layers 0 and 8. Clicking the icon with a courier free
 * starts a pick-up mode shared with Baza and the level cursor; a release or later click over Baza
 * sends a courier through EndUtilityChargeGetting, and a click elsewhere cancels the mode. With no
 * courier free, a warning info panel appears and Update removes it after a timer; hovering shows
 * an ore info panel instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MineIcon : MonoBehaviour {

    				public Material transparentMat;
			public Material moneyIconMat;
			public Material moneyIconDarkMat;
    				public GameObject progressBar;
    				public GameObject okIcon;
    				private    GameObject infoPanGO;
		    public Transform infoPanPos;
		    private float infoPanTimer;
		    private float infoPanTime = 2f;
		    public float maxScale;
    				private float maxSize;
				private    float growStep;
    				private float origSize;
		    public float pulseCycleTime;
    				private bool isGrowing = true;

    				private LevelManager manager;
    				private Baza baza;
		    private Mine mine;
		    private float appearDisappearTime;
		    private DefHighlight defHighlight;
    				private bool mineBagClicked;
    				private bool hovered;
    				/// <summary>
    				/// Cleared by the click that starts pick-up mode and set by OnMouseUp, so
    				/// Update reacts only to a later click, not to the one that opened the mode.
    				/// </summary>
    				private bool mouseRealised = false;
    				private bool isIconOn;
    				private bool negativeInfoPan = false;
		    public float blinkRatio = 0.66f;
		    /// <summary>
		    /// Progress at or below this share keeps the bar shown without hovering: with 0.2,
		    /// progress 0.15 shows it, while 0.5 shows it only when pointed, selected or hovered.
		    /// </summary>
		    public float chargeRatio = 0.2f;

    				// Use this for initialization
    				void Start () {
        				manager = CommonActs.GetManager(this);
							mine = GetMine();
						AbstractWorkerAssignableBuilding building = transform.parent.GetComponent<AbstractWorkerAssignableBuilding>();
							defHighlight = building.GetComponent<DefHighlight>();
							if (mine == null || !defHighlight.IsSelected)
						gameObject.layer = 8;

						// animation preparing
						maxSize = transform.localScale.x * maxScale;
						// The step is halved, so one grow or shrink pass takes twice
						// pulseCycleTime.
						growStep = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
						origSize = transform.localScale.x;

						// get Baza
						baza = manager.BazaGO.GetComponent<Baza>();
						
						IconOff();

						progressBar.layer = 8;
						
						okIcon.layer = 8;
						appearDisappearTime = pulseCycleTime * 2;
				}
	
				// Update is called once per frame
				void Update () {
					// Without a Mine among the parents nothing below runs, including pick-up and
					// info-panel handling.
					if (mine == null)
						return;
					// choose proper icon color
					if (mine.mineProgress < 1 && mine.status != Mine.Status.waiting)
						renderer.material = moneyIconDarkMat;
					else
							renderer.material = moneyIconMat;

					if (manager.curMode == LevelManager.GameMode.def) {
							
							if (mine.showMineIcon && mine.status == Mine.Status.production) {
									
									okIcon.layer = 8;
									RestoreIcon();
									// With the collider off during production, the mouse callbacks
									// below cannot fire, so pick-up mode cannot start then.
									collider.enabled = false;
									
									float progress = mine.mineProgress;
									if (progress <= chargeRatio || defHighlight.IsPointed || defHighlight.IsSelected || hovered) {
											IconOn();
											progressBar.layer = 0;
											progressBar.renderer.material.SetFloat("_Progress", progress);
									}
									else {
											IconOff();
											progressBar.layer = 8;
									}
							}
							else if (mine.showMineIcon && (mine.status == Mine.Status.waiting || mine.oreChunksStoring > 0)) {
									
									progressBar.layer = 8;
									collider.enabled = true;
									
									IconOn();
									// okIcon on layer 0 means EndUtilityChargeGetting sent a
									// courier, so the icon stays at base size instead of pulsing.
									if (okIcon.layer == 8)
						AnimateIcon();
									else
						RestoreIcon();
							}
							else {
									okIcon.layer = 8;
									progressBar.layer = 8;
									IconOff();
							}
					}

					// Handles the click after pick-up mode started: over Baza it tries to send a
					// courier, elsewhere it cancels the mode and clears the cursor if it is still
					// the mine cursor.
					if (mineBagClicked && Input.GetMouseButtonDown(0) && mouseRealised) {
							if (baza.Hovered)
									EndUtilityChargeGetting();
							else {
									mineBagClicked = false;
									mine.showMineIcon = true;
									okIcon.layer = 8;
									if (manager.cursor.cursorType == Cursor.CursorTypes.mine) {

											// baza stops more resources searching
											baza.utilityChargeGetingStarted = false;
											manager.cursor.cursorType = Cursor.CursorTypes.none;
									}
							}
					}

		// remove all infopan menu from scene in 2 sec
		if (infoPanGO && (infoPanTimer > 0) && (infoPanTimer < infoPanTime)) {
				// The timer is above zero only while a warning panel counts down, since
				// OnMouseDown starts it at Time.deltaTime; neutral hover panels keep it at 0 and
				// are left to OnMouseExit.
				infoPanTimer += Time.deltaTime;
				if (negativeInfoPan) {

					gameObject.layer = 8;
				}
			}
		else if (infoPanGO && (infoPanTimer >= infoPanTime)) {
				Destroy(infoPanGO);
				infoPanTimer = 0;
			}

	}

		void AnimateIcon() {
								Vector3 scaleV = transform.localScale;
								if (isGrowing)
										transform.localScale = new Vector3(scaleV.x + growStep * Time.deltaTime, scaleV.x + growStep * Time.deltaTime, 1);
								else
										transform.localScale = new Vector3(scaleV.x - growStep * Time.deltaTime, scaleV.x - growStep * Time.deltaTime, 1);
						
								float maxSize = origSize * maxScale;
								if (isGrowing && scaleV.x >= maxSize) isGrowing = false;
						
								maxSize = origSize;
								if (!isGrowing && scaleV.x <= maxSize) isGrowing = true;
						}

		void RestoreIcon() {
								transform.localScale = new Vector3(origSize, origSize, 1);
						}

		void IconOn() {
								isIconOn = true;
								gameObject.layer = 0;
						}

		void IconOff() {
								isIconOn = false;
								gameObject.layer = 8;
								RestoreIcon();
						}

		Mine GetMine() {
								Mine h = null;
								// Walks from the parent upward and returns the first Mine, or null
								// after the root; the icon's own object is not checked.
								for (Transform t = transform.parent; h == null && t != null; h = t.GetComponent<Mine>(), t = t.transform.parent)
			;
								return h;
						}
	
		void OnMouseDown() {

								// try to call for some job to the courier
								List<GameObject> freeCouriers = baza.GetFreeCouriersGOList();
								// Either a free courier object or a positive couriersAvailable
								// count is enough to start pick-up.
								if (freeCouriers.Count > 0 || baza.couriersAvailable > 0) {

										if (manager.cursor.cursorType == Cursor.CursorTypes.mine)
						return;

										if (mine.status == Mine.Status.production)
						return;

										// A waiting mine can be picked from only while its
										// progress is exactly zero.
										if (mine.status == Mine.Status.waiting && mine.mineProgress != 0)
						return;

										if (mine.isCourerSended)
						return;

										// ok to display mine bag status
										mineBagClicked = true;
										// Update, OnMouseUp and EndUtilityChargeGetting read this
										// pick-up state, and the mine cursor also blocks a second
										// start through the check above.
										mouseRealised = false;
										manager.cursor.cursorType = Cursor.CursorTypes.mine;
										mine.showMineIcon = false;
										baza.utilityChargeGetingStarted = true;

                                        BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true);
								}
								// not enought resources to start
								else {

										// negative
										negativeInfoPan = true;

										// string on resources lack
										if (infoPanGO)
												Destroy(infoPanGO);
										infoPanGO = CommonActs.InstantiateInfoPan(transform, this.gameObject);
										baza.dialog.ShowMessageInfoPanel(0, 0, 0, 1, infoPanGO);
										// Starting at Time.deltaTime rather than 0 puts the timer
										// in Update's counting branch; once it reaches infoPanTime
										// (2 s) the panel is destroyed.
										infoPanTimer = Time.deltaTime;
								}
						}

		void EndUtilityChargeGetting() {

										// hide or leave mine icon
										if (mine.oreChunksStoring <= 0)
						return;

										// Only a successful send clears mineBagClicked and shows
										// okIcon; if it fails, mineBagClicked stays set while the
										// cursor and Baza flag are still reset below.
										if (baza.SendCourierToPickUp(mine.GetComponent<Waypoint2>())) {
												mine.isCourerSended = true;
												collider.enabled = false;

												mineBagClicked = false;
												okIcon.layer = 0;
										}
										mine.showMineIcon = true;

										// baza stops more resources searching
										baza.utilityChargeGetingStarted = false;
										manager.cursor.cursorType = Cursor.CursorTypes.none;
								}

		void OnMouseEnter() {
								hovered = true;

								// informer
								if (infoPanGO == null && infoPanPos != null) {

										// set neutral infopanel
										negativeInfoPan = false;

										// create
										infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, this.gameObject);
										infoPanGO.transform.parent = transform.parent;

										InfoPan iPC = infoPanGO.GetComponent<InfoPan>();
										if (iPC != null) {
												iPC.ore = mine.oreAmount;
												iPC.orePlus = true;
												iPC.couriers = 1;
												iPC.negative = false;
												iPC.Init(Convert.ToString(baza.dialog.BuildingNames["Ore_chunk"]), baza);
										}
										else {
												// Destroy takes effect at the end of the frame, so
												// infoPanGO.name can still be read for the log.
												Destroy(infoPanGO);
												Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
										}
								}
						}
	
		void OnMouseExit() {
								hovered = false;

										IconOff();

								if (infoPanGO != null) {
										InfoPan iPC = infoPanGO.GetComponent<InfoPan>();
										// Neutral panels go on exit; a warning panel stays until
										// its timer reaches infoPanTime, and then Update or this
										// exit removes it.
										if (!iPC.negative)
												Destroy(infoPanGO);
										else if (infoPanTimer >= infoPanTime) { // when warning display AFTER its timer runs out

												Destroy(infoPanGO);
												infoPanTimer = 0;
										}
								}
						}
			
		void OnMouseUp() {
								// Releasing over Baza after pressing on the icon sends the courier
								// at once; mouseRealised is set afterwards, so only the first
								// release counts.
								if (baza.Hovered && !mouseRealised)
										EndUtilityChargeGetting();
								mouseRealised = true;
						}

		void OnBecameVisible() {
        				// Both visibility callbacks put the layer back to what isIconOn says
        				// whenever the visibility no longer matches it.
        				if (!isIconOn) {
            				gameObject.layer = 8;
            				Debug.LogWarning("attempt of external layer change to visible in " + gameObject.name + ". Cancelled");
       						}
   					}

   		void OnBecameInvisible() {
        				if (isIconOn) {
            				gameObject.layer = 0;
            				Debug.LogWarning("attempt of external layer change to invisible in " + gameObject.name + ". Cancelled");
        				}
    				}
}
