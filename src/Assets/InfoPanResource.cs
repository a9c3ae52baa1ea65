/*
 * Shows one resource icon with an optional number. The icon material depends on the resource kind.
 * The number shows val, or the value object is removed when hasValue is false. The number's colour
 * switches to negativeNumberCol when the entry is a cost (isPositive < 0), is not a total, and the
 * base holds less than val. Start and Update repeat the same work, so the display follows changes
 * to val and to the base's stocks every frame. Start is public so InfoPanLine can run it before
 * measuring.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

public class InfoPanResource : MonoBehaviour
{
	
	public bool hasValue = true;
	public bool totalValue = false;
	public int val = 0;
	public int isPositive = 0; //-1 negative, 0 neutral, 1 positive

	public enum Resources
	{
		water,
		electro,
		gold,
		ore,
		courier,
		worker
	}

	public Resources resource;
	
	public Material waterMat;
	public Material electroMat;
	public Material moneyMat;
	public Material oreMat;
	public Material courierMat;
	public Material workerMat;

	public GameObject resourceGO;
	public GameObject valueGO;

	public Color positiveNumberCol;
	public Color negativeNumberCol;
	public Color neutralNumberCol;

	private LevelManager manager;
	private Baza baza;
	
	private TextMesh textMesh; 
	
	public void Start()
	{

		manager = CommonActs.GetManager(this);
		
		baza = manager.BazaGO.GetComponent<Baza>();
		
		if (valueGO != null)
		{
			textMesh = valueGO.GetComponent<TextMesh>();
			
			if (hasValue)
			{
				textMesh.text = val.ToString();
			}
			else
			{
				// Once it is destroyed, valueGO compares equal to null, so later frames skip this
				// block.
				DestroyImmediate(valueGO);
			}
			
			ChangeTextColor(textMesh, resource);
		}
	}
	
	void Update()
	{
		if (valueGO != null)
		{
			textMesh = valueGO.GetComponent<TextMesh>();
			
			if (hasValue)
			{
				textMesh.text = val.ToString();
			}
			else
			{
				DestroyImmediate(valueGO);
			}
			
			ChangeTextColor(textMesh, resource);
		}
	}
	
	/// <summary>
	/// The text is reset to the neutral colour on every call before the shortfall check, so the
	/// warning colour clears once the stock is enough.
	/// </summary>
	private void ChangeTextColor(TextMesh textMesh, Resources resource)
	{
		
		neutralNumberCol = new Color(0.40784314f, 0.28235295f, 0.13725491f, 255 / 255);
		if (textMesh != null)
			textMesh.renderer.material.color = neutralNumberCol;

		switch(resource)
		{
			case Resources.water:
				resourceGO.renderer.material = waterMat;
				break;
			case Resources.courier:
				resourceGO.renderer.material = courierMat;
				// Couriers on hand are counted as couriersAvailable plus the free list. For
				// example, 2 available plus 1 free is 3, which is below a cost of 4, so the number
				// turns negative.
				List<GameObject> couriersFree = baza.GetFreeCouriersGOList();
				if ((baza.couriersAvailable + couriersFree.Count) < val && isPositive < 0 && !totalValue)
				{
					textMesh.renderer.material.color = negativeNumberCol;
				}
				break;
			case Resources.electro:
				resourceGO.renderer.material = electroMat;
				break;
			case Resources.gold:
				resourceGO.renderer.material = moneyMat;
				// The gold icon is forced to 32 by 32.
				resourceGO.GetComponent<SampleSprite>().Size = new Vector2(32, 32);
				if (baza.goldValue < val && isPositive < 0 && !totalValue)
				{
					textMesh.renderer.material.color = negativeNumberCol;
				}
				break;
			case Resources.ore:
				resourceGO.renderer.material = oreMat;
				if (baza.oreValue < val && isPositive < 0 && !totalValue)
				{
					textMesh.renderer.material.color = negativeNumberCol;
				}
				break;
			case Resources.worker:
				resourceGO.renderer.material = workerMat;
				List<GameObject> workersFree = baza.GetFreeWorkersGOList();
				// Workers are counted the same way as couriers: available plus free.
				if ((baza.workersAvailable + workersFree.Count) < val && isPositive < 0 && !totalValue)
				{
					textMesh.renderer.material.color =  negativeNumberCol;
				}
				break;
		}
	}

}
