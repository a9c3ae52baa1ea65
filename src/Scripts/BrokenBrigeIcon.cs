/*
 * Icon over a broken bridge. It is shown while the bridge waits for repair, is being repaired, or
 * is selected. Clicking it while the bridge is broken tries to send workers from the base.
 * Hovering opens a price panel, while a failed click opens a missing-resources panel that Update
 * removes after infoPanTime seconds. Update, OnMouseDown and OnMouseExit share infoPanGO and
 * infoPanTimer for this.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrokenBrigeIcon : AbstractHouseIcon {
	private BrokenBridge brige;
	
	public Transform infoPanPos;
	public GameObject infoPanGO;

	/// <summary>
	/// Zero means no timed panel. OnMouseDown starts the timer at one frame's delta so that
	/// Update's "&gt; 0" test begins counting; at 2 s the panel is destroyed and the timer reset.
	/// </summary>
	private float infoPanTimer;
	private float infoPanTime = 2f;

	// Use this for initialization
	void Start () 
	{
		maxSize = transform.localScale.x * maxScale;
		growStep =(maxSize - transform.localScale.x) / pulseCycleTime / 2;
		origSize = transform.localScale.x;
		manager = CommonActs.GetManager(this);
		defaultMat = gameObject.renderer.material;
		brige = transform.parent.GetComponent<BrokenBridge>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The icon is hidden first every frame, so it stays hidden unless a branch below turns it
		// back on. IconOff also stops checkWay and clears started, so each frame that reaches
		// IconOn starts checkWay again and runs its first check that frame.
		IconOff();
		if (brige.status == BrokenBridge.BrokenBridgeStatuses.waitingForReapair)
		{
			okIcon.layer = 0;
			IconOn();
		}
		else
			if (brige.status == BrokenBridge.BrokenBridgeStatuses.repairing)
			{
				IconOn();
				okIcon.layer = 8;
				progressBar.layer = 0;
				progressBar.renderer.material.SetFloat("_Progress", brige.GetConstructionProgress());
			}
			else
				if (brige.highlight.IsSelected)
					IconOn();
		if (infoPanGO && infoPanTimer > 0f && infoPanTimer < infoPanTime)
			infoPanTimer += Time.deltaTime;
		else
			if (infoPanGO && infoPanTimer >= infoPanTime)
			{
				Destroy(infoPanGO);
				infoPanTimer = 0f;
			}
	}
	
	///<summary>
	/// Icon becomes visible and starts checking the way.
	///</summary>
	protected override void IconOn()
	{
		gameObject.layer = 0; // default
		if (!started)
		{
			started = true;
			StartCoroutine("checkWay");
		}
	}	
	
	void OnMouseUp()
	{
		brige.SendMessage("OnMouseUp");
	}	
	
	///<summary>
	/// Assigns workers to repair the bridge or shows the missing resources
	///</summary>
	void OnMouseDown()
	{
		if (brige.status == BrokenBridge.BrokenBridgeStatuses.broken)
		{
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true);
			Baza baza = manager.BazaGO.GetComponent<Baza>();
			if (baza == null)
				Debug.LogError("Cannot get Baza component from \"" + manager.BazaGO.name + "\"");
			// On failure the cost array marks only what is short, in the order gold, ore, workers,
			// with slot 3 left at 0. For example, a price of 50 gold against goldValue 30 sets
			// cost[0] to 50, while an ore price of 20 against oreValue 40 leaves cost[1] at 0.
			if (baza.AssignWorkersToRepair(brige.GetComponent<Waypoint2>(), manager.workersToRepairBridge, manager.brigeRepairOrePrice, manager.brigeRepairGoldPrice))
				brige.StartRepair();
			else
			{
				if (infoPanGO)
					Destroy(infoPanGO);
				int[] cost = new int[4];
				infoPanGO = CommonActs.InstantiateInfoPan(transform, brige.gameObject);
				if (manager.brigeRepairGoldPrice > baza.goldValue)
					cost[0] = manager.brigeRepairGoldPrice;
				if (manager.brigeRepairOrePrice > baza.oreValue)
					cost[1] = manager.brigeRepairOrePrice;
				if (manager.workersToRepairBridge > baza.workersAvailable + baza.GetFreeWorkersGOList().Count)
					cost[2] = manager.workersToRepairBridge;

				baza.dialog.ShowMessageInfoPanel(cost[0], cost[1], cost[2], cost[3], infoPanGO);
				infoPanTimer = Time.deltaTime;
			}
		}
		
	}
	
	///<summary>
	/// Icon not be visible
	///</summary>
	public void Hide()
	{
		gameObject.layer = 8; // iconsOnInit
		RestoreIcon();
	}
	
	///<summary>
	/// Icon be visible and starts animation
	///</summary>
	public void Show()
	{
		gameObject.layer = 0; // default
		AnimateIcon();
	}

	protected override IEnumerator checkWay()
	{
		Transform WPtransform = transform.parent;
		while(WPtransform.transform.parent != null && WPtransform.GetComponent<Waypoint2>() == null)
			WPtransform = WPtransform.transform.parent;
		while(true)
		{
			List<Waypoint2> blocks = CommonActs.CheckWayIsPassable(CommonActs.makeWay(manager.BazaGO.GetComponent<Waypoint2>(), WPtransform.GetComponent<Waypoint2>()));
			if (blocks.Count > 0)
			{
				gameObject.renderer.material = inaccessibleMat;
				wayClear = false;
			}
			else
			{
				gameObject.renderer.material = defaultMat;
				wayClear = true;
			}
			// While the bridge is not being repaired, the resource check sets the final material
			// and replaces the one chosen by the way check; wayClear still keeps the way result.
			if (brige.status != BrokenBridge.BrokenBridgeStatuses.repairing)
			{
				Baza baza = manager.BazaGO.GetComponent<Baza>();
				if (manager.brigeRepairGoldPrice > baza.goldValue ||
				    manager.brigeRepairOrePrice > baza.oreValue ||
				    manager.workersToRepairBridge > baza.workersAvailable + baza.GetFreeWorkersGOList().Count)
				    gameObject.renderer.material = inaccessibleMat;
				else
					gameObject.renderer.material = defaultMat;
			}
			yield return new WaitForSeconds(1f);
		}
	}	
	
	/// <summary>
	/// Same pulse as the base version, but z is set to 0, while RestoreIcon sets z to 1.
	/// </summary>
	protected override void AnimateIcon()
	{
		// pulses only if the way is clear
		if (wayClear)
		{
			Vector3 pos = transform.localScale;
			if (isGrowing)
				transform.localScale = new Vector3(pos.x + growStep * Time.deltaTime, pos.x + growStep * Time.deltaTime, 0f);
			else
				transform.localScale = new Vector3(pos.x - growStep * Time.deltaTime, pos.x - growStep * Time.deltaTime, 0f);
			float size = origSize * maxScale;
			if (isGrowing && pos.x >= size)
				isGrowing = false;
			size = origSize;
			if (!isGrowing && pos.x <= size)
				isGrowing = true;
		}
		else
			RestoreIcon();
	}

	protected override void RestoreIcon()
	{
		transform.localScale = new Vector3(origSize, origSize, 1f);
	}

	void OnMouseEnter()
	{
		if (manager.curMode == LevelManager.GameMode.def) //will work only if there is no other windows
		{
			if (brige.status == BrokenBridge.BrokenBridgeStatuses.broken && infoPanGO == null && infoPanPos != null)
			{
				infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, brige.gameObject);
				if (infoPanGO != null)
				{
					InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
					Baza baza = manager.BazaGO.GetComponent<Baza>();
					if (infoPan != null)
					{
						infoPan.gold = manager.brigeRepairGoldPrice;
						infoPan.goldPlus = false;
						infoPan.ore = manager.brigeRepairOrePrice;
						infoPan.orePlus = false;
						infoPan.workers = manager.workersToRepairBridge;
						infoPan.Init(System.Convert.ToString(baza.dialog.BuildingNames["Bridge"]), baza);
					}
					else
					{
						// Destroy takes effect at the end of the frame, so infoPanGO.name can
						// still be read in the log call.
						Destroy (infoPanGO);
						Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
					}
				}
				else
				{
					Debug.LogError("cannot instantiate values info pan");
				}
			}
		}
	}

	/// <summary>
	/// Puts the icon on layer 0 at the top of its pulse range, origSize * maxScale, with z at 1.
	/// </summary>
	void MaxIcon()
	{
		gameObject.layer = 0; // default
		transform.localScale = new Vector3(origSize * maxScale, origSize * maxScale, 1f);
	}

	void OnMouseExit()
	{
		if (infoPanGO != null)
		{
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
			// A panel not marked negative closes as soon as the mouse leaves. A negative panel
			// stays until its timer has reached infoPanTime.
			if (!infoPan.negative)
			{
				Destroy(infoPanGO);
			}
			else if (infoPanTimer >= infoPanTime)
			{
				Destroy(infoPanGO);
				infoPanTimer = 0f;
			}
		}
	}
}
