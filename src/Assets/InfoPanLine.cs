/*
 * Lays out one horizontal row of an info panel. Callers set actionLabelSTR and resources, then
 * call Init. Init creates an optional caption and one InfoPanResource element per entry, measures
 * each element's width from its renderers' bounds, and places the elements left to right. It then
 * moves the whole row left by half its total width so the row is centred where it started. The
 * total is left in lineWidth, which InfoPan reads to size its background.
 */
using UnityEngine;

using System.Xml.Serialization;
using System.Collections.Generic;

public class InfoPanLine : MonoBehaviour
{
	/// <summary>
	/// Describes one entry in a row. isPositive uses InfoPanResource's -1, 0, 1 convention.
	/// </summary>
	public struct ResourcesAndValues
	{
		public InfoPanResource.Resources resource;
		public bool hasValue;
		public bool totalValue;
		public int amount;
		public int isPositive;
	}

	public GameObject actionLabelPrefab;

	public List<InfoPanResource.Resources> resourceList = new List<InfoPanResource.Resources>();
	public List<ResourcesAndValues> resources = new List<ResourcesAndValues>();

	public GameObject resourcePrefab;

	private Color neutralNumberCol;

	[HideInInspector]
	public TextMesh actionLabelTM;

	public string actionLabelSTR;

	public float resourceOffset;

	public float lineWidth;
	

	
	void Start()
	{
	}
	
	void Update()
	{
		
	}

	public void Init()
	{
		// 255 / 255 is integer division, which gives an alpha of 1.
		neutralNumberCol = new Color(0.40784314f, 0.28235295f, 0.13725491f, 255 / 255);
		List<float> lineWidthsList = new List<float>();

		List<GameObject> lineElements = new List<GameObject>();

		if (actionLabelSTR != string.Empty)
		{
			GameObject theActionLabel = Instantiate(actionLabelPrefab, transform.position, Quaternion.identity) as GameObject;
			theActionLabel.transform.parent = transform;
			theActionLabel.transform.localRotation = Quaternion.identity;
			actionLabelTM = theActionLabel.GetComponent<TextMesh>();
			actionLabelTM.renderer.material.color = neutralNumberCol;
			actionLabelTM.text = actionLabelSTR;

			// The caption's width is the x extent of its rendered bounds.
			lineWidthsList.Add(theActionLabel.renderer.bounds.max.x - theActionLabel.renderer.bounds.min.x);
			lineElements.Add(theActionLabel);
		}
	

		
		foreach (ResourcesAndValues resourceAndValue in resources)
		{

			GameObject temp = Instantiate(resourcePrefab, transform.position, Quaternion.identity) as GameObject;
			temp.transform.parent = transform;
			temp.transform.localRotation = Quaternion.identity;
			InfoPanResource resTemp = temp.GetComponent<InfoPanResource>();
			resTemp.resource = resourceAndValue.resource;
			resTemp.hasValue = resourceAndValue.hasValue;
			resTemp.totalValue = resourceAndValue.totalValue;
			if (resourceAndValue.hasValue)
			{
				resTemp.val = resourceAndValue.amount;
			}
			resTemp.isPositive = resourceAndValue.isPositive;
			// Start is called directly so the value text and icon are set before the bounds are
			// measured.
			resTemp.Start();

			resourceList.Add(resourceAndValue.resource);

			List<Renderer> renderers = new List<Renderer>();

			renderers = GetRenderersRecursively(temp);

			// The recursive search already includes the root renderer, so the Contains check
			// prevents counting it twice.
			if (temp.renderer != null && !renderers.Contains(temp.renderer))
			{
				renderers.Add(temp.renderer);
			}

			float lineStart = 0;
			float lineEnd = 0;


			// The element's extent is the union of its renderers' x ranges. An icon spanning 0 to
			// 32 and text spanning 30 to 50 give a start of 0, an end of 50 and a width of 50.
			if (renderers.Count > 1)
			{
				bool started = false;
				foreach (Renderer tempRenderer in renderers)
				{

					if (!started)
					{
						lineStart = tempRenderer.bounds.min.x;
						lineEnd = tempRenderer.bounds.max.x;
						started = true;
					}
					else
					{
						float rendererLineStart = tempRenderer.bounds.min.x;
						float rendererLineEnd = tempRenderer.bounds.max.x;
						if (rendererLineStart < lineStart)
						{
							lineStart = rendererLineStart;
						}
						if (rendererLineEnd > lineEnd)
						{
							lineEnd = rendererLineEnd;
						}
					}

				}
			}
			else if (renderers.Count == 1)
			{
				lineStart = renderers[0].bounds.min.x; ;
				lineEnd = renderers[0].bounds.max.x; ;
			}

			float lineWidth = lineEnd - lineStart;

			lineWidthsList.Add(lineWidth);

			for (int i = 0; i < renderers.Count; i++)
			{
				// The shift centres the element's extent on the row's x. With the row at 100, a
				// start of 80 and a width of 50, the shift is -5, giving 75 to 125.
				renderers[i].transform.Translate(Vector3.right * (lineWidth / -2 + transform.position.x - lineStart));
			}

			lineElements.Add(temp);
		}

		// Elements are centred one after another, accumulating into the lineWidth field from its
		// current value. The two lists are filled in step, so their indices match. resourceOffset
		// is added only after elements from index 1 up to the second-to-last. With widths 40, 30
		// and 30 and an offset of 5, the centres fall at 20, 55 and 90, for a total of 105.
		for (int i = 0; i < lineWidthsList.Count; i++)
		{
			lineElements[i].transform.position = transform.position;
			lineElements[i].transform.Translate(Vector3.right * (lineWidth + lineWidthsList[i] * 0.5f));
			lineWidth += lineWidthsList[i];
			if (lineWidthsList.Count > i + 1 && i > 0)
			{
				lineWidth += resourceOffset;
			}
		}

		// Shifting left by half the total centres the finished row on its starting position.
		transform.Translate(Vector3.right * -0.5f * lineWidth);

	}

	/// <summary>
	/// Collects renderers depth-first, root first, into one shared list.
	/// </summary>
	private List<Renderer> GetRenderersRecursively(GameObject go)
	{
		List<Renderer> renderersList = new List<Renderer>();
		return GetRenderersRecursively(go, ref renderersList);
	}

	private List<Renderer> GetRenderersRecursively(GameObject go, ref List<Renderer> renderersList)
	{
		if (go.renderer != null)
		{
			renderersList.Add(go.renderer);
		}

		foreach (Transform child in go.transform)
		{
			GetRenderersRecursively(child.gameObject, ref renderersList);
		}

		return renderersList;
	}
}
