/*
 * Shows the workshop's order icon, by moving it to the Default layer, only while the workshop is
 * selected, unordered and in def mode. A click checks gold, ore and at least one courier. If any
 * is short, it shows a timed panel of the shortfalls; otherwise it passes the click to the
 * workshop's OnIconClicked. Hovering shows a cost panel titled with the building's name. Exiting
 * closes cost panels at once, while shortfall panels stay until the timer runs out.
 */
using UnityEngine;
using System;


public class WorkroomIcon : MonoBehaviour
{
	private DefHighlight highlight;
	private LevelManager manager;
	private Workshop workroom;
				
	public GameObject infoPanGO;
	public Transform infoPanPos;
	/// <summary>
	/// Zero means idle; a refused click starts it at deltaTime, and Update destroys the panel once
	/// it reaches infoPanTime (2).
	/// </summary>
	private float infoPanTimer = 0;
	private float infoPanTime = 2;

	void Start ()
	{
		gameObject.layer = LayerMask.NameToLayer ("def");
		highlight = transform.parent.GetComponent <DefHighlight>();
		manager = CommonActs.GetManager (this);
		workroom = transform.parent.GetComponent<Workshop>();
	}
	
	void Update ()
	{
		if (workroom.ordered == false && highlight.IsSelected && manager.curMode == LevelManager.GameMode.def) 
		{
			gameObject.layer = LayerMask.NameToLayer ("Default");
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer ("def");
		}
		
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
	
	void OnMouseDown ()
	{
		// Couriers count the available number plus the free courier objects; a total below one
		// blocks the order.
		if (workroom.baza.goldValue < workroom.goldNeeded || workroom.baza.oreValue < workroom.oreNeeded || 
				workroom.baza.couriersAvailable + workroom.baza.GetFreeCouriersGOList().Count < 1)
		{
			if (infoPanGO) 
			{
				Destroy (infoPanGO);
			}
				
			// Slots are gold, ore, workers and couriers; only shortfalls are filled, so workers
			// always stays zero here.
			int[] Price = new int[4];
			infoPanGO = CommonActs.InstantiateInfoPan (transform, gameObject);
				
			if (workroom.goldNeeded > workroom.baza.goldValue) 
			{
				Price[0] = workroom.goldNeeded;
			}

			if (workroom.oreNeeded > workroom.baza.oreValue) 
			{
				Price[1] = workroom.oreNeeded;
			}

			if (workroom.baza.couriersAvailable + workroom.baza.GetFreeCouriersGOList().Count < 1) 
			{
				// A missing courier is reported as one in the fourth slot.
				Price[3] = 1;
			}
			
			workroom.baza.dialog.ShowMessageInfoPanel (Price[0], Price[1], Price[2], Price[3], infoPanGO);
			// Lets Update remove this shortfall panel after two seconds.
			infoPanTimer = Time.deltaTime;
		}
		else
		{
			workroom.OnIconClicked ();
		}
	}
	
	void OnMouseOver()
	{
		if (infoPanGO == null && infoPanPos != null)
		{
			// Unlike the click panel, this one is placed at infoPanPos and parented under the
			// manager.
			infoPanGO = GameObject.Instantiate (manager.infoPanGO, 
					infoPanPos.position, infoPanPos.rotation) as GameObject;
			infoPanGO.transform.parent = manager.transform;
			InfoPan info = infoPanGO.GetComponent<InfoPan> ();
			
			Baza pl = manager.BazaGO.GetComponent<Baza>();
			
			Transform pt = transform.parent;
			GameObject parentObj = transform.parent.gameObject;
			// This local shadows the field; the name lookup below uses this.workroom, the one set
			// in Start.
			Workshop workroom = parentObj.GetComponent<Workshop>();
			
			if (info != null && workroom != null) 
			{
				// Zero costs are not written, leaving the panel's own gold and ore values.
				if (workroom.goldNeeded != 0) {
					info.gold = workroom.goldNeeded;
				}
			
				if (workroom.oreNeeded != 0) {
					info.ore = workroom.oreNeeded;
				}
			
				info.goldPlus = false;
				info.Init (Convert.ToString (pl.dialog.BuildingNames [this.workroom.buildingName]), pl);
			}
			else 
			{
				Destroy (infoPanGO);
				Debug.LogError ("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + 
						gameObject.name);
			}
		}
	}

	void OnMouseExit ()
	{
		if (infoPanGO != null) 
		{
			InfoPan info = infoPanGO.GetComponent<InfoPan> ();
			// Non-negative cost panels close on exit; shortfall panels wait for the timer.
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
