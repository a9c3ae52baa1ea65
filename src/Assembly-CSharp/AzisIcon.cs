/*
 * Drives one of a market's trade icons. In the market's default status, the icon appears once the
 * market is selected. Clicking it opens a buy or sell offer, but only when the courier route from
 * the base is passable; a blocked route instead spawns an info panel that Update destroys after
 * about two seconds. In waiting status, the icon shows darkened and unclickable, with a progress
 * bar filled from the market's waiting timer. Once both trade icons are hidden again, it returns
 * the market to default status. MakeVisible puts the icon on layer 0 and MakeInvisible puts it on
 * layer 8.
 */
using UnityEngine;
using System.Collections.Generic;

public class AzisIcon : DefHighlight
{
	private Market market;

	public Material attractingMat;
	public float maxSOTime;

	bool buys;

	public Material iconMat, iconDarkMat;

	/// <summary>
	/// Progress at or below this fraction keeps the charging display on even when the market is
	/// neither selected nor pointed at.
	/// </summary>
	private float chargeRatio = 0.2f;
	public GameObject progressBar;
	private bool isCharging;

	GameObject goldToOre, oreToGold;

	private GameObject infoPanGO;
	private float infoPanTime = 2f;
	private float infoPanTimer = 0;

	protected override void Start()
	{
		base.Start();
		renderer.material = attractingMat;
		highlightSprite = gameObject;

		market = transform.parent.GetComponent<Market>();
		goldToOre = GameObject.Find("goldToOreSPIcon");
		oreToGold = GameObject.Find("oreToGoldSPIcon");
		if(market == null)
		{
			Debug.LogError("AzisIcon can't find \"Market\" component in its parent");
		}
		manager = CommonActs.GetManager(this);
		if(manager == null)
		{
			Debug.LogError("AzisIcon can't find level manager");
		}
	}

	protected override void Update()
	{
		if (market != null && market.status == Market.MarketStatus.defaultStatus)
		{
			// The local isSelected guard makes this run once per selection, until MakeInvisible
			// clears it.
			if (market.highlight.IsSelected && !isSelected)
			{
				gameObject.renderer.material = iconMat;
				collider.enabled = true;
				MakeVisible();
				isSelected = true;
			}

			if (IsSelected && MouseReleased && Input.GetMouseButtonDown(0))
				MakeInvisible();
		}
		else if (market.status == Market.MarketStatus.waitingStatus)
		{
			float progress = GetConstructionProgress();
			// On the first waiting frame, isCharging is still false, so progress is 0 and passes
			// the 0.2 test, which starts charging. Later, with spTimout 10 and waitingTimer 1,
			// progress is 0.1 and the icon stays shown. At 5, progress is 0.5, so the icon shows
			// only while the market is selected or pointed at.
			if (progress <= chargeRatio 
				||
				(
				(market.highlight.IsSelected || market.highlight.IsPointed) 
				&& market.waitingTimer <= market.spTimout)
				)
			{
				isCharging = true;
				gameObject.renderer.material = iconDarkMat;
				collider.enabled = false;
				progressBar.layer = 0;
				MakeVisible();
				progressBar.renderer.material.SetFloat("_Progress", progress);
			}
			else
			{
				MakeInvisible();
				// The icon is only reset to its normal material once the waiting time has fully
				// run out.
				if (market.waitingTimer > market.spTimout)
				{
					isCharging = false;
					gameObject.renderer.material = iconMat;
					// The market returns to default only when both trade icons sit on layer 8, so
					// the status flips after each icon has hidden itself.
					if (goldToOre.layer == 8 && oreToGold.layer == 8)
						market.SetStatus(Market.MarketStatus.defaultStatus);
				}
			}
		}

		// A timer above zero means a panel is counting down. It grows by frame time until it
		// reaches 2 seconds, then the panel is destroyed and the timer reset to 0.
		if(infoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime)
			infoPanTimer += Time.deltaTime;
		else if(infoPanGO && infoPanTimer >= infoPanTime)
		{
			Destroy(infoPanGO);
			infoPanTimer = 0;
		}
	}

	protected override void OnMouseDown()
	{
		if (market != null && market.status == Market.MarketStatus.defaultStatus)
		{
			List<Waypoint2> way = CommonActs.makeWay(market.baza.GetComponent<Waypoint2>(),transform.parent.GetComponent<Waypoint2>());
			// An empty result from the passability check means the route from the base to this
			// market has no obstruction.
			if(CommonActs.CheckWayIsPassable(way).Count == 0)
			{
				base.OnMouseDown();
				// Whether the offer is a buy or a sell comes from the object's name. Any other
				// name keeps the previous value of buys.
				if (transform.name == "goldToOreSPIcon")
					buys = true;
				else if (transform.name == "oreToGoldSPIcon")
					buys = false;
				market.ShowOffer(buys, transform.FindChild("plate").gameObject);
			}
			else
			{
				infoPanGO = CommonActs.InstantiateInfoPan(transform, transform.parent.gameObject);
				market.baza.dialog.ShowMessageInfoPanel(0,0,0,0,infoPanGO);
				// Starting the timer at one frame's time, rather than 0, arms the countdown in
				// Update.
				infoPanTimer = Time.deltaTime;
			}
		}


	}

	void OnMouseExit()
	{
		transform.parent.SendMessage("OnMouseExit");
		if (market.status == Market.MarketStatus.waitingStatus)
		{
			MakeInvisible();
		}
	}

	void OnMouseEnter()
	{
		transform.parent.SendMessage("OnMouseEnter");
	}

	public override void MakeVisible()
	{
		if (highlightSprite != null)
		{
			highlightSprite.layer = 0;
		}
	}

	public override void MakeInvisible()
	{
		if (highlightSprite != null)
		{
			highlightSprite.layer = 8;
		}
		// The progress bar is hidden even when there is no highlight sprite. Clearing isSelected
		// lets Update show the icon again on the next selection.
		progressBar.layer = 8;
		isSelected = false;
	}

	public float GetConstructionProgress()
	{
		// For example, waitingTimer 3 with spTimout 10 gives 0.3. When the icon is not charging,
		// the result is 0.
		if (isCharging)
			return (market.waitingTimer / market.spTimout);
		else return 0;
	}
}
