/*
 * Controls the pay button above a Thug. It is visible only in def mode while the thug's
 * DefHighlight is selected. Hovering shows a panel with the gold cost, which is either the
 * inspector price or the manager's banditPenaltySize. A click that passes every check spends the
 * gold, sends a courier and tells the thug which courier is coming to pay.
 */
using UnityEngine;
using System;

public class ThugIcon : AbstractHouseIcon 
{
	public bool priceIsLocal;
	public int price;
	
	private DefHighlight highlight;	
	public Transform infoPanPos;
	private GameObject infoPanGO;
	private Thug thug;
	private Baza baza;
	private float infoPanTimer = 0;
	private float infoPanTime = 2.0f;
	private float growStepPerSec;
	
	void Start () 
	{
		// defaultMat and manager are fields from AbstractHouseIcon.
		defaultMat = renderer.material;
		manager = CommonActs.GetManager(this);
		
		highlight = transform.parent.GetComponent<DefHighlight>();
		
		thug = transform.parent.GetComponent<Thug>();
		baza = manager.BazaGO.GetComponent<Baza>();
		
		transform.LookAt( -Camera.main.transform.position);
		highlight.highlightSprite.transform.LookAt(-Camera.main.transform.position);
		
		maxSize = transform.localScale.x * maxScale;
		// With x scale 1, maxScale 1.5 and pulseCycleTime 2 this is (0.5 / 2) / 2 = 0.125 per
		// second.
		growStepPerSec = ((maxSize - transform.localScale.x) / pulseCycleTime) /2;
		origSize = transform.localScale.x;
		
		// Unless priceIsLocal is set, the inspector price is replaced by the level's
		// banditPenaltySize.
		if(priceIsLocal == false){price = manager.banditPenaltySize;}
	}
	
	void Update ()
	{
		if (manager.curMode == LevelManager.GameMode.def && highlight.IsSelected == true)
		{
			IconOn();
		}
		else
		{
			IconOff();	
		}
	}
	
	void OnMouseExit()
	{
		if (infoPanGO != null)
		{
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
			// A non-negative panel closes when the pointer leaves; a negative one waits for the
			// timer.
			if (!infoPan.negative)
			{
				Destroy(infoPanGO);
			}
			else if (infoPanTimer >= infoPanTime)
			{
				Destroy(infoPanGO);
				infoPanTimer = 0;
			}
		}
	}
	
	void OnMouseEnter()
	{
		if (manager.curMode == LevelManager.GameMode.def)
		{
			if (infoPanGO == null && infoPanPos != null)
			{
				infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, gameObject);
				if (infoPanGO)
				{
					InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
					if (infoPan != null)
					{
						// The cost appears as a gold loss (goldPlus false) plus one courier.
						infoPan.gold = price;
						infoPan.goldPlus = false;
						infoPan.couriers = 1;
						infoPan.negative = false;
						
						infoPan.Init(Convert.ToString(baza.dialog.BuildingNames["Thug"]), baza);
					}
					else
					{
						Destroy(infoPanGO);
						Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
					}
				}
			}
		}
	}
	
	void OnMouseDown()
	{
		// Because && stops at the first false test, SendCourierToPay runs only after the state and
		// gold checks pass, so no courier leaves when gold is short.
		if (!thug.IsTakingBigPenalty && !thug.payed && price <= baza.goldValue &&
			baza.SendCourierToPay( thug.GetComponent<Waypoint2>() ) )
		{
			baza.goldValue -= price;
			
			foreach( GameObject cour in baza.couriersOutside )
			{
				// Every courier outside that is going to pay this thug's waypoint is passed to the
				// thug.
				if (cour.GetComponent<Courier>()._PersStatus == Courier.PersStatus.goingToPay && cour.GetComponent<Courier>().target == thug.GetComponent<Waypoint2>())
				{
					thug.WaitingForPay(cour);
				}
			}
			
			// Disabling the collider stops further clicks, so the price is taken once.
			collider.enabled = false;
		}
	}
}
