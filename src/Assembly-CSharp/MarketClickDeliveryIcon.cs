/*
 * Starts a click-driven delivery for the parent Market. The button shows in default mode when the
 * market needs delivery and is selected, or while a click delivery runs and the cursor is over it.
 * Pressing it counts houses with a one-off need whose route from the base's market waypoint is
 * clear. With none, it shows a timed negative panel and sets market.showNegativeInfoPan; otherwise
 * it starts the delivery. A later mouse press elsewhere, or releasing off the button, ends the
 * delivery.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketClickDeliveryIcon : MonoBehaviour {

    private LevelManager manager;
    private Market market;
    private DefHighlight hightlight;

    public Material transparent;
    private Material defMat;

    private bool buttonPressed = false;
    private bool hovered = false;

    private GameObject infoPanGO;
	private float infoPanTime = 2f;
	private float infoPanTimer = 0;

	// Use this for initialization
    void Start()
    {
        // The starting material is kept so OnMouseExit can restore it after a press has switched
        // to the transparent one.
        defMat = renderer.material;
        manager = CommonActs.GetManager(this);
        market = transform.parent.GetComponent<Market>();
        this.hightlight = market.GetComponent<DefHighlight>();
        gameObject.layer = 0;
    }
	
	// Update is called once per frame
    void Update()
    {
		
        if (manager.curMode == LevelManager.GameMode.def)
        {
            // Because && binds tighter than ||, this reads as (needs delivery and selected) or
            // (hovered and a delivery started).
            if (market.NeededDelivery &&
                hightlight.IsSelected ||
                hovered && market.IsClickDeliveryStarted)
            {
                gameObject.layer = 0;
            }
            else
            {
                gameObject.layer = 8;
            }

            // The buttonPressed guard keeps the very click that started a delivery from ending it
            // in the same frame.
            if (market.IsClickDeliveryStarted && !buttonPressed && Input.GetMouseButtonDown(0))
            {
                market.OnClickDeliveryEnd();
            }
        }
        else
        {
            gameObject.layer = 8;
        }

        if(infoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime)
			infoPanTimer += Time.deltaTime;
		else if(infoPanGO && infoPanTimer >= infoPanTime)
		{
			Destroy(infoPanGO);
			infoPanTimer = 0;
			market.showNegativeInfoPan = false;
		}
		else if(market.showNegativeInfoPan)
		{
			infoPanTimer = 0;
			market.showNegativeInfoPan = false;
		}
    }

    void OnMouseDown()
    {
		Baza baza = manager.BazaGO.GetComponent<Baza>();
		int okNeeds = 0;
		for(int i = 0; i < market.h.Length; i++)
		{
			// Only houses whose deliveries manager has a one-off need are counted. market.houseDMs
			// is indexed in step with market.h.
			if(market.houseDMs[i].status == DeliveriesManager.DeliveriesManagerStatuses.haveNeedOnce)
			{
				bool cantGo = false;
				Waypoint2 houseWP = market.h[i].GetComponent<Waypoint2>();
				// If the base, its market waypoint or the house waypoint is missing, cantGo stays
				// false and the house counts as reachable; an empty route counts as reachable too.
				if(baza != null && baza.marketWP != null && houseWP != null)
				{
					List<Waypoint2> way = CommonActs.makeWay(baza.marketWP, houseWP);
					if(way.Count > 0)
					{
						foreach(Waypoint2 wp in way)
							if(wp.isBlock || wp.isImpassable || wp.isDirt)
							{
								cantGo = true;
								break;
							}
					}
				}
				if(!cantGo)
				{
					okNeeds++;
				}
			}
		}
		if(okNeeds == 0)
		{
			if(infoPanGO)
				Destroy(infoPanGO);
			infoPanGO = CommonActs.InstantiateInfoPan(transform, gameObject);
            baza.dialog.ShowMessageInfoPanel(0, 0, 0, 0, infoPanGO);
			market.showNegativeInfoPan = true;
			infoPanTimer = Time.deltaTime;
		}
		else
		{
	        market.OnClickDeliveryStart();
	        renderer.material = transparent;
	        buttonPressed = true;
		}
    }

    void OnMouseUp()
    {
        if (buttonPressed)
        { 
            buttonPressed = false;
        }

        // Releasing the button while the cursor is off it ends the delivery.
        if (!hovered)
        {
            market.OnClickDeliveryEnd();
        }
    }

    void OnMouseEnter()
    {
        hovered = true;
    }

    void OnMouseExit()
    {
        renderer.material = defMat;
        hovered = false;
		if(infoPanGO != null)
		{
			InfoPan ip = infoPanGO.GetComponent<InfoPan>();
			if(!ip.negative)
				Destroy (infoPanGO);
			else if(infoPanTimer >= infoPanTime)
			{
				Destroy (infoPanGO);
				infoPanTimer = 0;
				market.showNegativeInfoPan = false;
			}
		}
    }
}
