/*
 * Shows the ore chunks stored at the parent Mine as a bag icon. In def mode Update reads
 * mine.oreChunksStoring and moves the displayed count one step per frame toward it, picking bag1
 * to bag4 from that count. Each step up adds one chunk that can be clicked, and a click removes
 * one only when the mine accepts it. Hovering while a chunk can be clicked shows an info panel
 * with the mine's ore amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class OreChunkIcon : MonoBehaviour
{
	private Mine mine;
	public bool served;
	private LevelManager manager;
	public int oreChunkCount = 0;
	private int oreChunkLastCount = 0;
	/// <summary>
	/// Goes up once for each displayed increase and down once for each click the mine accepts, so
	/// it never counts chunks whose arrival has not yet been shown.
	/// </summary>
	private int oreChunkCanBeClicked;
	private List<Material> materials = new List<Material>();
	public Material bag1;
	public Material bag2;
	public Material bag3;
	public Material bag4;
	
	public Transform valuesInfoPanTransform;
	private GameObject valuesInfoPanGO;
	
	public float colliderRadius = 40f;
	
	void Start ()
	{
		materials.Add(bag1);
		materials.Add(bag2);
		materials.Add(bag3);
		materials.Add(bag4);
		
		oreChunkLastCount = oreChunkCount;
		
		if (manager == null)
		{
			manager = CommonActs.GetManager(this);
		}
		
		mine = transform.parent.GetComponent<Mine>();
		
		if (mine == null)
		{
			Debug.LogError("OreChunkIcon cannot find mine");
		}
	}
	
	void Update ()
	{
		if (manager.curMode == LevelManager.GameMode.def)
		{
			gameObject.layer = 0;
			oreChunkCount = mine.oreChunksStoring;
			
			// An empty store hides the icon right away, even while the displayed count is still
			// stepping down.
			if (oreChunkCount == 0)
			{
				gameObject.layer = 8;
			}
			
			// Example: displayed 1 and stored 3 give bag2, then bag3 on the next frame, and two
			// clickable chunks.
			if (oreChunkLastCount != oreChunkCount)
			{
				if (oreChunkCount > oreChunkLastCount)
				{
					oreChunkLastCount++;
					oreChunkCanBeClicked++;
				}
				else
				{
					oreChunkLastCount--;
				}
				
				if (oreChunkLastCount > 0)
				{
					// Displayed counts 1 to 4 map to bag1 to bag4.
					renderer.material = materials[oreChunkLastCount-1];
				}
				else
				{
					gameObject.layer = 8;
				}
			}
		}
		else
		{
			gameObject.layer = 8;
		}
	}
	
	private void OnMouseDown()
	{
		if (oreChunkCanBeClicked > 0 )
		{
			// The count drops only if the mine reports that it handled the click.
			if (mine.OnOrechunkIconClicked())
			{
				oreChunkCanBeClicked--;
			}
		}
		if (valuesInfoPanGO != null)
		{
			// Any click closes the hover panel.
			Destroy(valuesInfoPanGO);
		}
	}
	
	private void OnMouseOver()
	{
		// Opens at most one panel at a time, and only while a chunk can be clicked.
		if (oreChunkCanBeClicked > 0 && valuesInfoPanGO == null && valuesInfoPanTransform != null)
		{
			valuesInfoPanGO = Instantiate(manager.infoPanGO, valuesInfoPanTransform.position, valuesInfoPanTransform.rotation) as GameObject;
			valuesInfoPanGO.transform.parent = transform;
			InfoPan infoPan = valuesInfoPanGO.GetComponent<InfoPan>();
			if (infoPan != null)
			{
				infoPan.ore = mine.oreAmount;
				infoPan.orePlus = true;
				infoPan.couriers = 1;
				infoPan.Init(System.Convert.ToString(manager.dialog.BuildingNames["Ore_chunk"]), manager.BazaGO.GetComponent<Baza>());
			}
			else
			{
				Destroy(valuesInfoPanGO);
				Debug.LogError("cannot get InfoPanIcon component from " + valuesInfoPanGO.name + " for " + gameObject.name);
			}
		}
	}
	
	private void OnMouseExit()
	{
		if (valuesInfoPanGO != null)
		{
			Destroy(valuesInfoPanGO);
		}
	}
}
