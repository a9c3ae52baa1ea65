/*
 * Shows an electricity-upgrade icon above a house and starts that upgrade when clicked. Update
 * runs in the default and dialog-pause modes. For a selected house it shows the icon when a ready
 * power plant is linked. For an unselected house it shows a waiting icon or a progress bar for an
 * ordered upgrade, or a transparent hint while a linked power plant is selected. The checkWay
 * coroutine sets wayClear once a second, and that value decides between the default and
 * inaccessible material. GetAlert receives notifications from the plants' DefHighlight components
 * and sets the hint flag. OnMouseDown sends workers through Baza, or shows a panel listing the
 * missing resources.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ElUpgradeIcon : AbstractHouseIcon
{
	private HouseStateSwitcher ss;
	private DeliveriesManager dm;
	public Material transparentMat;
	public float explainTransparency;
	public Transform infoPanPos;
	/// <summary>
	/// Panel shown on hover or after a failed click; a click-created panel is removed by the timer
	/// in Update.
	/// </summary>
	private GameObject infoPanGO;
	private bool hasPowerPlant = false;
	private bool cantBeClicked = false;
	/// <summary>
	/// Zero means no countdown; a failed click sets it to Time.deltaTime, and Update counts it up
	/// to infoPanTime seconds.
	/// </summary>
	private float infoPanTimer = 0;
	private float infoPanTime = 2;
	/// <summary>
	/// Set by GetAlert while a linked power plant is selected; it turns the hidden icon into a
	/// transparent hint.
	/// </summary>
	private bool showElIconTransparent = false;
	
	/// <summary>
	/// Records whether SwitchIconMat last applied defaultMat.
	/// </summary>
	private bool prevFrameDefMat = true;
	
	public virtual void Start ()
	{
		manager = CommonActs.GetManager (this);
		house = GetHouse ();
		if (house != null) {
						dm = house.GetComponent<DeliveriesManager> ();
				}
		ss = house.stateSwitcher;
		dm = house.GetComponent<DeliveriesManager> ();
		okIcon.layer = 8;
		// Example: with localScale.x 1, maxScale 1.2 and pulseCycleTime 1, maxSize is 1.2 and
		// growStep is (1.2 - 1) / 1 / 2 = 0.1.
		maxSize = transform.localScale.x * base.maxScale;
		growStep = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
		origSize = transform.localScale.x;
		IconOff ();
		defaultMat = renderer.material;
		// Registers the icon and each plant's DefHighlight with one another, so GetAlert hears the
		// plants' highlight changes and Notify reaches them.
		if (house.powerPlants.Count > 0) {
			foreach (PowerPlant powerPlant in house.powerPlants) {
				if (powerPlant != null) {
					DefHighlight pdh = powerPlant.GetComponent<DefHighlight>();
					if (pdh != null) {
						GiveSubscriptionTo(pdh);
						pdh.GiveSubscriptionTo(this);
					}
				}
			}
		}
	}
	
	void Update ()
	{
		progressBar.layer = 8;
		// The material is reset every frame, so the transparent and inaccessible materials below
		// last only for the frame that sets them.
		renderer.material = defaultMat;
		// Only a panel with a running countdown expires here; a hover panel has the timer at zero
		// and is left to OnMouseExit.
		if (infoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime) {
			infoPanTimer += Time.deltaTime;
		} else if (infoPanGO && infoPanTimer >= infoPanTime) {
			Destroy(infoPanGO);
			infoPanTimer = 0;
		}
		if (manager.curMode == LevelManager.GameMode.def || manager.curMode == LevelManager.GameMode.dialogPause) {
						if (house.highlight.IsSelected) {
								hasPowerPlant = false;
								// Null plants are removed in place, and i-- rechecks the entry
								// that shifts into the freed index; the scan stops at the first
								// ready plant.
								for (int i = 0; i < house.powerPlants.Count; i++) {
										PowerPlant pp = house.powerPlants [i];
										if (pp == null) {
												house.powerPlants.RemoveAt (i);
												i--;
										} else if (pp.status == PowerPlant.PowerPlantStatuses.ready) {
												hasPowerPlant = true;
												break;
										
										}
								}
                                if (hasPowerPlant) {
									if (house.status == House.HouseStates.simple || house.status == House.HouseStates.waterUpgraded) {
											// The icon stays hidden while the house has mail
											// waiting to be delivered.
											if (dm.status != DeliveriesManager.DeliveriesManagerStatuses.haveMail) {
												IconOn ();
												cantBeClicked = false;
											}
									}
								} else {
									IconOff();
								}
						} else {
								if (ss.orderedConstruction) {
										// Only orders toward an electricity upgrade count: simple
										// to elUpgraded, or waterUpgraded to fullyUpgraded, the
										// same targets that OnMouseDown configures.
										if ((ss.currentState == House.HouseStates.simple && ss.targetState == House.HouseStates.elUpgraded)
												|| (ss.currentState == House.HouseStates.waterUpgraded && ss.targetState == House.HouseStates.fullyUpgraded)) {
												// Before building starts the ok icon is shown;
												// during building the progress bar shows the
												// switcher's progress instead.
												if (!ss.IsConstructing) {
														okIcon.layer = 0;
														progressBar.layer = 8;
														IconOn ();
												} else {
														okIcon.layer = 8;
														IconOn ();
														progressBar.layer = 0;
														progressBar.renderer.material.SetFloat ("_Progress", house.stateSwitcher.GetConstructionProgress ());
												}
										} else if ((ss.currentState == House.HouseStates.broken)
                                                 || (ss.currentState == House.HouseStates.simple)
                                                 || (ss.currentState == House.HouseStates.waterUpgraded)
                                                 || (ss.currentState == House.HouseStates.unbuilt)) {
                                                if (showElIconTransparent) {
                                                        renderer.material = transparentMat;
                                                        Debug.Log("el transparent");
                                                        renderer.material.SetFloat("_Alpha", explainTransparency);
                                                        gameObject.layer = 0;
                                                } else {
                                                        IconOff();
												        progressBar.layer = 8;
                                                }
										} else {
												IconOff ();
												progressBar.layer = 8;
										}
								} else if (ss.currentState == House.HouseStates.simple
										|| ss.currentState == House.HouseStates.waterUpgraded
										|| ss.currentState == House.HouseStates.broken
										|| ss.currentState == House.HouseStates.unbuilt) {

                                        if (showElIconTransparent) {
                                                renderer.material = transparentMat;
                                                Debug.Log("el transparent");
                                                renderer.material.SetFloat("_Alpha", explainTransparency);
                                                gameObject.layer = 0;
                                        } else {
                                                IconOff();
								                progressBar.layer = 8;
                                        }
								} else {
										IconOff ();
										progressBar.layer = 8;
								}
						}
				}
		if (gameObject.layer == 0) {
			if (prevFrameDefMat != (!cantBeClicked && wayClear) || !prevFrameDefMat) {
                SwitchIconMat();
			}
		}
		
		if (!ss.orderedConstruction && !ss.IsConstructing) {
			Baza baza = manager.BazaGO.GetComponent<Baza>();
			if (!showElIconTransparent) {
					// Greys out the icon when any cost is unmet. Workers count both
					// workersAvailable and the free worker objects, so a price of 3 workers with 1
					// available and 1 free is unmet.
					if (manager.houseElUpgradeGoldPrice > baza.goldValue 
				    	|| manager.houseElUpgradeOrePrice > baza.oreValue 
				    	|| manager.houseElUpgradeWorkers > baza.workersAvailable + baza.GetFreeWorkersGOList().Count) {
						renderer.material = inaccessibleMat;
				}
			}
		}
	}
	
	void SwitchIconMat() {
		if (!cantBeClicked && wayClear) {
			renderer.material = defaultMat;
		} else {
			renderer.material = inaccessibleMat;
		}
		prevFrameDefMat = !cantBeClicked && wayClear;
	}
	
	protected override void IconOn ()
	{
		gameObject.layer = 0;
		// The started flag keeps checkWay to one coroutine, however often the icon is shown.
		if (!started) {
			started = true;
			StartCoroutine ("checkWay");
		}
	}
	
	protected override void IconOff ()
	{
		gameObject.layer = 8;
		RestoreIcon ();
	}
	
	void OnMouseDown ()
	{
		// hasPowerPlant is only refreshed while the house is selected, so clicks need a ready
		// plant found during selection.
		if (!ss.orderedConstruction && hasPowerPlant) {
			BaseAudioSystem.Instance.PlaySound (BaseAudioSystem.SoundSamples.Click);
			Baza baza = manager.BazaGO.GetComponent<Baza> ();
			if (house.status == House.HouseStates.simple || house.status == House.HouseStates.waterUpgraded) {
				
				// On success the target state is chosen from the current one; on failure the need
				// list is built for the message panel.
				if (baza.AssignWorkersToRepair (ss.thisWP,
				                                manager.houseElUpgradeWorkers,
				                                manager.houseElUpgradeOrePrice,
				                                manager.houseElUpgradeGoldPrice)) {
					if (house.status == House.HouseStates.simple) {
						ss.Config (House.HouseStates.elUpgraded);
					} else {
						ss.Config (House.HouseStates.fullyUpgraded);
					}
				} else {
					// The shortage panel is rebuilt only when a panel already exists, such as the
					// hover panel from OnMouseEnter.
					if (infoPanGO) {
						Destroy (infoPanGO);
						// Slots hold gold, ore and workers prices for unmet costs only; met costs
						// and the fourth slot stay zero.
						int[] needList = new int[4];
						infoPanGO = CommonActs.InstantiateInfoPan (infoPanPos, house.gameObject);

						if (manager.houseElUpgradeGoldPrice 
						    > baza.goldValue) {
							needList [0] = manager.houseElUpgradeGoldPrice;
						}
						if (manager.houseElUpgradeOrePrice 
								> baza.oreValue) {
							needList [1] = manager.houseElUpgradeOrePrice;
						}
						if (manager.houseElUpgradeWorkers 
						    > baza.workersAvailable + baza.GetFreeWorkersGOList ().Count) {
							needList [2] = manager.houseElUpgradeWorkers;
						}
						baza.dialog.ShowMessageInfoPanel (needList [0], needList [1], needList [2], needList [3], infoPanGO);
						infoPanTimer = Time.deltaTime;
					} 
				}
			}
		}
	}

	void OnMouseEnter() {
		hovered = true;
		if (manager.curMode == LevelManager.GameMode.def) {
			// The cost panel appears while no construction is ordered, or while the icon is
			// visible but blocked by cost or path.
			if (!ss.orderedConstruction || (gameObject.layer == 0 && (cantBeClicked || !wayClear))) {
				if (infoPanGO == null && (infoPanPos != null)) {
					infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, base.gameObject);
					
					InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
					Baza baza = manager.BazaGO.GetComponent<Baza>();
					if (infoPan != null) {
						if (house.status == House.HouseStates.simple
						    || house.status == House.HouseStates.waterUpgraded) {
							infoPan.gold = manager.houseElUpgradeGoldPrice;
							infoPan.goldPlus = false;
							infoPan.ore = manager.houseElUpgradeOrePrice;
							infoPan.orePlus = false;
							infoPan.workers = manager.houseElUpgradeWorkers;
						}
						infoPan.negative = false;
						infoPan.Init(Convert.ToString(baza.dialog.BuildingNames["Electricity"]), baza);
					} else {
						Destroy(infoPanGO);
						Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
					}
				}
			}
		}
		// Without a ready plant, hovering notifies the subscribed plant highlights.
		if (!hasPowerPlant) {
			Notify();
		}
	}
	
	void OnMouseExit () {
		hovered = false;
		if (infoPanGO != null) {
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
			// Ordinary panels close on exit; a panel marked negative stays until its countdown
			// reaches infoPanTime.
			if (!infoPan.negative) {
				Destroy(infoPanGO);
			} else {
				if (infoPanTimer >= infoPanTime) {
					Destroy(infoPanGO);
					infoPanTimer = 0;
				}
			}
		}
		Notify ();
	}
	
	override protected IEnumerator checkWay() {
		Transform WPtransform = transform.parent;
		// Climbs from the parent to the nearest ancestor carrying a Waypoint2, stopping at the
		// root if none has one.
		while (WPtransform.transform.parent != null 
		       && WPtransform.GetComponent<Waypoint2>() == null) {
			WPtransform = WPtransform.transform.parent;
		}
		while (true) {
			
			// Rechecks the route from the base's waypoint to the house each second; any blocking
			// waypoint clears wayClear.
			List<Waypoint2> blocks = CommonActs.CheckWayIsPassable (
			CommonActs.makeWay (manager.BazaGO.GetComponent<Waypoint2> (), WPtransform.GetComponent<Waypoint2> ()));
			if (blocks.Count > 0) {
				wayClear = false;
			} else {
				wayClear = true;
			}
			yield return new WaitForSeconds (1);
		}
	}
	
	#region implemented abstract members of Observer
	
	public override void GetAlert (Observer sourse)
	{
		// The flag is recomputed on each alert, so it turns off as soon as the source plant is
		// deselected.
		showElIconTransparent = false;
		DefHighlight dh = sourse.GetComponent<DefHighlight>();
		if (dh.IsSelected && sourse.GetComponent<PowerPlant>()) {
			showElIconTransparent = true;
		}
		
	}
	
	#endregion
}
