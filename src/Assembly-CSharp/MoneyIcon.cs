/*
 * Runs the utility-charge icon above a house, found by walking up the parent chain. While the
 * house is upgraded and the game is in def mode, Update shows a progress bar during charging, then
 * makes the ready icon pulse and, once most of its life has passed, flip every
 * appearDisappearTime. Clicking with a courier free puts the cursor into money mode and sets flags
 * on the house and base. The next click after the button is released ends that mode through
 * EndUtilityChargeGetting, which sends a courier to the house. OnBecameVisible and
 * OnBecameInvisible put back layer 8 or 0 whenever the current layer disagrees with isIconOn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoneyIcon : MonoBehaviour
{
	/// <summary>
	/// Multiplier on the starting x scale that sets the peak of the pulse in AnimateIcon.
	/// </summary>
	public float maxScale;
	private float maxSize;
	private bool hovered = false;
	private bool mouseRealised = false;
	
	public Material transparentMat;
	public Material moneyIconMat;
	public Material moneyIconDarkMat;
	
	public GameObject progressBar;
	public GameObject okIcon;
	public Transform infoPanPos;
	public GameObject infoPanGO;
	
	private bool isGrowing = true;
	private float growStep;
	private float origSize;
	public float pulseCycleTime;
	private float infoPanTimer = 0;
	private float infoPanTime = 2.0f;
	
	/// <summary>
	/// Fraction of utilityChargeLifeTime after which a ready icon blinks instead of pulsing; 0.66
	/// means a 100 s life blinks after 66 s.
	/// </summary>
	public float blinkRatio = 0.66f;
	
	/// <summary>
	/// time that come after blinkRatio
	/// </summary>
	public float chargeRatio = 0.2f;
	
	public bool blinkStateShow = true;
	
	private LevelManager manager;
	private Baza baza;
	private House house;
	private Mine mine;
	private DeliveriesManager deliveriesManager;
	/// <summary>
	/// True only for the waterUpgraded, elUpgraded and fullyUpgraded house states, recomputed every
	/// frame.
	/// </summary>
	private bool isCharging;
	private float appearDisappearTimer = 0;
	/// <summary>
	/// Seconds between 180-degree flips in BlinkIcon; Start sets it to twice pulseCycleTime.
	/// </summary>
	private float appearDisappearTime = 0;
	
	private Material _prewMaterial;
	
	/// <summary>
	/// Intended visibility, with IconOn meaning layer 0 and IconOff meaning layer 8; the visibility
	/// callbacks use it to undo layer changes made elsewhere.
	/// </summary>
	private bool isIconOn;
	
	/// <summary>
	/// Set for the no-courier panel, which also moves the icon to layer 8 while its timer runs.
	/// </summary>
	private bool negativeInfoPan;
	
	void Start ()
	{	
		manager = CommonActs.GetManager(this);
		// GetHouse runs while deliveriesManager is still null, so it walks the parents;
		// GetDeliveriesManager then takes the component from the house that was found.
		house = GetHouse();
		deliveriesManager = GetDeliveriesManager();
		
		if (house == null || house.highlight.IsSelected==false)
		{
			gameObject.layer = 8;
		}
		
		maxSize = transform.localScale.x * maxScale;
		// Per-second scale change: with x scale 1, maxScale 1.5 and pulseCycleTime 2, the result
		// is (0.5 / 2) / 2 = 0.125, so one rise from 1 to 1.5 takes 4 s.
		growStep = ((maxSize - transform.localScale.x) / pulseCycleTime)/2;
		origSize = transform.localScale.x;
		baza = manager.BazaGO.GetComponent<Baza>();
		
		IconOff();
		
		progressBar.layer = 8;
		okIcon.layer = 8;
		
		appearDisappearTime = pulseCycleTime*2;
	}
	
	void Update ()
	{
		if (!house.utilityChargeReady)
		{
			renderer.material = moneyIconDarkMat;
		}
		else
		{
			renderer.material = moneyIconMat;
		}
		
		isCharging = house.status == House.HouseStates.waterUpgraded || house.status == House.HouseStates.elUpgraded || house.status == House.HouseStates.fullyUpgraded;
		
		if (isCharging && manager.curMode == LevelManager.GameMode.def)
		{
			if (house.utilityChargeReady == false)
			{
				okIcon.layer = 8;
				RestoreIcon();
				collider.enabled = false;
				float chargeProgress = GetUtilityChargeProgress();
				// Example: utilityChargeTimer 10 of utilityChargeTime 100 gives 0.1, which is at
				// most 0.2, so the bar shows; at 0.5 it shows only on hover or selection.
				if ( chargeProgress <= chargeRatio || house.highlight.IsPointed || house.highlight.IsSelected )
				{
					IconOn();
					progressBar.layer = 0;
					progressBar.renderer.material.SetFloat("_Progress", chargeProgress);
				}
				else // fill lines before it becomes dark and show progress bar only when mouse is hovering
				{
					IconOff();
					progressBar.layer = 8;
				}
			}
			else
			{
				progressBar.layer = 8;
				collider.enabled = true;
				// While in money mode the icon turns transparent, and mouseRealised, which only
				// OnMouseUp sets, stops the click that started the mode from also ending it.
				if (house.utilityChargeIconClicked)
				{
					renderer.material = transparentMat;
					if(Input.GetMouseButtonDown(0) && mouseRealised)
					{
						EndUtilityChargeGetting();
					}
				}
				else if (house.utilityChargeCourierSend) 
				{
					collider.enabled = false;
					IconOn();
					// After dispatch the icon stays still and the ok mark shows until the house
					// flags change.
					RestoreIcon();
					okIcon.layer = 0;
				}
				else
				{
					collider.enabled = true;
					//blinking
					if (GetUtilitySpoilProgress() <= blinkRatio)
					{
						IconOn();
						AnimateIcon();
					}
					else
					{
						BlinkIcon();
					}
				}
			}
		}
		else
		{
			okIcon.layer = 8;
			progressBar.layer = 8;
			IconOff();
		}
		if (infoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime)
		{
			infoPanTimer += Time.deltaTime;
			if (negativeInfoPan)
			{
				gameObject.layer = 8;
			}
		}
		else if (infoPanGO && infoPanTimer >= infoPanTime)
		{
			Destroy(infoPanGO);
			infoPanTimer = 0;
		}
	}
	
	/// <summary>
	/// The flip only counts time in def mode; RestoreIcon sets the Y rotation back to 0 whenever
	/// the icon is reset.
	/// </summary>
	private void BlinkIcon()
	{
		if (manager.curMode == LevelManager.GameMode.def)
		{
			appearDisappearTimer += Time.deltaTime;
			if (appearDisappearTimer >= appearDisappearTime)
			{
				appearDisappearTimer = 0;
				if (blinkStateShow)
				{
					transform.Rotate(Vector3.up * 180);
					blinkStateShow = false;
				}
				else
				{
					transform.Rotate(Vector3.up * 180);	
					blinkStateShow = true;
				}
			}
		}
	}
	
	private float GetUtilityChargeProgress()
	{
		if (!isCharging)
		{
			return 0;
		}
		// Elapsed share of the charge time, with 0 returned when the house is not in an upgraded
		// state.
		return house.utilityChargeTimer/house.utilityChargeTime;
	}
	private float GetUtilitySpoilProgress()
	{
		// Uses the same timer as the charge progress, but measures it against
		// utilityChargeLifeTime.
		return house.utilityChargeTimer/house.utilityChargeLifeTime;
	}
	
	///<summary>
	///	simple growing and shrinking
	///</summary>
	private void AnimateIcon()
	{
		Vector3 scaleVec = gameObject.transform.localScale;
		if (isGrowing)
		{
			// Y is copied from x and z is forced to 1, so the icon scales evenly in its plane.
			gameObject.transform.localScale = new Vector3(scaleVec.x + growStep * Time.deltaTime, 
				scaleVec.x + growStep * Time.deltaTime, 1);
		}
		else
		{
			gameObject.transform.localScale = new Vector3(scaleVec.x - growStep * Time.deltaTime, 
				scaleVec.x - growStep * Time.deltaTime, 1);
		}
		
		float size = origSize * maxScale;
		// The checks use the scale from before this frame's step, so the turn happens one step
		// after a limit is reached, at origSize * maxScale on the way up and origSize on the way
		// down.
		if (isGrowing && scaleVec.x >= size)
		{
			isGrowing = false;
		}
		
		size = origSize;
		if (!isGrowing && scaleVec.x <= size)
		{
			isGrowing = true;
		}
	}
	
	private void RestoreIcon()
	{
		gameObject.transform.localScale = new Vector3(origSize, origSize, 1);
		Quaternion localRot = gameObject.transform.localRotation;
		localRot.eulerAngles = new Vector3(localRot.eulerAngles.x, 0, localRot.eulerAngles.z);
		gameObject.transform.localRotation = localRot;
	}
	private void IconOn()
	{
		isIconOn = true;
		gameObject.layer = 0;
	}
	/// <summary>
	/// Also resets scale and rotation, so a blinking or pulsing icon comes back in its rest pose.
	/// </summary>
	private void IconOff()
	{
		isIconOn = false;
		gameObject.layer = 8;
		RestoreIcon();
	}
	
	/// <summary>
	/// Starts from the parent, not this object, and returns the nearest ancestor with a House, or
	/// null if none has one.
	/// </summary>
	private House GetHouse()
	{
		if (deliveriesManager != null)
		{
			return deliveriesManager.GetComponent<House>();
		}
		
		House house = null;
		Transform parentTransform = transform.parent;
		while (house == null && parentTransform != null)
		{
			house = parentTransform.GetComponent<House>();
			parentTransform = parentTransform.transform.parent;
		}
		return house;
	}
	
	private DeliveriesManager GetDeliveriesManager()
	{
		if (house != null)
		{
			return house.GetComponent<DeliveriesManager>();
		}
		
		DeliveriesManager _deliveriesManager = null;
		Transform parentTransform = transform.parent;
		while (_deliveriesManager == null && parentTransform != null)
		{
			_deliveriesManager = parentTransform.GetComponent<DeliveriesManager>();
			parentTransform = parentTransform.transform.parent;
		}
		return _deliveriesManager;
	}
	
	private void OnMouseDown()
	{
		List<GameObject> couriersAvailable = baza.GetFreeCouriersGOList();
		// A courier counts as available if the free-courier list is not empty or couriersAvailable
		// is positive.
		if (couriersAvailable.Count > 0 || baza.couriersAvailable > 0)
		{
			// Already in money mode, so a second press is ignored.
			if(manager.cursor.cursorType == Cursor.CursorTypes.money){return;}
			// Cleared so the check in Update waits for the release that follows this press.
			mouseRealised = false;
			manager.cursor.cursorType = Cursor.CursorTypes.money;
			house.utilityChargeIconClicked = true;
			baza.utilityChargeGetingStarted = true;
		}
		else
		{
			negativeInfoPan = true;
			if (infoPanGO)
			{
				Destroy(infoPanGO);
			}
			// Replaces any existing panel so only the negative message shows.
			infoPanGO = CommonActs.InstantiateInfoPan(transform, house.gameObject);
			baza.dialog.ShowMessageInfoPanel(0, 0, 0, 1, infoPanGO); 
			infoPanTimer = Time.deltaTime;
		}
	} 
	
	private void EndUtilityChargeGetting()
	{
		// Cleared whether or not the courier was sent; utilityChargeCourierSend is set only when
		// SendCourierToUtilityCharge succeeds.
		house.utilityChargeIconClicked = false;
		Waypoint2 hoseWaypoint = house.GetComponent<Waypoint2>();
		if (baza.SendCourierToUtilityCharge(hoseWaypoint, house))
		{
			house.utilityChargeCourierSend = true;
		}
		// The cursor and the base flag are reset only if money mode is still active.
		if(manager.cursor.cursorType == Cursor.CursorTypes.money)
		{
			baza.utilityChargeGetingStarted = false;
			manager.cursor.cursorType = Cursor.CursorTypes.none;
		}
	}
	
	private void OnMouseEnter()
	{
		hovered = true;
		// The hover panel shows the charge amount as a gold gain and a cost of one courier.
		if (infoPanGO == null && infoPanPos != null)
		{
			negativeInfoPan = false;
			infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, gameObject);
			infoPanGO.transform.parent = house.transform;
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
			if (infoPan != null)
			{
				infoPan.gold = house.utilityChargeSize;
				infoPan.goldPlus = true;
				infoPan.couriers = 1;
				infoPan.negative = false;
				infoPan.Init(Convert.ToString(baza.dialog.BuildingNames["Charge"]), baza);
			}
			else
			{
				Destroy(infoPanGO);
				Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
			}
		}
	}
	
	private void OnMouseExit()
	{
		hovered = false;
		// Houses with UtilityCargeEndlessLife keep the icon on after the pointer leaves.
		if (!house.UtilityCargeEndlessLife)
		{
			IconOff();
		}
		if (infoPanGO != null)
		{
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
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
	
	private void OnMouseUp()
	{
		BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true);
		// Releasing away from the icon on the first release ends the mode at once, as with a drag;
		// releasing over it only arms mouseRealised so that the next click, handled in Update,
		// ends it.
		if (!hovered && !mouseRealised)
		{
			EndUtilityChargeGetting();
		}
		mouseRealised = true;
	}
	
	private void OnBecameVisible(){
		if (!isIconOn)
		{
			gameObject.layer = 8;
			Debug.LogWarning("attempt of external layer change to visible in " + gameObject.name + ". Cancelled");
		}
	}

	private void OnBecameInvisible(){
		if (isIconOn)
		{
			gameObject.layer = 0;
			Debug.LogWarning("attempt of external layer change to invisible in " + gameObject.name + ". Cancelled");
		}
	}
}
