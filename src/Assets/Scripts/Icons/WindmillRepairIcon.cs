/*
 * Shows a windmill repair icon in def mode while the windmill is unbuilt, and moves it through
 * three stages: selected and unordered (build materials plus a resource check), ordered but
 * waiting (ok mark), and constructing (progress bar). A click tries to order construction. If the
 * order is refused, a timed panel lists only the missing resources. Hovering shows the full repair
 * cost. A shared timer keeps refusal panels up for infoPanTime seconds before removing them.
 */
using UnityEngine;
using System;

public class WindmillRepairIcon : AbstractHouseIcon
{
		private WindmillStateSwitcher wss;
		private DefHighlight highlight;

		public Material buildMat;
		public Material buildDarkMat;
		
		private GameObject infoPanGO;
		public Transform infoPanPos;
		
		private Baza baza;

		/// <summary>
		/// Zero means no timed panel; a click sets it to one frame's deltaTime, Update adds to it
		/// until it reaches infoPanTime (2), and then the panel is destroyed.
		/// </summary>
		private float infoPanTimer = 0;
		private float infoPanTime = 2;
		
		
	#region Main methods
		void Start()
		{
			origSize = transform.localScale.x;
			maxSize = origSize * maxScale;
			// The scale gap split over half of pulseCycleTime, e.g. origSize 1, maxScale 1.2,
			// pulseCycleTime 1 gives 0.2 / 1 / 2 = 0.1.
			growStep = (maxSize - origSize) / pulseCycleTime / 2;
			
			manager = CommonActs.GetManager (this);
			wss = transform.parent.GetComponent<WindmillStateSwitcher>();
			highlight = wss.GetComponent<DefHighlight>();
			
			// The ok mark starts on the def layer; Update moves it to Default once construction is
			// ordered.
			okIcon.layer = LayerMask.NameToLayer ("def");
			IconOff ();
			// Saved after IconOff; the selection branch below later swaps in buildMat and
			// buildDarkMat.
			defaultMat = renderer.material;
			
			baza = manager.BazaGO.GetComponent<Baza>();
		}
		
		void Update ()
		{
			if (manager.curMode == LevelManager.GameMode.def) 
			{
				if (!wss.isBuild)
				{
					if (highlight.IsSelected && !wss.OrderedConstruction) 
					{
						defaultMat = buildMat;
						inaccessibleMat = buildDarkMat;
						
						// Workers count both the available number and the free worker objects,
						// e.g. need 3, available 1, two free objects gives 3 <= 3, enough.
						isEnoughResources = 
								(manager.windmillRepairingGold <= baza.goldValue) && 
								(manager.windmillRepairingOre <= baza.oreValue) &&
								(manager.workersToRepairWindmill <= 
										baza.workersAvailable + baza.GetFreeWorkersGOList().Count);

						IconOn ();
					}
					else 
					if (wss.OrderedConstruction && !wss.IsConstructing) 
					{
						// Ordered but not started: the ok mark is shown and the progress bar is
						// not.
						IconOn ();
						RestoreIcon ();
						okIcon.layer = LayerMask.NameToLayer ("Default");
						progressBar.layer = LayerMask.NameToLayer ("def");
					}
					else
					if (wss.IsConstructing) 
					{
						IconOn ();
						RestoreIcon ();
						progressBar.layer = LayerMask.NameToLayer ("Default");
						okIcon.layer = LayerMask.NameToLayer ("def");
						// Feeds construction progress to the progress-bar shader every frame while
						// building.
						progressBar.renderer.material.SetFloat 
								("_Progress", wss.GetConstructionProgress ());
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
				// Outside def mode, both sub-parts go back to def along with the icon.
				okIcon.layer = LayerMask.NameToLayer ("def");
				progressBar.layer = LayerMask.NameToLayer ("def");
				IconOff ();
			}
			
			// Advances the click timer only once it has been started from a value above zero.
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
		}
		#endregion

		#region Specific methods
		
		/// <summary>
		/// Puts the icon on the Default layer, and starts the checkWay coroutine only on the first
		/// call, guarded by started.
		/// </summary>
		protected override void IconOn()
		{
			gameObject.layer = LayerMask.NameToLayer ("Default");

			if (!started)
			{
				started = true;
				StartCoroutine("checkWay");
			}
		}
	
		
			
		void OnMouseDown()
		{
			if (wss.OrderedConstruction == false && !wss.isBuild) 
			{
				// The order is tried first; if the flag is still false afterwards, it was refused
				// and a shortfall panel is built instead.
				wss.OrderConstruction();
				
				if (wss.OrderedConstruction == false)
				{
					if (infoPanGO) 
					{
						Destroy (infoPanGO);
					}
				
					// Slots are gold, ore, workers and a fourth unused here; a resource that
					// suffices stays zero, so only shortfalls appear.
					int[] Price = new int[4];
					infoPanGO = CommonActs.InstantiateInfoPan (transform, gameObject);
				
					if (manager.windmillRepairingGold > baza.goldValue) 
					{
						Price[0] = manager.windmillRepairingGold;
					}

					if (manager.windmillRepairingOre > baza.oreValue) 
					{
						Price[1] = manager.windmillRepairingOre;
					}

					if (manager.workersToRepairWindmill > 
							baza.workersAvailable + baza.GetFreeWorkersGOList().Count) 
					{
						Price[2] = manager.workersToRepairWindmill;
					}
					
					baza.dialog.ShowMessageInfoPanel (Price[0], Price[1], Price[2], Price[3], infoPanGO);
					// Starts the timer so Update removes this refusal panel after infoPanTime.
					infoPanTimer = Time.deltaTime;
				}
			}
		}
		
		void OnMouseOver()
		{
			if (manager.curMode == LevelManager.GameMode.def)
			{
				// Only one panel at a time, and no cost panel once construction is ordered.
				if (wss.OrderedConstruction == false &&
					infoPanGO == null && infoPanPos != null)
				{
					infoPanGO = CommonActs.InstantiateInfoPan (infoPanPos, gameObject);
					
					if (infoPanGO)
					{
						InfoPan info = infoPanGO.GetComponent<InfoPan> ();
					
						Baza pl = manager.BazaGO.GetComponent<Baza>();
					
						if (info != null) 
						{
							info.gold = manager.windmillRepairingGold;
							info.goldPlus = false;
							info.ore = manager.windmillRepairingOre;
							info.orePlus = false;
							info.negative = false;
							info.workers = manager.workersToRepairWindmill;
						
							info.Init (Convert.ToString (pl.dialog.BuildingNames ["Windmill"]), pl);
						}
						else 
						{
							Destroy (infoPanGO);
							Debug.LogError ("cannot get InfoPanIcon component from " + infoPanGO.name + 
									" for " + gameObject.name);
						}
					}
				}
			}
		}
		
		void OnMouseExit ()
		{
			if (infoPanGO != null) {
				InfoPan info = infoPanGO.GetComponent<InfoPan> ();
				// Cost panels (not negative) close when the mouse leaves; refusal panels stay
				// until the timer runs out.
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
		}
		#endregion
}
