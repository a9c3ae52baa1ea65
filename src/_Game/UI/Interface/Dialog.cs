/*
 * Per-level UI for the mission checklist, scripted dialogs and timed messages. InitDialogs must
 * run first. It finds the manager and click controller, loads the id-to-text tables, and loads
 * this level's dialogs and missions from the XML, creating one Mission object per mission.
 * ShowDialog starts a dialog, by default pausing the game and blocking clicks. The button drawn in
 * OnGUI steps through the lines via Next_dialog_state, showing each line's arrow, until EndDialog
 * lifts the pause. OnGUI also draws the missions with text replacements applied, and the current
 * message while its timer runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class Dialog : MonoBehaviour
{
	public List<Mission> missions = new List<Mission>();
	public List<XmlElement> dialogs = new List<XmlElement>();
	public Hashtable BuildingNames = new Hashtable();
	public Hashtable InfopanelLabels = new Hashtable();
	public Dictionary<string, string> CustomReplaceMissionTextDictionary = new Dictionary<string, string>();
	public GUIStyle dialogStyle = new GUIStyle();
	public GUIStyle missionStyle = new GUIStyle();
	public GUIStyle messageStyle = new GUIStyle();
	public Material checkedMat, uncheckedMat;
	public float missionWidth = 300.0f, missionHeight = 24.0f, markWidth = 30.0f;

	Hashtable messages = new Hashtable();
	LevelManager manager;
	GameObjectsClickController clickController;
	bool isDialogPlaying = false;
	bool isTurtorial = false;
	bool paused = false;
	XmlNodeList lines;
	int lineNumber;
	string message;
	float messageTimer = 0.0f;

	public bool IsDialogPlaying { get { return isDialogPlaying; } }
	public bool IsTurtorial { get { return isTurtorial; } }

	public void InitDialogs(string xmlFile, int level)
	{
		manager = FindObjectOfType(typeof(LevelManager)) as LevelManager;
		clickController = FindObjectOfType(typeof(GameObjectsClickController)) as GameObjectsClickController;

		XmlDocument doc = new XmlDocument();
		doc.Load(xmlFile);
		ReadTexts(doc, "BuildingNames", BuildingNames);
		ReadTexts(doc, "InfopanelLabels", InfopanelLabels);
		ReadTexts(doc, "messages", messages);

		// The level is picked by its number attribute; if no such level exists, levelNode is null
		// and the loop below throws.
		XmlNode levelNode = doc.SelectSingleNode("/dialogStructure/levels/level[@number='" + level + "']");
		foreach (XmlElement dialog in levelNode.SelectNodes("dialog"))
		{
			dialogs.Add(dialog);
		}
		foreach (XmlElement missionElement in levelNode.SelectNodes("mission"))
		{
			GameObject go = new GameObject();
			go.name = "mission" + missions.Count;
			go.transform.parent = transform;
			go.AddComponent<MeshRenderer>();
			Mission mission = go.AddComponent<Mission>();
			mission.emitter = go.AddComponent<ParticleSystem>();
			mission.checkedMat = checkedMat;
			mission.uncheckedMat = uncheckedMat;
			mission.Text = missionElement.InnerText;
			// preparedText starts as the raw text until OnGUI applies the replacements.
			mission.preparedText = mission.Text;
			missions.Add(mission);
		}
	}

	void ReadTexts(XmlDocument doc, string part, Hashtable table)
	{
		foreach (XmlElement element in doc.SelectNodes("/dialogStructure/" + part + "/*"))
		{
			// A later element with the same id overwrites the earlier one.
			table[element.GetAttribute("id")] = element.InnerText;
		}
	}

	public void ShowDialog(int number)
	{
		ShowDialog(number, false);
	}

	// withoutPause: the game runs on and the town stays clickable, the player acts while the dialog shows
	public void ShowDialog(int number, bool withoutPause)
	{
		if (isDialogPlaying)
		{
			SetLineArrow(false);
			EndDialog();
		}
		lines = dialogs[number].SelectNodes("line");
		lineNumber = 0;
		isDialogPlaying = true;
		// There is no pause without a manager or once the level is completed.
		paused = !withoutPause && manager != null && manager.curMode != LevelManager.GameMode.levelCompleted;
		if (paused)
		{
			// EndDialog calls this same method while in dialogPause to leave the pause.
			manager.SwitchToDialogPause();
			if (clickController != null)
				clickController.MakeObjectsUnclickable();
		}
		SetLineArrow(true);
	}

	public void Next_dialog_state()
	{
		if (!isDialogPlaying)
			return;
		SetLineArrow(false);
		lineNumber++;
		if (lineNumber < lines.Count)
			SetLineArrow(true);
		else
			EndDialog();
	}

	void EndDialog()
	{
		isDialogPlaying = false;
		if (paused)
		{
			if (clickController != null)
				clickController.MakeObjectsClickable();
			if (manager.curMode == LevelManager.GameMode.dialogPause)
				manager.SwitchToDialogPause();
			else if (manager.curMode == LevelManager.GameMode.levelCompleted)
				Time.timeScale = manager.normalTimeScale;
		}
	}

	void SetLineArrow(bool show)
	{
		// The arrow attribute indexes manager.arrows; a line without it gives an empty string and
		// shows nothing, and a non-number throws.
		string arrow = ((XmlElement)lines[lineNumber]).GetAttribute("arrow");
		if (arrow == string.Empty)
			return;
		if (show)
			manager.arrows[int.Parse(arrow)].ShowArrow();
		else
			manager.arrows[int.Parse(arrow)].HideArrow();
	}

	public void StartTurtorial()
	{
		isTurtorial = true;
	}

	public void EndTurtorial()
	{
		isTurtorial = false;
	}

	public void ShowMessage(string key)
	{
		message = messages[key] as string;
		// An unknown key gives a null message, so an empty label shows for the delay.
		messageTimer = manager.gameMessageDelay;
	}

	public void ShowMessageInfoPanel(int gold, int ore, int workers, int couriers, GameObject infoPan)
	{
		InfoPan pan = infoPan.GetComponent<InfoPan>();
		pan.gold = gold;
		pan.ore = ore;
		pan.workers = workers;
		pan.couriers = couriers;
		pan.goldPlus = false;
		pan.orePlus = false;
		pan.negative = true;
		string label = string.Empty;
		// All zeros means nothing is lacking, so the refusal is labelled as a blocked way.
		if (gold == 0 && ore == 0 && workers == 0 && couriers == 0)
			label = InfopanelLabels["blocked_way"] as string;
		pan.Init(label, manager.BazaGO.GetComponent<Baza>());
	}

	void Update()
	{
		if (messageTimer > 0.0f)
			messageTimer -= Time.deltaTime;
	}

	void OnGUI()
	{
		for (int i = 0; i < missions.Count; i++)
		{
			Mission mission = missions[i];
			// Missions on layer 8 are not drawn.
			if (mission.gameObject.layer == 8)
				continue;
			string text = mission.Text;
			foreach (KeyValuePair<string, string> pair in CustomReplaceMissionTextDictionary)
			{
				text = text.Replace(pair.Key, pair.Value);
			}
			// Layout is recomputed only on the first draw or after the text changes. Example:
			// mission 2 sits at y = 10 + 2 * 24 = 58.
			if (!mission.isRectSet || text != mission.preparedText)
			{
				float minWidth, maxWidth;
				missionStyle.CalcMinMaxWidth(new GUIContent(text), out minWidth, out maxWidth);
				mission.groupRect = new Rect(10.0f + markWidth, 10.0f + i * missionHeight, missionWidth, missionHeight);
				mission.labelRect = new Rect(0.0f, 0.0f, maxWidth, missionHeight);
				mission.isRectSet = true;
			}
			mission.preparedText = text;
			GUI.Label(new Rect(10.0f, mission.groupRect.y, markWidth, missionHeight), mission.IsDone ? "[x]" : "[ ]", missionStyle);
			GUI.Label(new Rect(mission.groupRect.x + mission.labelRect.x, mission.groupRect.y, mission.labelRect.width, missionHeight), text, missionStyle);
		}

		if (isDialogPlaying)
		{
			Rect rect = new Rect(Screen.width * 0.2f, Screen.height * 0.6f, Screen.width * 0.6f, Screen.height * 0.2f);
			GUI.Box(rect, string.Empty);
			GUI.Label(rect, lines[lineNumber].InnerText, dialogStyle);
			// The caption is "DIALOG.NEXT" until the last line, then "DIALOG.CLOSE", both looked
			// up in the messages table.
			string caption = messages[lineNumber + 1 < lines.Count ? "DIALOG.NEXT" : "DIALOG.CLOSE"] as string;
			if (GUI.Button(new Rect(rect.xMax - 120.0f, rect.yMax + 5.0f, 120.0f, 30.0f), caption))
			{
				Next_dialog_state();
			}
		}

		if (messageTimer > 0.0f)
		{
			GUI.Label(new Rect(Screen.width * 0.2f, Screen.height * 0.1f, Screen.width * 0.6f, 40.0f), message, messageStyle);
		}
	}
}
