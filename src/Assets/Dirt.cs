/*
 * Animates a dirt waypoint while it is being cleaned by stepping its sprite through a list of
 * materials as time passes, and reports the same elapsed time as progress. On maze levels it moves
 * itself and its sprite to layer 8, clears the waypoint's dirt and block flags, and gives the
 * sprite a large trigger sphere. The stage length comes from the level manager's holeCleanTime.
 * The materials list should hold at least two entries so the time per stage is finite.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dirt : MonoBehaviour
{
	
	[HideInInspector]
	public bool orderedCleaning;
	
	private LevelManager manager;
	private Baza baza;
	
	public List<Material> materials;
	public List<Material> materialsWSM;

	private Waypoint2 thisWP;

	private int shouldBeSprite, nowSprite;

	public GameObject spriteObj;

	private float constructTimer;
	private float constructMaxTime;

	private bool isMazeLevel;

	void Start()
	{

		isMazeLevel = transform.parent.GetComponent<WPContainer>().isMaze;
		if (isMazeLevel)
		{
			gameObject.layer = 8; //ignoreraycast hack:(
			Waypoint2 wp = GetComponent<Waypoint2>();
			wp.isDirt = false;
			wp.isBlock = false;
			spriteObj.layer = 8;
			// The trigger sphere on the sprite has a radius of 35 (10 * 3.5).
			SphereCollider sc = spriteObj.AddComponent<SphereCollider>();
			sc.isTrigger = true;
			sc.radius = 10 * 3.5f;
			

		}
		thisWP = GetComponent<Waypoint2>();
		
		manager = CommonActs.GetManager(this);
		
		baza = manager.BazaGO.GetComponent<Baza>();
		
		
		if (baza == null)
		{
			Debug.LogError("cannot get Baza component from BazaGO");
		}

		constructTimer = 0;

		shouldBeSprite = 0;
		constructMaxTime = manager.holeCleanTime;

		// Starting the animation at a random point keeps dirt objects from animating in step with
		// each other.
		if (spriteObj.animation != null)
		{
			AnimationState animationState = spriteObj.animation["SomethingOnWater"];
			if (animationState != null)
			{
				animationState.time = Random.Range(0, animationState.length);
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{

		if(thisWP.status == Waypoint2.WPStatuses.cleaning)
		{
			// The timer stops advancing after the first frame that passes constructMaxTime.
			if(constructTimer <= constructMaxTime)
			{
				constructTimer += Time.deltaTime;

				// The stage index is the elapsed time divided by the time per stage, rounded. With
				// 5 materials and a 10 s clean, each stage lasts 2.5 s. At 6 s, 6 / 2.5 = 2.4,
				// which rounds to 2. At 10 s it reaches index 4, the last one.
				shouldBeSprite = Mathf.RoundToInt(constructTimer / (constructMaxTime / (materials.Count - 1)));

				// Stages only move forward. nowSprite starts at 0, so material 0 is never
				// reassigned here.
				if (shouldBeSprite > nowSprite)
				{
					spriteObj.renderer.material = materials[shouldBeSprite];
					MatSwitcher matSwitcher = spriteObj.GetComponent<MatSwitcher>();
					if (matSwitcher != null)
					{
						// The alternate material for a stage is copied only when that index exists
						// in materialsWSM and the stage is past 0.
						if (materialsWSM.Count > shouldBeSprite && shouldBeSprite > 0)
						{
							matSwitcher.WSMMat = materialsWSM[shouldBeSprite];
						}
					}
					nowSprite = shouldBeSprite;
				}
			}
		}
	}
	
	void OnMouseDown()
	{

	}

	public float GetCleaningProgress()
	{
		if (thisWP.status == Waypoint2.WPStatuses.cleaning)
		{
			return (constructTimer / constructMaxTime);
		}
		else
		{
			return 0;
		}
	}
}
