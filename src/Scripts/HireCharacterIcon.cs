/*
 * Provides a button under the base object that hires a courier or a worker for gold. It is visible
 * while the base is selected. A click either shows a panel with the missing gold or calls Baza to
 * hire. The hire disables the colliders of both hire icons, which are found by the names
 * hireWorker and hireCourier, and puts the base into waiting status. During waiting, Update shows
 * a progress bar based on baza.waitingTimer. After the timeout, once both icons are hidden, it
 * re-enables the colliders and returns the base to default status.
 */
using UnityEngine;
using System;

public class HireCharacterIcon : MonoBehaviour
{
	private Baza baza;
	private LevelManager manager;
	public enum Characters {
		courier,
		worker
	}
	public Characters character;
	
	private Material defMat;
	public Material lightMat;
	private Vector3 defScale;
	private Vector3 defScaleLight;
	private float defColRadius;
	public float scale;
	private bool mouseOver = false;
	
	private bool isCharging = false;
	public GameObject progressBar;
	private GameObject hireWorker;
	private GameObject hireCourier;
	public Transform infoPanPos;
	private GameObject infoPanGO;
	private float infoPanTimer = 0;
	private float infoPanTime = 2;
	
	private float uCProgress;
	
	/// <summary>
	/// Progress up to this fraction always keeps the icon and bar visible during waiting.
	/// </summary>
	private float chargeRatio = 0.2f;

	void Start ()
	{
		gameObject.layer = 8;
		manager = CommonActs.GetManager (this);
		baza = transform.parent.GetComponent<Baza> ();		
		if (baza == null) {
			Debug.LogError ("Hire character icon object IS NOT under baza object");
		}
		
		defMat = renderer.material;
		
		defScale = transform.localScale;
		// Only x and y are scaled; z is fixed at 1.
		defScaleLight = new Vector3 (defScale.x * scale, defScale.y * scale, 1);	
		SphereCollider scol = (SphereCollider)collider;
		defColRadius = scol.radius;
		
		hireWorker = GameObject.Find ("hireWorker");
		hireCourier = GameObject.Find ("hireCourier");
	}

	void Update ()
	{
		if (baza.status == Baza.BazaStatus.defaultStatus) {
			if (baza.highlight.IsSelected) {
				gameObject.layer = 0;
			} else {
				gameObject.layer = 8;
			}
			if (!mouseOver && transform.localScale != defScale) {
				SphereCollider scol = (SphereCollider)collider;
				// Example: defColRadius 1 and scale 2 give Lerp(0.5, 1, 0.75) = 0.875.
				scol.radius = Mathf.Lerp (defColRadius / scale, defColRadius, 0.75f);
			}
			if (infoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime) {
				infoPanTimer += Time.deltaTime;
			} else if (infoPanGO && infoPanTimer >= infoPanTime) {
				Destroy(infoPanGO);
				infoPanTimer = 0;
			}
		}
		else if (baza.status == Baza.BazaStatus.waitingStatus) {
			uCProgress = GetConstructionProgress ();
			// On the first waiting frame isCharging is false, so progress is 0, which passes the
			// chargeRatio test and starts charging. Example: timeout 10 and timer 5 give progress
			// 0.5, which keeps showing only while the base is selected or pointed.
			if (uCProgress <= chargeRatio
			    || ((baza.highlight.IsSelected || baza.highlight.IsPointed) 
			    && baza.waitingTimer <= manager.bazaBuyCharWaitingTimeout)) {
				isCharging = true;
				progressBar.layer = 0;
				gameObject.layer = 0;
				progressBar.renderer.material.SetFloat ("_Progress", uCProgress);
			} else {
				progressBar.layer = 8;
				gameObject.layer = 8;
			if (baza.waitingTimer > manager.bazaBuyCharWaitingTimeout) {
				isCharging = false;
				// Both icons must be hidden before either collider is re-enabled and the base
				// leaves waiting status.
				if (hireWorker.layer == 8 && hireCourier.layer == 8) {
					hireCourier.collider.enabled = true;
					hireWorker.collider.enabled = true;
				    baza.SetStatus (Baza.BazaStatus.defaultStatus);
				}
			} 
		}
	}
}

	public float GetConstructionProgress() {
		if (isCharging) {
			// Example: waitingTimer 3 with a timeout of 6 returns 0.5.
			return baza.waitingTimer / manager.bazaBuyCharWaitingTimeout;
		} else {
			return 0;
		}
	}
	
	void OnMouseDown ()
	{
		BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click);
		switch (character) {
		case Characters.courier:
			if (manager.courierPrice > baza.goldValue) {
				if (infoPanGO) {
					Destroy(infoPanGO);
				}
				// The panel is parented to the manager, so it does not follow this icon's
				// transform.
				infoPanGO = CommonActs.InstantiateInfoPan(transform, this.gameObject);
				infoPanGO.transform.parent = manager.transform;
				baza.dialog.ShowMessageInfoPanel(manager.courierPrice, 0, 0, 0, infoPanGO);
				infoPanTimer = Time.deltaTime;
			} else {
				baza.HireCourier ();
				hireCourier.collider.enabled = false;
				hireWorker.collider.enabled = false;
				// OnMouseExit restores the material and drops the hover panel before waiting
				// starts.
				OnMouseExit();
				baza.SetStatus(Baza.BazaStatus.waitingStatus);
			}
			break;
		case Characters.worker:
			if (manager.workerPrice > baza.goldValue) {
				if (infoPanGO) {
					Destroy(infoPanGO);
				}
				infoPanGO = CommonActs.InstantiateInfoPan(transform, this.gameObject);
				infoPanGO.transform.parent = manager.transform;
				baza.dialog.ShowMessageInfoPanel(manager.workerPrice, 0, 0, 0, infoPanGO);
				infoPanTimer = Time.deltaTime;
			} else {
				baza.HireWorker ();
				hireCourier.collider.enabled = false;
				hireWorker.collider.enabled = false;
				OnMouseExit();
				baza.SetStatus(Baza.BazaStatus.waitingStatus);
			}
			break;
		}
	}

	void OnMouseEnter ()
	{
		// The hover highlight appears only when the base can pay for this icon's character.
		if ((baza.goldValue >= manager.courierPrice && character == Characters.courier) || (baza.goldValue >= manager.workerPrice && character == Characters.worker)) {
			mouseOver = true;
			renderer.material = lightMat;
		}
		if (infoPanGO == null && (infoPanPos != null)) {
			infoPanGO = CommonActs.InstantiateInfoPan(infoPanPos, base.transform.parent.gameObject);
			
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
			if (infoPan != null) {
				infoPan.gold = character == Characters.worker ? manager.workerPrice : manager.courierPrice;
				infoPan.goldPlus = false;
				infoPan.ore = 0;
				infoPan.workers = 0;
				if (character == Characters.courier) {
					infoPan.Init (Convert.ToString(baza.dialog.BuildingNames["Courier"]), baza);
				} else if (character == Characters.worker) {
					infoPan.Init (Convert.ToString(baza.dialog.BuildingNames["Worker"]), baza);
				}
			} else {
				Destroy(infoPanGO);
				Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
			}
		}
	}

	void OnMouseExit ()
	{
		// After the charge fraction, the icon and bar hide as soon as the pointer leaves.
		if (baza.status == Baza.BazaStatus.waitingStatus && uCProgress > chargeRatio) {
			gameObject.layer = 8;
			progressBar.layer = 8;
		}
		if (mouseOver) {
			renderer.material = defMat;
			mouseOver = false;
		}
		if (infoPanGO != null) {
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
			// Ordinary panels close on exit; a panel marked negative waits for its countdown.
			if (!infoPan.negative) {
				Destroy(infoPanGO);
			} else {
				if (infoPanTimer >= infoPanTime) {
					Destroy(infoPanGO);
					infoPanTimer = 0;
				}
			}
		}
	}
}
