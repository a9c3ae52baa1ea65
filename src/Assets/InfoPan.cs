/*
 * Builds a floating info panel. Each Init call clears the earlier rows, adds a text label, then
 * adds one InfoPanLine row each for profit, minimum, need or total, and the object's name,
 * depending on the public amount and flag fields. The rows are stacked by yOffset and centred
 * vertically. On the first Init only, a background sprite and four border sprites are sized around
 * them using the widest row. Row captions are looked up in baza.dialog.InfopanelLabels. OnDestroy
 * destroys the rows the panel created.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

public class InfoPan : MonoBehaviour
{
	public string label;
	public int gold;
	public int ore;
	public int minGold;
	public int minOre;
	public int workers;
	public int couriers;

	public bool goldPlus;
	public bool orePlus;
	public bool negative;

	public bool panelHasMinimum;

	private int lines;

	public List<GameObject> linesList = new List<GameObject>();

	public float yOffset = 20;

	private bool infoPanIsCreated;

	public Material longBorder, shortBorder;

	public GameObject backGO;

	public GameObject lineGO;
	public GameObject labelGO;

	public List<Bounds> linesBounds = new List<Bounds>();

	public Transform linePos;

	public Bounds labelBounds;

	public float boundsOffset = 10;

	public GameObject tempLabelGO;


	
	void Start()
	{	
		// Moves the panel along the camera's forward axis by its distance beyond 500. A panel 800
		// units from the camera moves 300 units toward it.
		transform.Translate(new Vector3(0, 0, -(Vector3.Distance(transform.position, Camera.mainCamera.transform.position) - 500)), Camera.mainCamera.transform);
		
	}
	
	void Update()
	{
		// This depends on tempLabelGO, which only Init assigns, so Init has to run before the
		// first Update.
		labelBounds = tempLabelGO.renderer.bounds;


	}
	
	public void Init(string gameObjectName, Baza baza)
	{

		// Rows from an earlier Init are destroyed so the panel can be rebuilt. The row count then
		// starts again from zero.
		if (linesList.Count > 0)
		{
			while (linesList.Count > 0)
			{
				Destroy(linesList[0]);
				linesList.RemoveAt(0);
			}
		}

		lines = 0;

		// The label sits 10 units toward the camera side of the panel's local z axis, so it draws
		// in front of the background.
		GameObject Label = Instantiate(labelGO, transform.position, Quaternion.identity) as GameObject;
		Label.transform.parent = transform;
		Label.transform.localRotation = Quaternion.identity;
		Label.transform.Translate(new Vector3(0, 0, -10));
		// The check reads the renderer from the labelGO prefab, not from the new instance. The
		// text and bounds are set only when the prefab has a MeshRenderer.
		MeshRenderer renderer = labelGO.GetComponent<MeshRenderer>();
		if (renderer != null)
		{
			Label.GetComponent<TextMesh>().text = label;

			linesBounds.Add(Label.renderer.bounds);
			labelBounds = Label.renderer.bounds;
			tempLabelGO = Label;

		}
		lines++;
		linesList.Add(Label);

		// Gains appear on the profit row only when the amount is above 0 and its plus flag is set.
		// Ore comes before gold, and both are marked positive (1).
		if (gold > 0 && goldPlus || ore > 0 && orePlus)  //Creating profit line
		{
			List<InfoPanLine.ResourcesAndValues> res = new List<InfoPanLine.ResourcesAndValues>();
			
			if (ore > 0 && orePlus)
			{
				InfoPanLine.ResourcesAndValues t = new InfoPanLine.ResourcesAndValues();
				t.resource = InfoPanResource.Resources.ore;
				t.hasValue = true;
				t.totalValue = false;
				t.amount = ore;
				t.isPositive = 1;
				res.Add(t);
			}
			if (gold > 0 && goldPlus)
			{
				InfoPanLine.ResourcesAndValues t = new InfoPanLine.ResourcesAndValues();
				t.resource = InfoPanResource.Resources.gold;
				t.hasValue = true;
				t.totalValue = false;
				t.amount = gold;
				t.isPositive = 1;
				res.Add(t);
			}


			// Passing linesList.Count as the row index puts each new row one yOffset above the row
			// before it. The suffix is appended to the row object's name.
			linesList.Add(CreateLine2(Convert.ToString(baza.dialog.InfopanelLabels["profit:"]), res, linesList.Count, "profit"));
			lines++;
		}

		// The minimum row lists gold before ore, both as costs (-1). It is skipped when both
		// minimums are 0, even if panelHasMinimum is set.
		if (panelHasMinimum)  //If block has minimum line
		{
			if (minOre > 0 || minGold > 0)
			{
				List<InfoPanLine.ResourcesAndValues> res = new List<InfoPanLine.ResourcesAndValues>();


				if (minGold > 0)
				{
					InfoPanLine.ResourcesAndValues t = new InfoPanLine.ResourcesAndValues();
					t.resource = InfoPanResource.Resources.gold;
					t.hasValue = true;
					t.totalValue = false;
					t.amount = minGold;
					t.isPositive = -1;
					res.Add(t);
				}
				if (minOre > 0)
				{
					InfoPanLine.ResourcesAndValues t = new InfoPanLine.ResourcesAndValues();
					t.resource = InfoPanResource.Resources.ore;
					t.hasValue = true;
					t.totalValue = false;
					t.amount = minOre;
					t.isPositive = -1;
					res.Add(t);
				}

				
				linesList.Add(CreateLine2(Convert.ToString(baza.dialog.InfopanelLabels["minimum"]), res, linesList.Count, "min_need"));
				lines++;
			}
		}

		
		// Collects workers, couriers, and any gold or ore not flagged as a gain, all as costs.
		// When the panel has a minimum, each entry is marked totalValue, which stops
		// InfoPanResource from colouring a shortfall, and the row is captioned "total" instead of
		// "need:".
		if(workers > 0 || couriers > 0 || (ore > 0 && !orePlus) || (gold > 0 && !goldPlus))
		{
			List<InfoPanLine.ResourcesAndValues> res = new List<InfoPanLine.ResourcesAndValues>();


			if (workers > 0)
			{	
				InfoPanLine.ResourcesAndValues t = new InfoPanLine.ResourcesAndValues();
				t.resource = InfoPanResource.Resources.worker;
				t.hasValue = true;
				if (panelHasMinimum)
				{
					t.totalValue = true;
				}
				else
				{
					t.totalValue = false;
				}
				t.amount = workers;
				t.isPositive = -1;
				res.Add(t);
			}
			if (couriers > 0)
			{	
				InfoPanLine.ResourcesAndValues t = new InfoPanLine.ResourcesAndValues();
				t.resource = InfoPanResource.Resources.courier;
				t.hasValue = true;
				if (panelHasMinimum)
				{
					t.totalValue = true;
				}
				else
				{
					t.totalValue = false;
				}
				t.amount = couriers;
				t.isPositive = -1;
				res.Add(t);
			}
			if (gold > 0 && !goldPlus)
			{
				InfoPanLine.ResourcesAndValues t = new InfoPanLine.ResourcesAndValues();
				t.resource = InfoPanResource.Resources.gold;
				t.hasValue = true;
				if (panelHasMinimum)
				{
					t.totalValue = true;
				}
				else
				{
					t.totalValue = false;
				}
				t.amount = gold;
				t.isPositive = -1;
				res.Add(t);
			}
			if (ore > 0 && !orePlus)
			{	
				InfoPanLine.ResourcesAndValues t = new InfoPanLine.ResourcesAndValues();
				t.resource = InfoPanResource.Resources.ore;
				t.hasValue = true;	
				if (panelHasMinimum)
				{
					t.totalValue = true;
				}
				else
				{
					t.totalValue = false;
				}
				t.amount = ore;
				t.isPositive = -1;
				res.Add(t);
			}

			if (panelHasMinimum)
			{
				linesList.Add(CreateLine2(Convert.ToString(baza.dialog.InfopanelLabels["total"]), res, linesList.Count, "total_need"));
			}
			else
			{
				linesList.Add(CreateLine2(Convert.ToString(baza.dialog.InfopanelLabels["need:"]), res, linesList.Count, "need"));
			}

			lines++;
		}

		// The name row has no resource entries and is only added for a non-empty name.
		if (gameObjectName != string.Empty)
		{
			List<InfoPanLine.ResourcesAndValues> res = new List<InfoPanLine.ResourcesAndValues>();
		
			linesList.Add(CreateLine2(gameObjectName, res, linesList.Count, "name"));
			lines++;
		}

		float maxSize = 0;
		float borderSizeY = 0;

		// Every row is shifted down by half the stack height. With 4 rows and yOffset 20 that is
		// 40 units, so rows placed at 0, 20, 40 and 60 end at -40, -20, 0 and 20. The width is the
		// widest InfoPanLine plus 15; the plain label has no InfoPanLine, so it is not counted.
		foreach(GameObject temp in linesList)
		{
			temp.transform.Translate(Vector3.up * linesList.Count * yOffset * -0.5f);
			
			InfoPanLine line = temp.GetComponent<InfoPanLine>();

			
			if (line != null)
			{
				if (line.lineWidth + 15 > maxSize)
				{
					maxSize = line.lineWidth + 15;
				}
			}
			
		}
		// Each row contributes yOffset - 6 to the border height: 4 rows at yOffset 20 give 56.
		borderSizeY = (yOffset - 6 )* linesList.Count;
		
		// The background and borders are built once. Later Init calls restack the rows but keep
		// the first size.
		if (!infoPanIsCreated)
		{

			SampleSprite spriteComponent = backGO.GetComponent<SampleSprite>();
			if (spriteComponent != null)
			{
				spriteComponent.Size = new Vector2(maxSize, (yOffset - 6) * linesList.Count);
				spriteComponent.UpdateMesh();
			}
			backGO.renderer.material = lineUniMat;

			
			// The background's centre is used as the reference point for all four border pieces.
			Vector3 backPos = backGO.transform.TransformPoint(backGO.transform.localPosition);

			// These are the half-width of the background and half the full row stack height
			// (yOffset per row).
			float backPosX = maxSize / 2;
			float backPosY = yOffset * linesList.Count / 2;

			// Each border gets UpdateMesh before resizing so its native sprite size can be read.
			// Top and bottom keep that height and widen to maxSize + 10. Left and right keep that
			// width and stretch to borderSizeY + 10.
			for (int i = 0; i < 4; i++)
			{
				GameObject go = new GameObject();
				go.transform.parent = backGO.transform;
				go.transform.rotation = backGO.transform.rotation;
				go.name = "borderPart";
				go.AddComponent<SampleSprite>();

				SampleSprite border = go.GetComponent<SampleSprite>();
				float sizeY = 0;
				float sizeX = 0;

				switch (i)
				{
					case 0: //Верхняя
						// The top edge sits backPosY - 6 above the centre and is pushed back in z
						// by backPosY / 5. The bottom edge sits 5 above the lower half-height and
						// moves forward by backPosY / 4.
						go.transform.position = new Vector3(backPos.x, backPos.y + backPosY-6, backPos.z + backPosY /5);
						go.renderer.material = longBorder;

						border.UpdateMesh();
						sizeY = border.Size.y;
						
						border.PixelCorrect = false;
						border.Size = new Vector2(maxSize + 10, sizeY);
						break;

					case 1://Нижняя
						go.transform.position = new Vector3(backPos.x, backPos.y - backPosY + 5, backPos.z - backPosY / 4);
						go.renderer.material = longBorder;

						border.UpdateMesh();
						sizeY = border.Size.y;
						
						border.PixelCorrect = false;
						border.Size = new Vector2(maxSize + 10, sizeY);
						break;

					case 2: //Левая
						// The side pieces sit 2 units outside the half-width on each side, raised
						// by 2 and brought 4 units forward in z.
						go.transform.position = new Vector3(backPos.x - backPosX - 2, backPos.y +2, backPos.z - 4);
						go.renderer.material = shortBorder;
						border.UpdateMesh();
						sizeX = border.Size.x;
						border.PixelCorrect = false;
						border.Size = new Vector2(sizeX, borderSizeY + 10);
						break;
					case 3:	//Правая
						go.transform.position = new Vector3(backPos.x + backPosX + 2, backPos.y + 2, backPos.z - 4);
						go.renderer.material = shortBorder;
						border.UpdateMesh();
						sizeX = border.Size.x;
						border.PixelCorrect = false;
						border.Size = new Vector2(sizeX, borderSizeY + 10);
						break;
					default:
						break;
				}

				// The mesh is rebuilt again so the final Size takes effect.
				border.UpdateMesh();
			}

			infoPanIsCreated = true;
		}
	}

	public Material lineUniMat;
	
	/// <summary>
	/// A single-resource row builder with a neutral sign (0). It places the row at linePos and
	/// moves it up lNum * yOffset.
	/// </summary>
	GameObject CreateLine(InfoPanResource.Resources res, bool hasValue, bool totalValue, int val, int lNum)
	{	
		return CreateLine(res, hasValue, totalValue, val, lNum, 0);
	}
	
	GameObject CreateLine(InfoPanResource.Resources res, bool hasValue, bool totalValue, int val, int lNum, int isPositive)
	{
		
		// The value and sign are written only when hasValue is set, so a row without a value shows
		// only the icon.
		GameObject temp = Instantiate(lineGO, linePos.position, transform.rotation) as GameObject;
		temp.transform.parent = transform;
		temp.transform.Translate((Vector3.up * yOffset) * lNum);
		
		InfoPanResource tempInfoResource = temp.GetComponent<InfoPanResource>();
		if (tempInfoResource != null)
		{
			tempInfoResource.resource = res;
			tempInfoResource.hasValue = hasValue;
			tempInfoResource.totalValue = totalValue;
			if (hasValue)
			{
				tempInfoResource.val = val;
				tempInfoResource.isPositive = isPositive;
			}
		}

		return temp;
	}

	
	/// <summary>
	/// Same as the four-argument overload, with no suffix added to the row's name.
	/// </summary>
	GameObject CreateLine2(string label, List <InfoPanLine.ResourcesAndValues> resList, int lNum)
	{
		return (CreateLine2(label, resList, lNum, string.Empty));
	}

	
	/// <summary>
	/// The row is created under the panel and moved 10 units toward local -z. Its InfoPanLine gets
	/// the caption and entries, and Init lays the row out and centres it horizontally before the
	/// row is raised lNum rows. If the prefab has no InfoPanLine, the instance is destroyed and
	/// null is returned.
	/// </summary>
	GameObject CreateLine2(string label, List<InfoPanLine.ResourcesAndValues> resList, int lNum, string nameSuffix)
	{

		GameObject temp = Instantiate(lineGO, transform.position, Quaternion.identity) as GameObject;
		temp.transform.parent = transform;	
		temp.transform.localRotation = Quaternion.identity;
		temp.transform.Translate(Vector3.forward*-10);
		
		InfoPanLine tempInfoLine = temp.GetComponent<InfoPanLine>();

	
		if (tempInfoLine != null)
		{
			tempInfoLine.actionLabelSTR = label;
			tempInfoLine.resources = resList;
			tempInfoLine.Init();
			if (nameSuffix != string.Empty)
			{
				tempInfoLine.gameObject.name = tempInfoLine.gameObject.name + nameSuffix;
			}
			temp.transform.Translate(Vector3.up * yOffset * lNum);
			return (tempInfoLine.gameObject);
		}
		else
		{
			Debug.LogError("cannot get infoLine component from " + temp.name);
			Destroy(temp);
		}
		return null;
	}



	/// <summary>
	/// Rows are instantiated separately and parented, and are destroyed explicitly along with the
	/// panel.
	/// </summary>
	void OnDestroy()
	{
		foreach (GameObject temp in linesList)
		{
			Destroy(temp);
		}
	}
}
