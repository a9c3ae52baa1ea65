/*
 * Base for house icons that pulse in scale and darken when the way from the base is blocked or
 * resources are short. IconOn moves the icon to layer 0 and starts the checkWay coroutine. IconOff
 * moves the icon, its ok icon and its progress bar to layer 8, restores the scale and stops the
 * coroutine. The started flag keeps repeated IconOn calls from starting a second coroutine.
 * checkWay sets wayClear, which AnimateIcon reads to choose between pulsing and resting at
 * origSize.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class AbstractHouseIcon : Observer
{
	protected LevelManager manager;
	protected House house;
	
	public GameObject okIcon;
	public GameObject progressBar;
	
	protected Material defaultMat;
	public Material inaccessibleMat;
	
	protected bool hovered = false;
	protected float maxSize;
	protected float growStep;
	protected float origSize;
	protected bool started = false; //if checkWay coroutine is running
	protected bool wayClear = false;
	protected bool isEnoughResources = true;

	public float maxScale = 1.1f;
	protected bool isGrowing = true; //if size grows up
	public float pulseCycleTime = 0.15f;
	
	public bool IsMouseOver {
		get {
			return hovered;
		}
	}

	public override void GetAlert(Observer sourse)
	{
	}

	/// <summary>
	/// Pulses x and y, both taken from pos.x, by growStep per second, and reverses at origSize *
	/// maxScale and at origSize. For example, origSize 1, maxScale 1.1 and pulseCycleTime 0.15 give
	/// growStep ≈ 0.33, so one rise takes about 0.3 s.
	/// </summary>
	protected virtual void AnimateIcon()
	{
		// pulses only if the way is clear
		if (wayClear)
		{
			Vector3 pos = transform.localScale;
			if (isGrowing)
				transform.localScale = new Vector3(pos.x + growStep * Time.deltaTime, pos.x + growStep * Time.deltaTime, pos.z);
			else
				transform.localScale = new Vector3(pos.x - growStep * Time.deltaTime, pos.x - growStep * Time.deltaTime, pos.z);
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
	
	protected virtual void RestoreIcon()
	{
		transform.localScale = new Vector3(origSize, origSize, origSize);
	}
	
	protected House GetHouse()
	{
		House house = null;
		// Walks from the parent up through the ancestors and returns the first House found, or
		// null at the root. The icon's own object is not checked.
		for (Transform tempTr = transform.parent; house == null && tempTr != null; house = tempTr.GetComponent<House>(), tempTr = tempTr.transform.parent){}
		return house;
	}
	
	protected virtual void IconOn()
	{
		gameObject.layer = 0; // default
		AnimateIcon();
		if (!started)
		{
			started = true;
			StartCoroutine("checkWay");
		}
	}
	
	protected virtual void IconOff()
	{
		gameObject.layer = 8; // iconsOnInit
		if (okIcon != null)
			okIcon.layer = 8;
		if (progressBar != null)
			progressBar.layer = 8;
		RestoreIcon();
		if (started)
		{
			started = false;
			StopCoroutine("checkWay");
		}
	}
	
	protected virtual IEnumerator checkWay()
	{
		Transform WPtransform = transform.parent;
		while(WPtransform.transform.parent != null && WPtransform.GetComponent<Waypoint2>() == null)
			WPtransform = WPtransform.transform.parent;
		while(true)
		{
			// Rechecks once a second. The final material is the default one only when the way is
			// clear and isEnoughResources is true.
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
			
			if (!isEnoughResources)
			{
				gameObject.renderer.material = inaccessibleMat;
			}
			else if (wayClear)
			{
				gameObject.renderer.material = defaultMat;
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
	
}
