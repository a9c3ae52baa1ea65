/*
 * Lets the player buy dynamite from a map object. The icon is visible only in default game mode
 * while the parent's highlight is selected, and hovering shows a price panel. A click either
 * spends dynamiteGoldPrice gold from the base, sends a dynamite courier, sets the level's
 * dynamiteBuyed flag and destroys the icon, or shows a negative panel for a blocked route, missing
 * gold or no courier. Negative panels count down two seconds in Update before they are removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamiteIcon : MonoBehaviour {
	
	private DefHighlight highlight;
	private LevelManager manager;
	private Baza baza;

	public Transform infoPanPos;
	private GameObject infoPanGO;
	
	public int dynamiteGoldPrice;
	
	private float infoPanTime = 2f;
	private float infoPanTimer = 0;
	
	void Start () {
		highlight = transform.parent.GetComponent<DefHighlight>();
		manager = CommonActs.GetManager(this);
		baza = manager.BazaGO.GetComponent<Baza>();
	}
	
	void Update () {
		
		// A timer above zero marks a negative panel counting down. When it reaches 2 seconds, the
		// panel is destroyed and the timer returns to 0.
		if(infoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime)
			infoPanTimer += Time.deltaTime;
		else if(infoPanGO && infoPanTimer >= infoPanTime)
		{
			Destroy(infoPanGO);
			infoPanTimer = 0;
		}
		
		if(manager.curMode == LevelManager.GameMode.def)
		{
			if(highlight.IsSelected)
				gameObject.layer = 0;
			else
				gameObject.layer = 8;
		}
		else
			gameObject.layer = 8;
			
	}
	
	void OnMouseDown()
	{
		List<GameObject> freeCor = baza.GetFreeCouriersGOList();
		
		// A purchase needs either a free courier object or a positive couriersAvailable count.
		if(freeCor.Count > 0 || baza.couriersAvailable > 0)
		{
			// Any hover panel is removed first, so a negative panel can take its place.
			if(infoPanGO != null)
				Destroy(infoPanGO);
			List<Waypoint2> way = CommonActs.makeWay(baza.GetComponent<Waypoint2>(),transform.parent.GetComponent<Waypoint2>());
			// A non-empty result from the passability check means something blocks the route from
			// the base.
			if(CommonActs.CheckWayIsPassable(way).Count != 0)
			{
				infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, transform.parent.gameObject);
				baza.dialog.ShowMessageInfoPanel(0,0,0,0,infoPanGO);
				infoPanTimer = Time.deltaTime;
				return;
			}
			else if(baza.goldValue < dynamiteGoldPrice)
			{
				infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, transform.parent.gameObject);
				// The first argument is the gold shortfall. For example, price 50 with 30 gold
				// gives 20.
				baza.dialog.ShowMessageInfoPanel(dynamiteGoldPrice-baza.goldValue,0,0,0,infoPanGO);
				infoPanTimer = Time.deltaTime;
                return;
			}
			else
			{
				Baza bazaComponent = manager.BazaGO.GetComponent<Baza>();
				bazaComponent.goldValue -= dynamiteGoldPrice;
				this.baza.SendDynamiteCourier();
				
				// The root object must carry a ProvinceLevel50 component for this step.
				transform.root.GetComponent<ProvinceLevel50>().dynamiteBuyed = true;
				
				Destroy(gameObject);
			}
		}
		else
		{	
			if(infoPanGO)
				Destroy(infoPanGO);
			infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, transform.parent.gameObject);
			baza.dialog.ShowMessageInfoPanel(0,0,0,1,infoPanGO);
			infoPanTimer = Time.deltaTime;
		}
	}
	
	void OnMouseEnter()
	{
		// Only one panel exists at a time; a panel still showing suppresses the hover panel.
		if(infoPanGO == null && infoPanPos != null)
		{
			infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, gameObject);
			infoPanGO.transform.parent = transform.parent.transform;    
			InfoPan info = infoPanGO.GetComponent<InfoPan>();
			if(info != null)
			{
				info.gold = dynamiteGoldPrice;
				info.goldPlus = false;
				info.couriers = 1;
				info.negative = false;
				info.Init(System.Convert.ToString(baza.dialog.BuildingNames["Dynamite_buy"]),baza);
			}
			else
			{
				Destroy(infoPanGO);
				Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
			}
		}
	}
	
	void OnMouseExit()
	{
		if(infoPanGO != null)
		{
			InfoPan ip = infoPanGO.GetComponent<InfoPan>();
			// A hover panel, which is not negative, goes as soon as the cursor leaves. A negative
			// panel stays until its countdown ends.
			if(!ip.negative)
				Destroy (infoPanGO);
			else if(infoPanTimer >= infoPanTime)
			{
				Destroy (infoPanGO);
				infoPanTimer = 0;
			}
		}
	}
}
