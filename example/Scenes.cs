using System.Collections.Generic;
using UnityEngine;

// The scenes of the game, in LevelManager's scene order: each builder makes the objects a scene file would hold,
// with the game's components and the values a scene sets. The fixed camera looks down: screen x from world x, y from z
// (in the main menu it faces the upright buttons: y from y).
public static class Scenes
{
	const string Texts = "dialogStructure.xml";
	static readonly List<GameObject> roots = new List<GameObject>();
	static bool upright;

	public static void RegisterAll()
	{
		Register("logosScene", BuildLogos);
		Register("introVideoScene", BuildIntroVideo);
		Register("selectingUser_zeroLevel", BuildMainMenu);
		Register("Map", BuildMap);
		for (int n = 1; n <= 55; n++)
		{
			// Copy the counter so that each closure builds its own level; a lambda capturing n
			// itself would share the one loop variable, and every scene would build level 56.
			int level = n;
			Register("Level_" + n, () => LevelScene.Build(level));
		}
		Register("endingVideoScene", BuildEndingVideo);
		Register("TrophyRoom", BuildTrophyRoom);
		Register("TitlesScene", BuildTitles);
	}

	// The main menu's camera faces its upright buttons (its list slider moves in world y); the other scenes are seen from above.
	static void Register(string name, System.Action build)
	{
		EngineHost.RegisterScene(name, () =>
		{
			// Make and Scale read this flag while build runs, so it must be set before build is
			// called.
			upright = name == "selectingUser_zeroLevel";
			// Both placements put the origin in the middle of the view: 10 in front of the upright
			// menu, or 100 above the ground looking straight down.
			Camera.main.transform.position = upright ? new Vector3(0, 0, -10) : new Vector3(0, 100, 0);
			Camera.main.transform.rotation = upright ? Quaternion.identity : Quaternion.Euler(90, 0, 0);
			build();
			// Reset so that a builder called outside a registered scene lays its objects out lying
			// flat.
			upright = false;
		});
	}

	public static void BuildLogos()
	{
		Video("logos");
		Activate();
	}

	public static void BuildIntroVideo()
	{
		Video("intro");
		Activate();
	}

	public static void BuildEndingVideo()
	{
		Video("ending");
		Activate();
	}

	public static void BuildMainMenu()
	{
		GameObject root = Make("MainMenu", null, 0, 0, 1, 1);
		root.AddComponent<MeshRenderer>();
		MainMenu mainMenu = root.AddComponent<MainMenu>();
		mainMenu.menuAudioClip = new AudioClip();
		mainMenu.filename = Texts;
		mainMenu.PopupWindowStyle = Style(24);
		mainMenu.textStyle = Style(30);
		mainMenu.textStyleSmall = Style(20);
		mainMenu.buttonStyle = Style(20);
		mainMenu.popupTex = new Texture2D(400, 250, TextureFormat.DXT1, false);

		// The main buttons form a column at x = -9, spaced 2 apart from 5 down to -3, with the
		// name plate above them at 8.
		GameObject play = Button("ButtonPlay", root, -9, 5, ButtonBehaviour.eButtonTag.MainMenu);
		GameObject settings = Button("ButtonSettings", root, -9, 3, ButtonBehaviour.eButtonTag.MainMenu);
		Button("ButtonAchievements", root, -9, 1, ButtonBehaviour.eButtonTag.MainMenu);
		GameObject authors = Button("Autors", root, -9, -1, ButtonBehaviour.eButtonTag.MainMenu);
		GameObject leave = Button("ButtonLeaveGame", root, -9, -3, ButtonBehaviour.eButtonTag.MainMenu);
		GameObject nameplate = Button("TextAreaHolder_Name", root, -9, 8, ButtonBehaviour.eButtonTag.MainMenu);

		GameObject popupPlane = Make("PopupPlane", root, 0, 0, 26, 20, 8);
		popupPlane.AddComponent<MeshRenderer>();
		GameObject settingsPlane = Make("SettingsPlane", root, 4, 0, 16, 18, 8);
		settingsPlane.AddComponent<MeshRenderer>();

		GameObject empty = Page("EmptyGround", root, 0);
		MainLeave mainLeave = empty.AddComponent<MainLeave>();
		mainLeave.buttonObserver = new GameObject[] { leave };
		mainLeave.popupTextOffset = new Vector2(0, 30);
		mainLeave.okButtonOffset = new Vector2(-120, 40);
		mainLeave.cancelButtonOffset = new Vector2(20, 40);

		// the player page: the list of profiles, its buttons and the page for a new name
		GameObject playPage = Page("PlayGround", root, 8);
		GameObject newPage = Page("PlayNewGround", root, 8);
		List<GameObject> playButtons = new List<GameObject> { play,
			Button("ButtonNew", playPage, 9.5f, 5.5f, ButtonBehaviour.eButtonTag.PlayMenu),
			Button("ButtonRename", playPage, 9.5f, 3.5f, ButtonBehaviour.eButtonTag.PlayMenu),
			Button("ButtonDelete", playPage, 9.5f, 1.5f, ButtonBehaviour.eButtonTag.PlayMenu),
			Button("ButtonOk", playPage, 1, -4.5f, ButtonBehaviour.eButtonTag.PlayMenu),
			Button("ButtonCancel", playPage, 7, -4.5f, ButtonBehaviour.eButtonTag.PlayMenu),
			Button("ButtonNewOk", newPage, 9.5f, -6.2f, ButtonBehaviour.eButtonTag.PlayMenu),
			Button("ButtonNewCancel", newPage, 9.5f, -8, ButtonBehaviour.eButtonTag.PlayMenu),
			nameplate };
		GUIText[] lines = new GUIText[7];
		for (int i = 0; i < lines.Length; i++)
		{
			// The lines sit at y = 6.5, 5.2, and so on down to -1.3, each 1.3 below the last. The
			// slider's height of 7.8 below is 6 * 1.3, the span from the first line to the last.
			GameObject line = Button("TextLine" + i, playPage, 2, 6.5f - 1.3f * i, ButtonBehaviour.eButtonTag.PlayMenu);
			Scale(line, 6, 0.1f, 1);
			line.GetComponent<ButtonBehaviour>().smallButton = true;
			line.collider.enabled = false;
			// Given the line's own x and y, the text sits on its line rather than being offset
			// from it.
			GameObject text = Make("Text", line, 2, 6.5f - 1.3f * i, 1, 1);
			Scale(text, 1, 1, 1);
			text.AddComponent<MeshRenderer>();
			lines[i] = text.AddComponent<GUIText>();
			playButtons.Add(line);
		}
		GameObject listSlider = Make("SliderPlayers", playPage, 5.6f, 6.5f, 0.4f, 0.4f);
		listSlider.AddComponent<MeshRenderer>();
		listSlider.AddComponent<SphereCollider>();
		SliderBehaviour listSliderBehaviour = listSlider.AddComponent<SliderBehaviour>();
		// the knob moves down from the first line (the list from its top) to the last (scrolled to its end)
		listSliderBehaviour.SliderCorners = new Rect(-5.6f, 6.5f, 0, 7.8f);
		GameObject nameField = Make("TextAreaHolder", newPage, 2, -7, 7, 1.2f);
		nameField.AddComponent<MeshRenderer>();

		MainPlay mainPlay = playPage.AddComponent<MainPlay>();
		mainPlay.buttonObserver = playButtons.ToArray();
		mainPlay.MenuNewPlayerPage = newPage;
		mainPlay.TextAreaHolder = nameField;
		mainPlay.SliderObject = listSlider;
		mainPlay.GuiTextList = lines;
		mainPlay.popupPlane = popupPlane;
		mainPlay.textWidth = 300;
		mainPlay.textHeight = 40;
		mainPlay.localPaddingHor = -0.15f;
		mainPlay.localPaddingVert = -0.47f;
		mainPlay.okButtonOffset = 150;
		mainPlay.yesButtonOffset = 40;
		mainPlay.noButtonOffset = 260;
		mainPlay.buttonVerticalOffset = -90;
		mainPlay.delPlayerLabelPaddingLeftRight = 0.1f;
		mainPlay.delPlayerLabelPaddingTop = 0.2f;
		mainPlay.delPlayerLabelHeight = 0.4f;
		mainPlay.selectedPlayerInListColor = new Color(0.2f, 0.33f, 0.15f, 1);
		mainPlay.TextFieldStyle = Style(24);
		mainPlay.TextLabelStyle = Style(20);
		mainPlay.TextLabelStyleSelected = Style(20);

		// the settings page: two volume sliders, two check boxes with their marks, OK and Cancel
		GameObject settingsPage = Page("SettingsGround", root, 8);
		GameObject fullscreen = Button("CheckBoxFullscreen", settingsPage, 3, 0, ButtonBehaviour.eButtonTag.SettingsMenu);
		GameObject cursor = Button("CheckBoxCursor", settingsPage, 3, -2, ButtonBehaviour.eButtonTag.SettingsMenu);
		GameObject fullscreenMark = Make("FullscreenCheck", fullscreen, 6.2f, 0, 0.6f, 0.6f);
		Scale(fullscreenMark, 0.12f, 1, 0.5f);
		fullscreenMark.AddComponent<MeshRenderer>();
		GameObject cursorMark = Make("CursorCheck", cursor, 6.2f, -2, 0.6f, 0.6f);
		Scale(cursorMark, 0.12f, 1, 0.5f);
		cursorMark.AddComponent<MeshRenderer>();
		MainSettings mainSettings = settingsPage.AddComponent<MainSettings>();
		// The sound slider is on the row z = 4 and the music slider on z = 2.
		mainSettings.sliderObjects = new GameObject[] { VolumeSlider("SliderSound", settingsPage, 4), VolumeSlider("SliderMusic", settingsPage, 2) };
		mainSettings.checkBoxes = new GameObject[] { fullscreenMark, cursorMark };
		mainSettings.buttonObserver = new GameObject[] { settings, fullscreen, cursor,
			Button("ButtonSettingsOk", settingsPage, 1, -6, ButtonBehaviour.eButtonTag.SettingsMenu),
			Button("ButtonSettingsCancel", settingsPage, 7, -6, ButtonBehaviour.eButtonTag.SettingsMenu) };
		mainSettings.plane = settingsPlane;
		mainSettings.textWidth = 300;
		mainSettings.textHeight = 80;
		mainSettings.localPaddingHor = -0.15f;
		mainSettings.localPaddingVert = -0.47f;

		GameObject materialsPage = Page("MaterialsGround", root, 8);
		materialsPage.AddComponent<MainMaterials>().buttonObserver = new GameObject[] { authors };
		Activate();
	}

	public static void BuildMap()
	{
		GameObject camera = CameraObjects();
		camera.AddComponent<Dialog>();
		MakeInterface();
		Button("MainMenu", null, -10.5f, -8.5f, ButtonBehaviour.eButtonTag.MainMenu);
		Make("emitter", null, 0, 0, 1, 1).AddComponent<ParticleSystem>();

		Material scale = new Material(), alpha = new Material(), appear = new Material();
		List<GameObject> levels = new List<GameObject>();
		// four slanted rows of levels (first level's x, z, last level's x, z, count), one in each corner of the screen: a level's
		// box (210 x 260 px) opens toward the middle of the screen and its row slants across that way, so that it covers no level
		float[,] rows = { { -13, 4.9f, -3, 9.7f, 19 }, { 2.5f, 9.7f, 12.8f, 4.9f, 14 }, { 12.8f, -1.9f, 4.9f, -9.8f, 11 }, { -5.5f, -9.8f, -13, -1.9f, 11 } };
		for (int n = 1, row = 0, i = 0; n <= 55; n++, i++)
		{
			// Moving to the next row resets i, so t runs from 0 to 1 within each row. The counts
			// 19, 14, 11 and 11 add up to the 55 levels.
			if (i == rows[row, 4]) { row++; i = 0; }
			// The count is a float, so this divides as floats. For example, row 0 with i = 9 gives
			// t = 9 / 18 = 0.5, x = -13 + 10 * 0.5 = -8 and z = 4.9 + 4.8 * 0.5 = 7.3.
			float t = i / (rows[row, 4] - 1);
			float x = rows[row, 0] + (rows[row, 2] - rows[row, 0]) * t, z = rows[row, 1] + (rows[row, 3] - rows[row, 1]) * t;
			GameObject level = Make(n.ToString(), null, x, z, 1, 1);
			level.AddComponent<SphereCollider>();
			MapMission mission = level.AddComponent<MapMission>();
			mission.line = Part("line", level, x - 1.1f, z, 1.2f, 0.1f);
			mission.point = Part("point", level, x, z, 0.3f, 0.3f);
			mission.marker = Part("marker", level, x, z + 0.6f, 0.5f, 0.5f);
			MapHighlight highlight = level.AddComponent<MapHighlight>();
			highlight.highlightSprite = Part("highlight", level, x, z, 1.4f, 1.4f);
			// All 55 levels share these three material instances.
			highlight.matScale = scale;
			highlight.matAlpha = alpha;
			highlight.matAppear = appear;
			levels.Add(level);
		}
		// made after its levels, so that each level has started when the controller sets its status
		GameObject controllerObject = Make("missionController", null, 0, 0, 1, 1);
		// Each level was made as an inactive root; it now hangs under the controller and leaves
		// roots, so Activate does not reach it and it is switched on here.
		foreach (GameObject level in levels)
		{
			level.transform.parent = controllerObject.transform;
			roots.Remove(level);
			level.active = true;
		}
		MissionController controller = controllerObject.AddComponent<MissionController>();
		controller.fileWithLevelDescriptions = Texts;
		controller.menuAudioClip = new AudioClip();
		controller.textureBox = new Texture2D(210, 260, TextureFormat.DXT1, false);
		controller.textureButton = new Texture2D(150, 50, TextureFormat.DXT1, false);
		controller.styleText = Style(16);
		controller.styleText.wordWrap = true;
		controller.styleButton = Style(20);
		controller.stylePlayButton = Style(20);
		// This matches the 210 x 260 box texture above and the box size the map's rows are laid
		// out around.
		controller.boxSize = new Vector2(210, 260);
		controller.missionCurrentMat = new Material { name = "missionCurrent" };
		controller.missionGoldMat = new Material { name = "missionGold" };
		controller.missionSilverMat = new Material { name = "missionSilver" };
		controller.missionBronzeMat = new Material { name = "missionBronze" };
		controller.highlightAlternateMat = new Material { name = "highlightAlternate" };
		Activate();
	}

	public static void BuildTrophyRoom()
	{
		CameraObjects();
		MakeInterface();
		GameObject root = Make("TrophyRoom", null, 0, 0, 1, 1);
		for (int id = 0; id < 20; id++)
		{
			// This is a 5-by-4 grid spaced 4 apart, with x from -8 to 8 and z from 6 to -6. For
			// example, id 7 sits at x = 0, z = 2.
			Part(id.ToString(), root, -8 + 4 * (id % 5), 6 - 4 * (id / 5), 2, 2).AddComponent<SphereCollider>();
		}
		Button("MainMenu", root, 0, -8.5f, ButtonBehaviour.eButtonTag.MainMenu);
		root.AddComponent<TrophysController>();
		Activate();
	}

	public static void BuildTitles()
	{
		Titles titles = Make("Titles", null, 0, 0, 1, 1).AddComponent<Titles>();
		titles.menuAudioClip = new AudioClip();
		titles.fileName = Texts;
		titles.titlesSpeed = 0.1f;
		titles.titlesHeightAbsolute = 1200;
		// A left edge of 0.2 plus a width of 0.6 leaves 0.2 on the right, so the titles are
		// centred horizontally.
		titles.titlesWidthRelative = 0.6f;
		titles.titlesLeftRelative = 0.2f;
		titles.style = Style(24);
		titles.style.alignment = TextAnchor.UpperCenter;
		titles.black = new Texture2D(1, 1, TextureFormat.DXT1, false);
		titles.label = new Texture2D(1024, 768, TextureFormat.DXT1, false);
		Activate();
	}

	static void Video(string id)
	{
		Videoplayer player = Make("Videoplayer", null, 0, 0, 1, 1).AddComponent<Videoplayer>();
		player.fileName = Texts;
		player.videosceneID = id;
		player.scenes = new List<MovieTexture>();
		player.audio = new List<AudioClip>();
		player.subsTimings = new List<Vector2> { new Vector2(0, 3), new Vector2(3, 6), new Vector2(6, 9) };
		// A left of 0.1 with a width of 0.8 centres the subtitle label; a top of 0.8 with a height
		// of 0.1 places it from 0.8 to 0.9 of the screen.
		player.labelLeft = 0.1f;
		player.labelTop = 0.8f;
		player.labelWidth = 0.8f;
		player.labelHeight = 0.1f;
		player.textStyle = Style(24);
	}

	// "camera" (the map's Dialog sits on it) and "camer-pos-system", where the HUD is put, at the fixed camera's place
	static GameObject CameraObjects()
	{
		GameObject holder = Make("camer-pos-system", null, 0, 0, 1, 1);
		GameObject camera = Make("camera", holder, 0, 0, 1, 1);
		// The holder is placed first; the camera, its child, gets the same world position, so its
		// local offset is zero.
		camera.transform.position = holder.transform.position = Camera.main.transform.position;
		camera.transform.rotation = Camera.main.transform.rotation;
		return camera;
	}

	// the HUD's Interface outside a level: its menu is the "to the main menu?" popup
	static Interface MakeInterface()
	{
		Interface inter = Make("Interface", null, 0, 0, 1, 1).AddComponent<Interface>();
		inter.InGameMenuVars = new Interface.InGameMenu();
		inter.InGameMenuVars.PopupTextire = new Texture2D(300, 200, TextureFormat.DXT1, false);
		inter.InGameMenuVars.labelsStyle = Style(22);
		inter.InGameMenuVars.ButtonTextStyle = Style(20);
		inter.InGameMenuVars.ButtonVars = new Interface.InGameMenu.Button();
		inter.InGameMenuVars.SettingsVars = new Interface.InGameMenu.Settings();
		inter.InGameMenuVars.PopupVars = new Interface.InGameMenu.Popup();
		// Empty arrays rather than nulls: this menu has no settings labels.
		inter.InGameMenuVars.settingsLabelsOffsets = new Vector2[0];
		inter.InGameMenuVars.settingsLabelsID = new string[0];
		return inter;
	}

	static GameObject Page(string name, GameObject root, int layer)
	{
		// Every page is offset 4 to the right of its root.
		GameObject page = Make(name, root, 4, 0, 1, 1, layer);
		page.AddComponent<MeshRenderer>();
		return page;
	}

	static GameObject Button(string name, GameObject parent, float x, float z, ButtonBehaviour.eButtonTag tag)
	{
		GameObject button = Make(name, parent, x, z, 5, 1.2f);
		button.AddComponent<MeshRenderer>();
		button.AddComponent<SphereCollider>();
		button.AddComponent<ButtonBehaviour>().ButtonTag = tag;
		return button;
	}

	static GameObject VolumeSlider(string name, GameObject page, float z)
	{
		// the knob moves along x from 10 (silent) to 5 (full): SliderBehaviour puts it at -SliderCorners.x - width * percentage
		GameObject slider = Make(name, page, 10, z, 0.5f, 0.5f);
		slider.AddComponent<MeshRenderer>();
		slider.AddComponent<SphereCollider>();
		SliderBehaviour behaviour = slider.AddComponent<SliderBehaviour>();
		behaviour.HorizontalSlider = true;
		behaviour.SliderCorners = new Rect(-10, z, 5, 0);
		// These end markers sit at the knob's two limits, x = 10 (silent) and x = 5 (full).
		Make(name + "Min", page, 10, z, 0.2f, 0.2f);
		Make(name + "Max", page, 5, z, 0.2f, 0.2f);
		return slider;
	}

	static GameObject Part(string name, GameObject parent, float x, float z, float width, float depth)
	{
		GameObject part = Make(name, parent, x, z, width, depth);
		part.AddComponent<MeshRenderer>();
		return part;
	}

	static GUIStyle Style(int fontSize)
	{
		GUIStyle style = new GUIStyle();
		style.fontSize = fontSize;
		style.alignment = TextAnchor.MiddleCenter;
		return style;
	}

	// Roots are kept inactive while the builder sets the fields, so that Awake sees them, as in a loaded scene.
	// The layer is set before any renderer is added (a renderer's layer change is a visibility message).
	static GameObject Make(string name, GameObject parent, float x, float z, float width, float depth, int layer = -1)
	{
		GameObject go = new GameObject();
		go.name = name;
		if (parent == null)
		{
			go.active = false;
			roots.Add(go);
		}
		else
		{
			go.transform.parent = parent.transform;
		}
		// A child without its own layer takes its parent's, so everything under a layer-8 page is
		// also on layer 8. A root without a layer gets 0.
		go.layer = layer >= 0 ? layer : parent != null ? parent.layer : 0;
		// Make sets the world position after parenting, so x and z are world coordinates even for
		// children; in the main menu z becomes the world y.
		go.transform.position = upright ? new Vector3(x, z, 0) : new Vector3(x, 0, z);
		Scale(go, width, 0.1f, depth);
		return go;
	}

	// width, thickness and depth (on screen: width and height) of a flat object, lying or, in the main menu, upright
	static void Scale(GameObject go, float width, float thickness, float depth)
	{
		// For upright objects the thickness lies along world z, toward the camera, and the
		// on-screen height lies along y.
		go.transform.localScale = upright ? new Vector3(width, depth, thickness) : new Vector3(width, thickness, depth);
	}

	static void Activate()
	{
		foreach (GameObject root in roots)
		{
			// Unity's object test is false for a root destroyed since it was made, so such roots
			// are skipped.
			if (root)
				root.active = true;
		}
		// Cleared so that the next scene's Activate does not turn this scene's objects on again.
		roots.Clear();
	}
}
