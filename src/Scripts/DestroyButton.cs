/*
 * Runs a timed demolition after a click. Every two seconds it spawns an explosion at the next of
 * explPositions, from index 10 down to 0, and blanks the matching sprite material. At steps 5, 2
 * and 0 it hides and disables mines[2], mines[1] and mines[0]. Pressed turns true once step 2 has
 * fired. Hovering shows an info panel named by the dialog entry for Dynamite_plant.
 */
using UnityEngine;
using System;

public class DestroyButton : MonoBehaviour {

	private bool pressed=false;
	public GameObject sprite;
	public GameObject expl;
	private int i=10;
	private float time=2f;
	public Material transparent;
	public GameObject[] mines;
	public Transform[] explPositions;
	public Transform infoPanPos;
	private GameObject infoPanGO;


	private Baza baza;
	private float timer;
	private MeshRenderer spriteMR;
	/// <summary>
	/// _pressed drives the running sequence, while pressed, exposed through Pressed, is the result
	/// that other code reads.
	/// </summary>
	private bool _pressed = false;

	public bool Pressed {
		get {
			return pressed;
		}
	}

	void Start () {
		expl.GetComponent<Detonator>().size = 200;
		baza = CommonActs.GetManager(this).BazaGO.GetComponent<Baza>();
		spriteMR = sprite.GetComponent<MeshRenderer>();
	}
	
    // Поочередные взрывы мин с осыпанием графических элементов кнопки и отключение
	void Update () {
		if (_pressed) {
						if (timer < time) {
								timer += Time.deltaTime;
						} else {
								if (i >= 0) {
										// i starts at 10, so explPositions and the sprite's
										// materials need at least 11 entries.
										GameObject expl_ = Instantiate (expl, explPositions [i].position, sprite.transform.rotation) as GameObject;
										expl_.transform.parent = this.transform;
										spriteMR.materials [i].mainTexture = transparent.mainTexture;
										timer = 0;
										if (i == 0 || i == 2 || i == 5) {
												int minesI = 0;
												switch (i) {
												case 0:
														minesI = 0;
														break;
												case 2:
														minesI = 1;
														break;
												case 5:
														minesI = 2;
														break;
												}
												mines [minesI].GetComponent<Mine> ().mss.spriteObj.renderer.enabled = false;
												mines [minesI].collider.enabled = false;
										}
								}
								if (i == 2) {
										pressed = true;
								}
				
								// The step after index 0 waits another full interval, then clears
								// _pressed. i ends at -2 and is never reset, so a later click does
								// not replay the sequence.
								if (i == -1) {
										_pressed = false;
								}
								i--;
						}
				}
	}

	private void OnMouseEnter() {
		if (infoPanGO == null && (infoPanPos != null)) {
			infoPanGO = CommonActs.InstantiateInfoPan(this.infoPanPos, base.gameObject);
			infoPanGO.transform.parent = transform.parent.transform;
			
			InfoPan infoPan = infoPanGO.GetComponent<InfoPan>();
			if (infoPan != null) {
				infoPan.Init(Convert.ToString(baza.dialog.BuildingNames["Dynamite_plant"]), baza);
			} else {
				Destroy(infoPanGO);
				Debug.LogError("cannot get InfoPanIcon component from " + infoPanGO.name + " for " + gameObject.name);
			}
		}
	}
	
	void OnMouseDown () {
		transform.gameObject.layer = 8;
		_pressed = true;
	}
	
	void OnMouseExit () {
		if (infoPanGO != null) {
			Destroy(infoPanGO);
		}
	}
}
