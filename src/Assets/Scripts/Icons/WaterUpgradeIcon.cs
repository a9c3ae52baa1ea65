/*
 * Drives a pulsing icon above a house that lets the player order a water upgrade once the house
 * has a ready water tank. Start caches the house, its state switcher and deliveries manager, and
 * pairs the icon with each tank's highlight. Update then picks each frame between hidden,
 * clickable, transparent-preview, progress-bar and okIcon display, and tints the icon by path and
 * resource checks. OnMouseDown spends resources through the base and configures the target state,
 * or opens a shortfall panel that Update removes after infoPanTime seconds. checkWay, started from
 * IconOn, refreshes wayClear once a second.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WaterUpgradeIcon : AbstractHouseIcon
{
		private HouseStateSwitcher ss;
		protected DeliveriesManager dm;
		public Material transparentMat = null;
		public float explainTransparency;
		private bool showWaterIconTransparent;

		public Transform infoPanPos;
		private GameObject infoPanGO;
	
		protected bool cantBeClicked;

		/// <summary>
		/// Seconds a shortfall panel stays up; infoPanTimer counts up from a small positive value,
		/// and 0 means no countdown is running.
		/// </summary>
		private float infoPanTime = 2f;
		private float infoPanTimer;

		protected bool hasWaterTank;
		
		/// <summary>
		/// Whether the last SwitchIconMat call applied defaultMat; Update compares it with the
		/// current clickability to decide whether to switch again.
		/// </summary>
		private bool prevFrameDefMat = true;
		
	#region Main methods

		void Start()
		{
			manager = CommonActs.GetManager (this);
			house = GetHouse ();
			ss = house.stateSwitcher;
			dm = house.GetComponent<DeliveriesManager> ();
	
			okIcon.layer = LayerMask.NameToLayer ("def");
			maxSize = transform.localScale.x * maxScale;
			// growStep spreads the size gain over half of pulseCycleTime: scale 1, maxScale 1.2
			// and pulseCycleTime 1 give maxSize 1.2 and growStep 0.1.
			growStep = (maxSize - transform.localScale.x) / pulseCycleTime / 2;
			origSize = transform.localScale.x;
			
			IconOff ();
			// The collider stays off until Update finds a ready tank, so the icon can't be clicked
			// before then.
			collider.enabled = false;
			defaultMat = renderer.material;

	
			// Mutual subscription with each tank's highlight lets GetAlert react to tank
			// selection; null tanks and tanks without DefHighlight are skipped.
			if (house.waterTanks.Count > 0) 
			{
				foreach (WaterTank water in house.waterTanks) 
				{
					if (water != null) 
					{
						DefHighlight waterHighlight = water.GetComponent<DefHighlight> ();

						if (waterHighlight != null) 
						{
							this.GiveSubscriptionTo (waterHighlight);
							waterHighlight.GiveSubscriptionTo (this);
						}
					}
				}
			}
		}
		
	
		void Update ()
		{
			// Enables clicks once a ready tank has been found and the house is neither broken nor
			// unbuilt; no shown code turns the collider off again.
			if (collider.enabled == false && hasWaterTank && house.status != House.HouseStates.broken &&
					house.status != House.HouseStates.unbuilt) 
			{
				collider.enabled = true;
			}
			
			// The progress bar layer and the material are reset every frame, and the branches
			// below reapply what the current state needs.
			progressBar.layer = LayerMask.NameToLayer ("def");
			renderer.material = defaultMat;
			
			
			
			// Only a panel with a running timer, armed by OnMouseDown, ages here; hover panels
			// keep a zero timer and are removed by OnMouseExit instead.
			if (infoPanGO != null && infoPanTimer > 0 && infoPanTimer < infoPanTime)
			{
				infoPanTimer += Time.deltaTime;
			}
			else
			if (infoPanGO != null && infoPanTimer >= infoPanTime)
			{
				Destroy (infoPanGO);
				infoPanTimer = 0;
			}
			
			if (manager.curMode == LevelManager.GameMode.def || manager.curMode == LevelManager.GameMode.dialogPause) 
			{
				if (house.highlight.IsSelected &&
					(house.highlight.IsSpecialHighlight || 
					(house.status != House.HouseStates.broken && house.status != House.HouseStates.unbuilt))) 
				{
					// Null tanks are removed in place, and i-- keeps the next tank from being
					// skipped after the list shifts; the scan stops at the first ready tank.
					for (int i = 0; i < house.waterTanks.Count; i++) 
					{
						WaterTank water = house.waterTanks[i];

						if (water == null){
							house.waterTanks.RemoveAt(i);
							i--;
						}
						
						else
						if (water.status == WaterTank.WaterTankStatuses.ready) {
							hasWaterTank = true;
							break;
						}
					}
					
					OnIconIfHasTank();
				}
				else
				if (ss.orderedConstruction &&
						((ss.currentState == House.HouseStates.elUpgraded && 
						  ss.targetState == House.HouseStates.fullyUpgraded) || 
						(ss.currentState == House.HouseStates.simple && 
						ss.targetState == House.HouseStates.waterUpgraded))) 
				{
					// Reached for an ordered upgrade from simple or elUpgraded: while building,
					// the progress bar shows GetConstructionProgress, and before building starts
					// okIcon is shown instead.
					if (ss.IsConstructing) 
					{
						okIcon.layer = LayerMask.NameToLayer ("def");
						IconOn ();
						RestoreIcon ();
						progressBar.layer = LayerMask.NameToLayer ("Default");
						progressBar.renderer.material.SetFloat 
								("_Progress", house.stateSwitcher.GetConstructionProgress ());
					} 
					else
					{
						okIcon.layer = LayerMask.NameToLayer ("Default");
						progressBar.layer = LayerMask.NameToLayer ("def");
						gameObject.layer = LayerMask.NameToLayer ("Default");
						RestoreIcon ();
					}
				}
				else
				if (ss.currentState == House.HouseStates.simple ||
						ss.currentState == House.HouseStates.elUpgraded ||
						ss.currentState == House.HouseStates.unbuilt ||
						ss.currentState == House.HouseStates.broken) 
				{
					// GetAlert sets showWaterIconTransparent while a water tank is selected; the
					// icon then shows as a see-through preview at explainTransparency alpha.
					if (showWaterIconTransparent)
					{
						renderer.material = transparentMat;
						renderer.material.SetFloat ("_Alpha", explainTransparency);
						gameObject.layer = LayerMask.NameToLayer ("Default");
						//icon layer must be default for masks correct work
					}
					else
					{
						IconOff ();
					}
				}
				else
				{
					IconOff ();
				}
			}
			else
			{
				IconOff();
			}

			// Because Update resets the material to defaultMat every frame, the inaccessible
			// material has to be reapplied each frame, hence the !prevFrameDefMat term; only a
			// steady clickable state skips SwitchIconMat.
			if (gameObject.layer == LayerMask.NameToLayer ("Default"))
			{
				if (prevFrameDefMat != (!cantBeClicked && wayClear) || !prevFrameDefMat)
				{
					SwitchIconMat();
				}
			}
			
			
			// Runs last so a shortfall overrides the material chosen above. Workers count as
			// workersAvailable plus free workers: needing 3 with 1 available and 1 free gives 3 >
			// 2, so the icon turns inaccessible.
			if (ss.IsConstructing == false && ss.orderedConstruction == false)
			{
				Baza baza = manager.BazaGO.GetComponent<Baza> ();
				
				if (showWaterIconTransparent == false)
				{
					if (manager.houseWaterUpgradeGoldPrice > baza.goldValue ||
						manager.houseWaterUpgradeOrePrice > baza.oreValue ||
						manager.houseWaterUpgradeWorkers > 
								baza.workersAvailable + baza.GetFreeWorkersGOList ().Count) 
					{
						renderer.material = inaccessibleMat;
					}
				}
			}
		}
	#endregion
		
		#region Specific methods

		/// <summary>
		/// Picks defaultMat when the icon is clickable and the path from the base is clear,
		/// otherwise inaccessibleMat, and records the choice for the next frame's comparison in
		/// Update.
		/// </summary>
		private void SwitchIconMat ()
		{
			if  (!cantBeClicked && wayClear)
			{
				renderer.material = defaultMat;
			}
			else
			{
				renderer.material = inaccessibleMat;
			}
			prevFrameDefMat = !cantBeClicked && wayClear;
		}
		
		void OnMouseDown ()
		{
			// Ignored while an upgrade is already ordered or before a ready tank was found.
			if (ss.orderedConstruction == false && hasWaterTank)
			{
				BaseAudioSystem.Instance.PlaySound 
						(BaseAudioSystem.SoundSamples.Click);
				Baza pl = manager.BazaGO.GetComponent<Baza>();

				// When the base accepts the workers and resources, the target follows the current
				// status: elUpgraded goes to fullyUpgraded and simple to waterUpgraded; other
				// statuses order nothing.
				if (pl.AssignWorkersToRepair 
						(ss.thisWP, manager.houseWaterUpgradeWorkers, 
								manager.houseWaterUpgradeOrePrice, manager.houseWaterUpgradeGoldPrice))
				{
					if (house.status == House.HouseStates.elUpgraded)
					{
						ss.Config (House.HouseStates.fullyUpgraded);
					}
					else
					if (house.status == House.HouseStates.simple)
					{
						ss.Config (House.HouseStates.waterUpgraded);
					}
				}
				else
				{
					if (infoPanGO) 
					{
						Destroy (infoPanGO);
					}
					
					// Slots hold the gold, ore and worker shortfalls; a slot stays 0 when that
					// resource suffices, and the fourth slot is always 0.
					int[] Price = new int[4];
					infoPanGO = CommonActs.InstantiateInfoPan 
							(transform, house.gameObject);
					
					if (manager.houseWaterUpgradeGoldPrice > pl.goldValue) 
					{
						Price[0] = manager.houseWaterUpgradeGoldPrice;
					}

					if (manager.houseWaterUpgradeOrePrice > pl.oreValue) 
					{
						Price[1] = manager.houseWaterUpgradeOrePrice;
					}

					if (manager.houseWaterUpgradeWorkers > pl.workersAvailable + 
							pl.GetFreeWorkersGOList().Count) 
					{
						Price[2] = manager.houseWaterUpgradeWorkers;
					}
					
					pl.dialog.ShowMessageInfoPanel (Price[0], Price[1], Price[2], Price[3], infoPanGO);
					// A positive start value arms the countdown in Update, which removes the panel
					// after about infoPanTime seconds.
					infoPanTimer = Time.deltaTime;
				}
			}
		}
		
		void OnMouseEnter ()
		{
			hovered = true;
		
			if (manager.curMode == LevelManager.GameMode.def) 
			{
				// The price panel opens when no upgrade is ordered, or when the visible icon is
				// blocked by cantBeClicked or by a blocked path.
				if (ss.orderedConstruction == false ||
						(gameObject.layer == LayerMask.NameToLayer ("Default") && 
						 (cantBeClicked || !wayClear))) 
				{
					if (infoPanGO == null && infoPanPos != null) 
					{
						infoPanGO = CommonActs.InstantiateInfoPan
								(infoPanPos, gameObject);
						InfoPan info = infoPanGO.GetComponent <InfoPan>();
						Baza pl = manager.BazaGO.GetComponent<Baza>();
						
						if (info != null) {
							info.gold = manager.houseWaterUpgradeGoldPrice;
							info.goldPlus = false;
							info.ore = manager.houseWaterUpgradeOrePrice;
							info.orePlus = false;
							info.workers = manager.houseWaterUpgradeWorkers;
							info.negative = false;
							info.Init (
									Convert.ToString(pl.dialog.BuildingNames["Water"]), 
									pl);
						}
						else 
						{
							// Destroy takes effect at the end of the frame, so infoPanGO.name can
							// still be read for the log message.
							Destroy (infoPanGO);
							Debug.LogError ("cannot get InfoPanIcon component from " + infoPanGO.name + 
									" for " + gameObject.name);
						}
					}
				}
			}
			
			if (!hasWaterTank)
			{
				Notify();
			}
		}
		
		void OnMouseExit ()
		{
			hovered = false;
		
			if (infoPanGO != null) 
			{
				InfoPan info = infoPanGO.GetComponent <InfoPan>();
				// Panels with negative cleared, as OnMouseEnter makes them, go at once; the others
				// stay until their timer reaches infoPanTime.
				if (!info.negative) { 
					Destroy (infoPanGO); 
				}
				else
				if (infoPanTimer >= infoPanTime)
				{
					Destroy (infoPanGO);
					infoPanTimer = 0;
				}
			}
			
			Notify();
		}

		protected override void IconOn ()
		{
			gameObject.layer = LayerMask.NameToLayer ("Default");
			
			// started keeps to a single checkWay coroutine however often IconOn is called.
			if (!started)
			{
				started = true;
				StartCoroutine("checkWay");
			}
		}
		
		protected override void IconOff ()
		{
			gameObject.layer = LayerMask.NameToLayer ("def");
			RestoreIcon ();
		}

		protected override IEnumerator checkWay ()
		{
			// Climbs to the nearest ancestor that has a Waypoint2, stopping at the root if none
			// has one.
			Transform closestParentWP = transform.parent;
			
			while (closestParentWP.transform.parent != null &&
					closestParentWP.GetComponent<Waypoint2> () == null)
			{
				closestParentWP = closestParentWP.transform.parent;
			}
			
			while (true)
			{
				// Rechecks once a second the way from the base's waypoint to the house's; any
				// blocking waypoint clears wayClear.
				List <Waypoint2> blocks = CommonActs.CheckWayIsPassable 
						(CommonActs.makeWay (manager.BazaGO.GetComponent<Waypoint2>(), 
								closestParentWP.GetComponent<Waypoint2>()));
								
				if (blocks.Count > 0)
				{
					wayClear = false;
				}
				else
				{
					wayClear = true;
				}
				
				yield return new WaitForSeconds(1);
			}
		}
		
		#endregion
		
		public override void GetAlert(Observer sourse)
		{
			// Reset first, so that an alert from a deselected or non-tank source ends the
			// transparent preview.
			showWaterIconTransparent = false;
			DefHighlight highlight = sourse.GetComponent<DefHighlight>();

			if (highlight.IsSelected && sourse.GetComponent<WaterTank>())
			{
				showWaterIconTransparent = true;
			}
		}
		
		/// <summary>
		/// Shows the icon only for a house in simple or elUpgraded status that has a ready tank and
		/// no pending mail in its deliveries manager; with a tank but any other status, visibility
		/// is left as it is.
		/// </summary>
		protected virtual void OnIconIfHasTank ()
		{
			if (hasWaterTank)
			{
				if (house.status == House.HouseStates.simple || house.status == House.HouseStates.elUpgraded) 
				{
					if (dm.status != DeliveriesManager.DeliveriesManagerStatuses.haveMail)
					{
						IconOn ();
						cantBeClicked = false;
					}
					else
					{
						IconOff ();
					}
				}
			}
			else
			{
				IconOff();
			}
		}
}
