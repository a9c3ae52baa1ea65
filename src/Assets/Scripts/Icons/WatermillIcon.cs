/*
 * Shows a repair or build icon on a watermill, taking the Watermill from the parent transform.
 * Update sets isEnoughResources from the repair prices while the mill is broken or a build area
 * and not in process. It then picks between the plain icon (mill selected, switcher idle), okIcon
 * (waiting for workers) and a progress bar (in process). Clicks call fix or build on the switcher.
 * A fix that doesn't reach waitingWorkers opens a shortfall panel that Update removes after
 * infoPanTime seconds, while hovering an idle mill opens a price panel that OnMouseExit removes.
 */
using UnityEngine;
using System;

public class WatermillIcon : AbstractHouseIcon {
	private Watermill watermill;
	private WatermillStatusSwitcher wss;
	private DefHighlight highlight;

	private GameObject infoPanGO;
	public Transform infoPanPos;
	private float infoPanTimer = 0;
	private float infoPanTime = 2;

	void Start() {
		manager = CommonActs.GetManager (this);
		watermill = transform.parent.GetComponent<Watermill> ();
		wss = watermill.switcher;
		highlight = watermill.GetComponent<DefHighlight> ();
		
		okIcon.layer = LayerMask.NameToLayer ("def");
		
		origSize = transform.localScale.x;
		IconOff ();

		defaultMat = gameObject.renderer.material;
	}

	void Update() {
		// okIcon and the progress bar are put back on the def layer every frame, and the branches
		// below move one of them to Default for the current switcher state.
		progressBar.layer = LayerMask.NameToLayer ("def");
		okIcon.layer = LayerMask.NameToLayer ("def");
		
		if (manager.curMode == LevelManager.GameMode.def) 
		{
			if (watermill.currentState == Watermill.States.IsBroken || 
					watermill.currentState == Watermill.States.IsBuildArea) 
			{
				// The resource check is skipped while work is in process; available workers
				// include the base's free workers list.
				if (wss.currentState != WatermillStatusSwitcher.States.inProcess) 
				{
					Baza pl = manager.BazaGO.GetComponent <Baza>();

					if (manager.watermillRepairGoldPrice > pl.goldValue ||
							manager.watermillRepairOrePrice > pl.oreValue ||
							watermill.switcher.WorkersNeeded > 
									pl.workersAvailable + pl.GetFreeWorkersGOList().Count)
					{
						isEnoughResources = false;
					}
					else
					{
						isEnoughResources = true;
					}
				}
				
				// Selection matters only while the switcher is doingNothing; the waiting and
				// in-process states show the icon whether or not the mill is selected.
				if (highlight.IsSelected && wss.currentState == WatermillStatusSwitcher.States.doingNothing) 
				{
					IconOn();
				}
				else
				if (wss.currentState == WatermillStatusSwitcher.States.waitingWorkers) 
				{
					progressBar.layer = LayerMask.NameToLayer ("def");
					okIcon.layer = LayerMask.NameToLayer ("Default");
					IconOn ();
					RestoreIcon ();
				} 
				else
				if (wss.currentState == WatermillStatusSwitcher.States.inProcess) 
				{
					IconOn ();
					RestoreIcon ();
					okIcon.layer = LayerMask.NameToLayer ("def");
					progressBar.layer = LayerMask.NameToLayer ("Default");
					progressBar.renderer.material.SetFloat ("_Progress", wss.GetConstructionProgress ());
				}
				else
				{
					IconOff ();
				}
			} 
			else 
			{
				IconOff();
				okIcon.layer = LayerMask.NameToLayer ("def");
			}
		}
		else
		{
			IconOff ();
			okIcon.layer = LayerMask.NameToLayer ("def");
		}
		
		// Only a panel armed by OnMouseDown with a positive timer ages; at infoPanTime it is
		// destroyed and the timer returns to 0.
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
	
	void OnMouseDown()
	{
		switch (watermill.currentState)
		{
			case Watermill.States.IsBroken:
			if (wss.currentState != WatermillStatusSwitcher.States.waitingWorkers) 
			{
				if (wss.currentState != WatermillStatusSwitcher.States.inProcess) 
				{
					wss.fix();
					// If fix leaves the switcher in waitingWorkers, the order went through;
					// otherwise a shortfall panel follows.
					if (wss.currentState == WatermillStatusSwitcher.States.waitingWorkers)
					{
						return;
					}

					Baza pl = manager.BazaGO.GetComponent <Baza>();

					if (infoPanGO) 
					{
						Destroy (infoPanGO);
					}
				
					// Gold, ore and worker slots are filled only for lacking resources; the fourth
					// slot stays 0.
					int[] Price = new int[4];
					infoPanGO = CommonActs.InstantiateInfoPan (transform, gameObject);
				
					if (manager.watermillRepairGoldPrice > pl.goldValue)
					{
						Price[0] = manager.watermillRepairGoldPrice;
					}

					if (manager.watermillRepairOrePrice > pl.oreValue)
					{
						Price[1] = manager.watermillRepairOrePrice;
					}

					if (watermill.switcher.WorkersNeeded > pl.workersAvailable + 
							pl.GetFreeWorkersGOList().Count)
					{
						Price[2] = watermill.switcher.WorkersNeeded;
					}
					
					pl.dialog.ShowMessageInfoPanel (Price[0], Price[1], Price[2], Price[3], infoPanGO);
					// A positive start value arms the countdown in Update.
					infoPanTimer = Time.deltaTime;
				}
				else
				{
					manager.dialog.ShowMessage ("GAME.ALEADY_REPAIRING");
				}
			}
			break;
			
			case Watermill.States.IsBuildArea:
			// Clicks while waiting for workers do nothing in either state.
			if (wss.currentState != WatermillStatusSwitcher.States.waitingWorkers) 
			{
				if (wss.currentState != WatermillStatusSwitcher.States.inProcess) 
				{
					wss.build();
				}
				else
				{
					manager.dialog.ShowMessage ("GAME.ALEADY_BUILDING");
				}
			}
			break;
		}
	}

	void OnMouseOver()
	{
		if (manager.curMode == LevelManager.GameMode.def)
		{
			// OnMouseOver runs on every hovered frame; the infoPanGO null check keeps it to one
			// panel.
			if (watermill.switcher.currentState == WatermillStatusSwitcher.States.doingNothing &&
					infoPanGO == null && infoPanPos != null)
			{
				infoPanGO = CommonActs.InstantiateInfoPan (infoPanPos, watermill.gameObject);
				
				if (infoPanGO)
				{
					InfoPan info = infoPanGO.GetComponent<InfoPan> ();
				
					Baza pl = manager.BazaGO.GetComponent<Baza>();
				
					if (info != null) 
					{
						info.gold = manager.watermillRepairGoldPrice;
						info.goldPlus = false;
						info.ore = manager.watermillRepairOrePrice;
						info.orePlus = false;
						info.workers = watermill.switcher.WorkersNeeded;
						info.Init (Convert.ToString (pl.dialog.BuildingNames ["Watermill"]), pl);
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
			// A panel with negative cleared goes at once; a negative one waits for its timer to
			// reach infoPanTime.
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
}
