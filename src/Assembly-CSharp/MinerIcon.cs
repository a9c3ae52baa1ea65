/*
 * Drives a worker-slot icon on a building's child object, where the parent carries an
 * AbstractWorkerAssignableBuilding and sometimes a Mine. Update picks a material or layer from
 * status, but only in def mode and only once a Mine parent is built; lastStatus stops most
 * branches from reapplying the same material every frame. Clicking an empty slot asks the building
 * to take a worker; if it refuses, an info panel explains why and Update destroys it after
 * infoPanTime. Clicking a filled slot goes to OnFilledWorkerIconClicked, and hovering a filled
 * slot swaps in fireMinerMat until the pointer leaves.
 */
using System;
using UnityEngine;

public class MinerIcon : MonoBehaviour 
{
	public MinerIcon.MinerIconStatus status = MinerIcon.MinerIconStatus.noMiner;
	private Mine mine;
	
	public Material minerMat;
	public Material noMinerMat;
	public Material fireMinerMat;
	public Material minerInWayMat;
	
	/// <summary>
	/// Status from the previous def-mode frame; the miner, orderedMiner and noMat branches act only
	/// when status differs from it, so each change is applied once.
	/// </summary>
	private MinerIcon.MinerIconStatus lastStatus;

	private GameObject infoPanGO;
	private LevelManager manager;
	/// <summary>
	/// 0 means no countdown; OnMouseDown starts it at one frame's deltaTime so the &gt; 0 test in
	/// Update begins adding time, and at infoPanTime (2 s) Update destroys the panel and resets it
	/// to 0.
	/// </summary>
	private float infoPanTimer = 0;
	private float infoPanTime = 2.0f;
	private AbstractWorkerAssignableBuilding building = null;
	private DefHighlight highlight = null;
	
	public enum MinerIconStatus
	{
		miner = 1,
		noMiner = 2,
		orderedMiner = 3,
		fireMiner = 4,
		noMat = 99
		};
	
	private void Start () 
	{
		// Null for non-mine buildings; then isBuild keeps its default and OnMouseDown takes the
		// University path.
		mine = transform.parent.GetComponent<Mine>();
		
		 building = transform.parent.GetComponent<AbstractWorkerAssignableBuilding>();
		
		if (building == null)
		{
			Debug.LogError("null!!");
		}
		
		status = MinerIcon.MinerIconStatus.noMiner;
		
		highlight = building.GetComponent<DefHighlight>();
		
		if (!manager){manager = CommonActs.GetManager(this);}
	}
	
	/// <summary>
	/// Defaults to true so buildings without a Mine still show the icon in def mode.
	/// </summary>
	private bool isBuild = true;
	
	private void Update () 
	{
		if (mine)
		{
			isBuild = mine.isBuild;
		}
		
		if (manager.curMode == LevelManager.GameMode.def && isBuild)
		{
			gameObject.layer = 0;
			if (status == MinerIcon.MinerIconStatus.miner && lastStatus != MinerIcon.MinerIconStatus.miner &&
				lastStatus != MinerIcon.MinerIconStatus.fireMiner)
			{
				renderer.material = minerMat;
				gameObject.layer = 0;
			}
			else if (status == MinerIcon.MinerIconStatus.noMiner && renderer.material != noMinerMat && (highlight.IsSelected || (mine != null && mine.isMinerSended == true)))
			{
				renderer.material = noMinerMat;
				gameObject.layer = 0;
			}
			else if (status == MinerIcon.MinerIconStatus.orderedMiner && lastStatus != MinerIcon.MinerIconStatus.orderedMiner)
			{
				renderer.material = minerInWayMat;
				gameObject.layer = 0;
			}
			else if (status == MinerIcon.MinerIconStatus.noMat && lastStatus != MinerIcon.MinerIconStatus.noMat)
			{
				gameObject.layer = 8;
			}
			else if (status == MinerIcon.MinerIconStatus.noMiner && !highlight.IsSelected)
			{
				status = MinerIcon.MinerIconStatus.noMiner;
				gameObject.layer = 8;			
			}
			
			// Updated only while in def mode and built, so a mode change does not disturb the
			// change detection above.
			lastStatus = status;
		}
		else {gameObject.layer = 8;}
		
		if (infoPanGO && infoPanTimer > 0 && infoPanTimer < infoPanTime)
		{
			infoPanTimer += Time.deltaTime;
			gameObject.layer = 8;
		}
		else if (infoPanGO && infoPanTimer >= infoPanTime)
		{
			Destroy(infoPanGO);
			infoPanTimer = 0;
		}
	}
	
	void OnMouseDown()
	{
		// DefHighlight must report the mouse as released, and only empty slots reach the
		// assignment path.
		if(status == MinerIcon.MinerIconStatus.noMiner && highlight.MouseReleased)
		{
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true);
			// Passes the click on to the building's DefHighlight so its own press handling still
			// runs when the icon takes the click.
			highlight.SendMessage("OnMouseDown");
			if ( building.OnNoWorkerIconClicked(this) )
			{
				if (mine != null)
				{
					// Keeps noMinerMat visible in Update even after the building is deselected.
					mine.isMinerSended = true;
				}
			}
			else
			{
				Baza bazaObj = manager.BazaGO.GetComponent<Baza>();
				
					infoPanGO = CommonActs.InstantiateInfoPan(transform, gameObject);
					infoPanGO.transform.parent = manager.transform;
					if (mine != null)
					{
						// Free workers are counted as workersAvailable plus the free-worker list;
						// for example 0 + 0 < 1 with no miner sent selects the no-worker message.
						if (  bazaObj.workersAvailable + bazaObj.GetFreeWorkersGOList().Count < 1 && mine.isMinerSended== false )
						{
							bazaObj.dialog.ShowMessageInfoPanel(0, 0, 1, 0, infoPanGO);
						}
						else if (status != MinerIcon.MinerIconStatus.orderedMiner)
						{
							bazaObj.dialog.ShowMessageInfoPanel(0, 0, 0, 0, infoPanGO);
						}
					}
					else
					{
						University _university = transform.parent.GetComponent<University>();
						if (  bazaObj.workersAvailable + bazaObj.GetFreeWorkersGOList().Count < 1 )
						{
							bazaObj.dialog.ShowMessageInfoPanel(0, 0, 1, 0, infoPanGO);
						}
						else if (_university.minGoldPrice > bazaObj.goldValue || _university.minOrePrice > bazaObj.oreValue)
						{
							// Only the resource that falls short is reported: with minGoldPrice
							// 50, goldValue 30, minOrePrice 10, oreValue 20 the panel gets 50 and
							// 0.
							int[] resArr = new int[2]{0,0};
							
							if (_university.minGoldPrice > bazaObj.goldValue){resArr[0] = _university.minGoldPrice;}
							if (_university.minOrePrice > bazaObj.oreValue){resArr[1] = _university.minOrePrice;}
							
							bazaObj.dialog.ShowMessageInfoPanel(resArr[0], resArr[1], 0, 0, infoPanGO);
						}
						else if (status != MinerIcon.MinerIconStatus.orderedMiner)
						{
							bazaObj.dialog.ShowMessageInfoPanel(0, 0, 0, 0, infoPanGO);
						}

					}
					
					gameObject.layer = 8;
					// Layer 8 keeps the icon out of the way while the panel shows; the timer
					// starts above zero so Update counts it down.
					infoPanTimer = Time.deltaTime;
			}
		}
		else if (status == MinerIcon.MinerIconStatus.miner)
		{
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.Click, true);
			building.OnFilledWorkerIconClicked(this);
		}
	}
	
	void OnMouseUp()
	{
		highlight.SendMessage("OnMouseUp");
	}
	
	void OnMouseEnter()
	{
		if (status == MinerIcon.MinerIconStatus.miner)
		{
			renderer.material = fireMinerMat;
		}
	}
	void OnMouseExit()
	{
		if (status == MinerIcon.MinerIconStatus.miner)
		{
			renderer.material = minerMat;
		}
		// Non-negative panels close as soon as the pointer leaves; negative ones stay until the
		// timer has run out.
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
}
