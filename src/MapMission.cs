/*
 * Controls one mission marker on the map. Start reads the level number from the object's name,
 * loads an optional preview texture and places a popup rectangle beside the marker, on the side
 * facing the screen centre. SetStatus destroys closed missions, animates the current one in, or
 * recolours missions with a medal. Only one popup shows at a time: SetLevelShown claims
 * controller.mapMissionShowing when it is free, and Update rebuilds the claimant's box when the
 * screen is resized. OnGUI draws the preview, the fitted description and the play button, and
 * releases the slot when MapHighlight stops asking for it.
 */
using System;using System.Collections.Generic;using System.Linq;using UnityEngine;using System.Collections;using System.Xml;public class MapMission : MonoBehaviour {	
	public enum MissionStatus{gold, silver, bronze, current, closed};	
	/// <summary>
	/// The level number is appended to this path, so level 3 loads this path followed by "3"; if
	/// there is no such resource, textureMission stays null and OnGUI skips the picture.
	/// </summary>
	private const string mapPath = "images/map/minilevel_for_map_";
	
	public GameObject line;
	public GameObject point;
	public GameObject marker;
	private Texture2D textureMission;
	
	MissionController controller;
	private MapHighlight highlight;

	private int levelNumber;
	private GameObject emitter;
	
	private MissionStatus currentStatus;
	
	/// <summary>
	/// The rectangle is in GUI space, with its origin at the top left. MapHighlight tests the mouse
	/// against it.
	/// </summary>
	private Rect box;
	public Rect Box {get{return box;}}
	private Rect button;
	
	private Interface interf;
	
	/// <summary>
	/// Holds the screen size the box was last computed for; Update compares against it to detect a
	/// resize.
	/// </summary>
	private Vector2 screenSize;
	
	private GUIStyle _style;
	
	void Start () 
	{
		// The MissionController must sit on the parent object. Its sizes, textures, styles and
		// materials are read throughout this class.
		controller = (transform.parent.gameObject.GetComponent(typeof(MissionController)) as MissionController);
	
		highlight = GetComponent(typeof(MapHighlight)) as MapHighlight;
		
		interf = FindObjectOfType(typeof(Interface)) as Interface;
		
		// Viewport coordinates run from 0 to 1. For a marker on the right or lower half, the box
		// is shifted so its corner overlaps the marker by 30 px. For example, with a screen height
		// of 600, the marker at screen (500, 100) and boxSize (210, 260), the box starts at x =
		// 500 + 30 - 210 = 320 and y = 600 - 100 - 260 + 30 = 270.
		Vector3 viewPoint = Camera.main.WorldToViewportPoint(transform.position);
		if (viewPoint.x <= 0.5f)
		{   // slide right
			if (viewPoint.y > 0.5f)
			{// slide down
				box = new Rect(Camera.main.WorldToScreenPoint(transform.position).x,
							   Screen.height - Camera.main.WorldToScreenPoint(transform.position).y,
							   controller.boxSize.x, controller.boxSize.y);
			}
			else
			{// slide up
				box = new Rect(Camera.main.WorldToScreenPoint(transform.position).x,
							   Screen.height - Camera.main.WorldToScreenPoint(transform.position).y - controller.boxSize.y + 30,
							   controller.boxSize.x, controller.boxSize.y);
			}
		}
		else
		{   // slide left
			if (viewPoint.y > 0.5f)
			{// slide down
				box = new Rect(Camera.main.WorldToScreenPoint(transform.position).x + 30 - controller.boxSize.x,
							   Screen.height - Camera.main.WorldToScreenPoint(transform.position).y,
							   controller.boxSize.x, controller.boxSize.y);
			}
			else
			{// slide up
				box = new Rect(Camera.main.WorldToScreenPoint(transform.position).x + 30 - controller.boxSize.x,
							   Screen.height - Camera.main.WorldToScreenPoint(transform.position).y - controller.boxSize.y + 30,
							   controller.boxSize.x, controller.boxSize.y);
			}
		}
		screenSize.x = Screen.width;
		screenSize.y = Screen.height;

		// The button sits 27 px in from the box's left edge, with its bottom on the box's bottom
		// edge. OnGUI later resizes it to 150x50 while keeping this top-left corner.
		button = new Rect(box.xMin + 27, box.yMax - controller.textureButton.height,
						   controller.textureButton.width, controller.textureButton.height);
		
		// The object's name must be a plain integer, or Convert.ToInt32 throws.
		levelNumber = Convert.ToInt32(gameObject.name);
		UnityEngine.Object obj = Resources.Load(mapPath + levelNumber);
		if (obj != null)
		{
			textureMission = (Texture2D) obj;
		}
		
		// The style is built as its own object, so the font shrinking in OnGUI affects only this
		// mission.
		_style = new GUIStyle(controller.styleText);
		}
	
	public void SetStatus(MissionStatus newStatus)
	{
		// Closed destroys the mission's object. Current plays the appear animation. The three
		// medal statuses swap both highlight materials and recolour the marker. Any status is
		// still recorded in currentStatus.
		switch (newStatus)
		{
		case MissionStatus.closed:
			Destroy(gameObject);
			break;
		case MissionStatus.current:
			StartCoroutine(AppearAll());
			break;
		case MissionStatus.bronze:
			highlight.matScale = controller.highlightAlternateMat;
			highlight.matAlpha = controller.highlightAlternateMat;
			marker.renderer.material = controller.missionBronzeMat;
			break;
		case MissionStatus.silver:
			highlight.matScale = controller.highlightAlternateMat;
			highlight.matAlpha = controller.highlightAlternateMat;
			marker.renderer.material = controller.missionSilverMat;
			break;
		case MissionStatus.gold:
			highlight.matScale = controller.highlightAlternateMat;
			highlight.matAlpha = controller.highlightAlternateMat;
			marker.renderer.material = controller.missionGoldMat;
			break;
		default:
			
			break;
		}
		
		currentStatus = newStatus;
	}

	public void JustFinished()
	{
		// Appear fades _Alpha from this value down toward 0.
		marker.renderer.material.SetFloat("_Alpha", 1f);
		StartCoroutine(Appear(marker));
		StartCoroutine(Blink());
	}
	
	IEnumerator AppearAll()
	{
		// All three alphas are reset and the marker is raised 40 units before any fade starts. The
		// line fades at 0 s, the point at 1 s and the marker at 2 s, and Move drops the marker at
		// 2.5 s.
		line.renderer.material.SetFloat("_Alpha", 1f);
		point.renderer.material.SetFloat("_Alpha", 1f);
		marker.renderer.material.SetFloat("_Alpha", 1f);
		marker.transform.Translate(new Vector3(0, 40f, 0), Space.Self);
		StartCoroutine(Appear(line));
		yield return new WaitForSeconds(1f);
		StartCoroutine(Appear(point));
		yield return new WaitForSeconds(1f);
		StartCoroutine(Appear(marker));
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(Move());
	}
	
	IEnumerator Appear(GameObject obj)
	{
		while (obj.renderer.material.GetFloat("_Alpha") > 0)
		{
			// Each step removes a deltaTime fraction of the remaining alpha; for example, with
			// deltaTime 0.02, alpha goes 1, 0.98, 0.9604 and so on.
			obj.renderer.material.SetFloat("_Alpha",
				Mathf.Lerp(obj.renderer.material.GetFloat("_Alpha"), 0, Time.deltaTime));
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}
	
	IEnumerator Blink()
	{
		// Needs a scene object named "emitter" with a ParticleSystem. Particles start at 0 s,
		// blinking starts at 2 s, the blink interval becomes 0.5 s at 3 s, and blinking stops at 4
		// s.
		emitter = GameObject.Find("emitter");
		emitter.transform.position = transform.position;
		emitter.GetComponent<ParticleSystem>().Play();
		yield return new WaitForSeconds(2f);
		GetComponent<MapHighlight>().mustBlink = true;
		yield return new WaitForSeconds(1f);
		GetComponent<MapHighlight>().highLightStateMaxTime = 0.5f;
		yield return new WaitForSeconds(1f);
		GetComponent<MapHighlight>().mustBlink = false;
	}
	
	IEnumerator Move()
	{
		float startpoz = marker.transform.localPosition.y;
		// The marker eases toward 20 units below its starting local y, covering deltaTime * 4 of
		// the remaining gap each frame. This partly undoes the 40-unit lift from AppearAll.
		while (marker.transform.localPosition.y - startpoz > -20)
		{
			marker.transform.localPosition = new Vector3(
				marker.transform.localPosition.x,
				Mathf.Lerp(marker.transform.localPosition.y, startpoz - 20f, Time.deltaTime * 4f),
				marker.transform.localPosition.z);
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void SetLevelShown()
	{
		// The slot is taken only when no mission holds it (OnGUI sets it to -1 on release), so the
		// first mission to claim it keeps it until its highlight stops asking.
		if (controller.mapMissionShowing <= 0)
		{
			controller.mapMissionShowing = levelNumber;
		}
	}
	
	void Update ()
	{
		// Only the mission that holds the slot tracks resizes; the boxes of other missions keep
		// their last layout.
		if (controller.mapMissionShowing == levelNumber)
		{
			if (screenSize.x != Screen.width || screenSize.y != Screen.height)
			{
				screenSize.x = Screen.width;
				screenSize.y = Screen.height;
				
				Vector3 viewPoint = Camera.main.WorldToViewportPoint(transform.position);
				if (viewPoint.x <= 0.5f)
				{   // slide right
					if (viewPoint.y > 0.5f)
					{// slide down
						box = new Rect(Camera.main.WorldToScreenPoint(transform.position).x,
									   Screen.height - Camera.main.WorldToScreenPoint(transform.position).y,
									   controller.boxSize.x, controller.boxSize.y);
					}
					else
					{// slide up
						box = new Rect(Camera.main.WorldToScreenPoint(transform.position).x,
									   Screen.height - Camera.main.WorldToScreenPoint(transform.position).y - controller.boxSize.y + 30,
									   controller.boxSize.x, controller.boxSize.y);
					}
				}
				else
				{   // slide left
					if (viewPoint.y > 0.5f)
					{// slide down
						box = new Rect(Camera.main.WorldToScreenPoint(transform.position).x + 30 - controller.boxSize.x,
									   Screen.height - Camera.main.WorldToScreenPoint(transform.position).y,
									   controller.boxSize.x, controller.boxSize.y);
					}
					else
					{// slide up
						box = new Rect(Camera.main.WorldToScreenPoint(transform.position).x + 30 - controller.boxSize.x,
									   Screen.height - Camera.main.WorldToScreenPoint(transform.position).y - controller.boxSize.y + 30,
									   controller.boxSize.x, controller.boxSize.y);
					}
				}
				button = new Rect(box.xMin + 27, box.yMax - controller.textureButton.height,
								   controller.textureButton.width, controller.textureButton.height);
			}
		}
	}
	
	void OnGUI()
	{
		if (controller.mapMissionShowing == levelNumber)
		{
			if (highlight.SouldBeShown)
			{
				if(textureMission != null)
				{
					GUI.DrawTexture(box, textureMission, ScaleMode.ScaleAndCrop);
				}
				// The layout is scaled from a 210x260 reference box. For example, a 420x520 box
				// gives a scale of 2, so the description is placed at offset (44, 68) with size
				// 300x86.
				Vector2 deltaSize = new Vector2(box.width/210, box.height/260);
				Rect desRect = new Rect(box.xMin + 22 * deltaSize.x, box.yMin + 34 * deltaSize.y,
										150 * deltaSize.x, 43 * deltaSize.y);
				// LevelDiscriptions is indexed directly by level number.
				GUIContent content = new GUIContent(controller.LevelDiscriptions[levelNumber]);
				float guiHeight = _style.CalcHeight(content, desRect.width);
				float minWidth, maxWidth;
				_style.CalcMinMaxWidth(content, out minWidth, out maxWidth);
				// The font shrinks one point at a time until the text fits both the height and the
				// minimum width, stopping at size 1. Because _style persists, the smaller size
				// carries over to later frames.
				while ((guiHeight > desRect.height || minWidth > desRect.width) && _style.fontSize > 1)
				{
					_style.fontSize--;
					guiHeight = _style.CalcHeight(content, desRect.width);
					_style.CalcMinMaxWidth(content, out minWidth, out maxWidth);
				}
				
				GUI.Label(desRect, controller.LevelDiscriptions[levelNumber], _style);
				
				// These fixed values replace the size taken from the button texture.
				button.height = 50;
				button.width = 150;
				// The label text comes from interf.dictionary: "ButtonPlay" for the current
				// mission and "Restart" for any other status.
				if (GUI.Button(button, (currentStatus == MissionStatus.current) ?
					(interf.dictionary["ButtonPlay"] as string) :
					(interf.dictionary["Restart"] as string), controller.stylePlayButton))
				{
					// The scene to load is named by levelPrefix followed by the level number.
					Application.LoadLevel(controller.levelPrefix + levelNumber.ToString());
				}
			}
			else
			{
				// Releasing the slot lets another mission's SetLevelShown claim it.
				controller.mapMissionShowing = -1;
			}
		}
	}
}
