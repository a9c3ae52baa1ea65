/*
 * Draws and runs the in-game pause menu with Unity's immediate-mode GUI, and lays out corner HUD
 * pieces and award coins. Start reads settings and menu texts, hooks the menu button and positions
 * the HUD. Update repositions on resize and changes the award as finish time grows. OnGUI opens or
 * closes the menu on Escape and sends drawing to one of three pages held in InGameCurrentPage.
 * Main-menu choices that leave the level store a deferred action and open a Yes/No popup that runs
 * it.
 */
using UnityEngine;
using System.Collections;

public class Interface : MonoBehaviour
{
	#region vars
	/// <summary>
	/// Extra depth used in Start: the object is placed at forward * (-distance - 1500), so distance
	/// 100 gives -1600 along its forward axis.
	/// </summary>
	public int distance;

	[System.Serializable]
	public class InGameMenu
	{
		public Texture BackMenuTexture;
		public Texture SettingsMenuTexture;
		public Texture PopupTextire;
		public string[] ButtonText;
		public GUIStyle ButtonTextStyle;
		public Vector2[] settingsLabelsOffsets;
		public Vector2 settingsLabelsSize;
		public string[] settingsLabelsID;
		public Vector2 menuLabelOffset;
		public Vector2 settingsLabelOffset;
		public GUIStyle labelsStyle;
		/// <summary>
		/// Set to layer 0 while the menu is shown and to layer 8 otherwise, in OnGUI.
		/// </summary>
		public GameObject InGameMenuCollider;

		[System.Serializable]
		public class Button
		{
			/// <summary>
			/// Layout of the main-menu button column in pixels; see DrawMainMenu for a traced
			/// position.
			/// </summary>
			public int w = 219;
			public int h = 51;
			public int padding = 7;
			public int add_x = 12;
			public int add_y = -140;
		}
		public Button ButtonVars;

		[System.Serializable]
		public class Settings
		{
			public Texture2D SliderTexture;
			public Texture2D CheckBoxTexure;
			public GUIStyle CheckBoxStyle;
			public GUIStyle SliderStyle = new GUIStyle { fixedHeight = 25, fixedWidth = 20, stretchHeight = true, stretchWidth = true };
			public int ButtonX = -120;
			public int ButtonY = 123;
			public int ButtonW = 100;
			public int ButtonH = 51;
			public int ButtonP = 170;
			public int SliderX = -20;
			public int SliderY = -123;
			public int SliderW = 157;
			public int SliderH = 15;
			public int SliderP = 46;
			public int CheckBoxX = 99;
			public int CheckBoxY = -30;
			public int CheckBoxW = 25;
			public int CheckBoxH = 25;
			public int CheckBoxP = 46;
		}
		public Settings SettingsVars;

		[System.Serializable]
		public class Popup
		{
			[HideInInspector]
			public string Text;
			public int TextX = -125;
			public int TextY = -87;
			public GUIStyle TextStyle = new GUIStyle { fontSize = 21, alignment = TextAnchor.UpperCenter, wordWrap = true };
			public int TextW = 250;
			public int TextH = 113;
			public int ButtonX = -134;
			public int ButtonY = 25;
			public int ButtonW = 100;
			public int ButtonH = 51;
			public int ButtonP = 170;
		}
		public Popup PopupVars;
	}
	public InGameMenu InGameMenuVars;

	private LevelManager.GameMode _prewGameMode;
	private bool _showInGameMenu = false;
	/// <summary>
	/// Deferred action run by the popup's Yes button; every path that switches to the Popup page
	/// assigns it first.
	/// </summary>
	private System.Action _actionToDo;

	// for settings GUI
	private bool _fullscreen = false;
	private bool _cursor = false;
	bool _advice = false;
	/// <summary>
	/// Volume snapshot taken in Start and on OK; Cancel writes these back because the sliders
	/// change the live settings every frame.
	/// </summary>
	private float _soundBefore = 0;
	private float _musicBefore = 0;
	/// <summary>
	/// Main shows the button column, Settings the options panel, and Popup draws the main menu
	/// (inactive) with a confirmation box on top.
	/// </summary>
	public enum InGamePage { Main, Settings, Popup };
	public InGamePage InGameCurrentPage = InGamePage.Main;
	/// <summary>
	/// Looked up by name in Start; Update reads and changes the layers of gold and silver only.
	/// </summary>
	GameObject goldCoin, silverCoin, bronzeCoin;

	private LevelManager _manager;
	private Cursor _cursorObj;

	/// <summary>
	/// Menu text lookup by key; a missing key gives null, which the "as string" casts pass on as
	/// null text.
	/// </summary>
	public System.Collections.Hashtable dictionary = new System.Collections.Hashtable();

	GUIStyle styleBiger;
	/// <summary>
	/// Keeps the font scaling and the click handler from being applied again when Start is called a
	/// second time by the OK button.
	/// </summary>
	bool firstStart = true;
	GUIStyle settingsLabelsStyle;
	/// <summary>
	/// Last screen size seen, so Update can rerun the HUD layout only when the resolution changes.
	/// </summary>
	Vector2 screeenSize;
	GameObject current;
	int labelsStyleFontSize;
	/// <summary>
	/// Scale from screen pixels to HUD units, set by SetInterfacePoz.
	/// </summary>
	float modifier = 1f;
	/// <summary>
	/// True while the Settings page is open, so the fullscreen toggle is reloaded from settings
	/// only once when the page is entered.
	/// </summary>
	bool fullscreenValLoaded;
	#endregion // vars

	/// <summary>
	/// Also called again after OK on the Settings page, so it re-reads settings and texts and
	/// redoes the layout; firstStart stops the font rescale and handler hookup from repeating.
	/// </summary>
	void Start()
	{
		_fullscreen = BaseGameSettings.Instance.FullScreen;
		_cursor = BaseGameSettings.Instance.InGameCursor;

		_soundBefore = BaseGameSettings.Instance.VolumeSound;
		_musicBefore = BaseGameSettings.Instance.VolumeMusic;

		// With a level manager the cursor and texts come from it; without one the texts are read
		// from the XML file.
		_manager = CommonActs.GetManager(this);
		if (_manager != null)
		{
			_cursorObj = _manager.cursor;
			dictionary = _manager.menuTextsDictionary;
		}
		else
			dictionary = CommonActs.ReadMenuElementsNames("dialogStructure.xml");

		GameObject mainMenu = GameObject.Find("MainMenu");
		if (!mainMenu)
			mainMenu = GameObject.Find("Menu");
		if (mainMenu != null)
		{
			mainMenu.renderer.material.color = new Color(75.0f / 255, 50.0f / 255, 49.0f / 255, 1);

			ButtonBehaviour btn = ((ButtonBehaviour)mainMenu.GetComponent(typeof(ButtonBehaviour)));
			if (btn != null && firstStart)
			{
				// scale the label font to the screen height
				labelsStyleFontSize = InGameMenuVars.labelsStyle.fontSize;
				// Scales the designed size to the current height, minus one: size 20 at 1080
				// pixels gives round(28.125) - 1 = 27.
				InGameMenuVars.labelsStyle.fontSize = Mathf.RoundToInt(
							labelsStyleFontSize * (Camera.mainCamera.pixelHeight / 768.0f))
							- 1;

				// A click on the MainMenu object opens the pause menu through
				// HandleBtnOnButtonClick.
				btn.OnButtonClick += new ButtonBehaviour.OnButtonClickHandler(HandleBtnOnButtonClick);
				firstStart = false;
			}
		}

		transform.rotation = GameObject.Find("camera").transform.rotation;
		transform.position = GameObject.Find("camer-pos-system").transform.position;
		// Sets the local position along this object's own forward axis, computed after the
		// rotation has been copied.
		transform.localPosition = transform.forward * (-distance - 1500);

		SetInterfacePoz();

		// determine Badges
		goldCoin	= GameObject.Find("gold_coin");
		silverCoin	= GameObject.Find("silver_coin");
		bronzeCoin	= GameObject.Find("bronze_coin");

		// loading dictionaries
		InGameMenuVars.ButtonText = new string[5];
		InGameMenuVars.ButtonText[0] = dictionary["Continue"] as string;
		InGameMenuVars.ButtonText[1] = dictionary["Restart"] as string;
		InGameMenuVars.ButtonText[2] = dictionary["SettingsGround"] as string;
		InGameMenuVars.ButtonText[3] = dictionary["ExitToTheMap"] as string;
		InGameMenuVars.ButtonText[4] = dictionary["MainMenu"] as string;

		// cache GUI styles
		styleBiger = new GUIStyle(InGameMenuVars.labelsStyle);
		styleBiger.fontSize = 24;
		screeenSize.x = Screen.width;
		screeenSize.y = Screen.height;
		settingsLabelsStyle = new GUIStyle(InGameMenuVars.labelsStyle);
		settingsLabelsStyle.alignment = TextAnchor.MiddleLeft;
	}

	/// <summary>
	/// Ignored while the menu is already open. Without a back texture there is no main page, so it
	/// goes to Settings, and OnGUI at once turns that into the return-to-main popup.
	/// </summary>
	void HandleBtnOnButtonClick(object sender, ButtonBehaviour.eButtonTag tag)
	{
		if (_showInGameMenu)
			return;

		_showInGameMenu = true;
		if (_manager != null)
			_manager.SwitchToMenuPause();
		
		if (InGameMenuVars.BackMenuTexture == null)
			InGameCurrentPage = InGamePage.Settings;
	}

	/// <summary>
	/// Pins the left-top, right-top and right-bottom HUD pieces to the screen corners, offset by
	/// half their texture size so each edge touches the corner; wide screens move them 30 units
	/// further in.
	/// </summary>
	private void SetInterfacePoz()
	{
		// 1024x768 (ratio 1.33) is not wide, so modifier is 1; 1920x1080 (ratio 1.78) is wide, so
		// modifier is 1080/800 = 1.35.
		bool isWide = (Camera.mainCamera.pixelWidth / Camera.mainCamera.pixelHeight > 1.5f);
		if (!isWide)
		{
			modifier = Camera.mainCamera.pixelHeight / 768f;
		}
		else
		{
			modifier = Camera.mainCamera.pixelHeight / 800f;
		}
		Debug.Log(modifier);

		float halfPixelWidh = Camera.mainCamera.pixelWidth / 2f;
		float halfPixelHeight = Camera.mainCamera.pixelHeight / 2f;
		current = GameObject.Find("left-top");
		if (current != null)
		{
			current.transform.localRotation = Quaternion.identity;
			// At 1920x1080, x = -960/1.35 + width/2 + 30 and y = 540/1.35 - height/2 - 30.
			current.transform.localPosition =
				new Vector3(-halfPixelWidh / modifier +
					current.renderer.material.GetTexture("_MainTex").width / 2f - (isWide ? -30 : 0),
					halfPixelHeight / modifier -
					current.renderer.material.GetTexture("_MainTex").height / 2f + (isWide ? -30 : 0), 0);
			current = null;
		}

		current = GameObject.Find("right-top");
		if (current != null)
		{
			current.transform.localRotation = Quaternion.identity;
			// Mirror of left-top on x: x = halfWidth/modifier - width/2 - 30 when wide.
			current.transform.localPosition =
				new Vector3(halfPixelWidh / modifier -
					current.renderer.material.GetTexture("_MainTex").width / 2f + (isWide ? -30 : 0),
					halfPixelHeight / modifier -
					current.renderer.material.GetTexture("_MainTex").height / 2f + (isWide ? -30 : 0), 0);
			current = null;
		}
		

		current = GameObject.Find("right-bottom");
		if (current != null)
		{
			current.transform.localRotation = Quaternion.identity;
			// Bottom edge: y = -halfHeight/modifier + height/2 + 30 when wide.
			current.transform.localPosition =
				new Vector3(halfPixelWidh / modifier -
					current.renderer.material.GetTexture("_MainTex").width / 2f + (isWide ? -30 : 0),
					-halfPixelHeight / modifier +
					current.renderer.material.GetTexture("_MainTex").height / 2f - (isWide ? -30 : 0), 0);
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Float comparison of whole-pixel sizes; any change in width or height triggers a fresh
		// layout.
		if (screeenSize.x != Screen.width || screeenSize.y != Screen.height)
		{
			SetInterfacePoz();
			screeenSize.x = Screen.width;
			screeenSize.y = Screen.height;
		}

		// Each badge check is done once: it fires only while the coin is still on layer 0 and then
		// moves it to layer 8.
		if (_manager != null)
		{
			// determine needed Badges
			if (_manager.levelFinishTime > (1.0f - _manager.goalTimeProcent) * _manager.levelGoalTime &&
				_manager.levelFinishTime <= _manager.levelGoalTime &&
				goldCoin.layer == 0)
			{
				// Finish time above (1 - goalTimeProcent) of the goal but not past it lowers the
				// award to silver; with goal 100 and 0.2, that is from 80 to 100.
				goldCoin.layer = 8;
				_manager.CurrentLevelAward = BaseLevel.LevelAward.silver;
			}
			// Past the goal time the award drops to bronze.
			if (_manager.levelFinishTime > _manager.levelGoalTime && silverCoin.layer == 0)
			{
				silverCoin.layer = 8;
				_manager.CurrentLevelAward = BaseLevel.LevelAward.bronze;
			}
		}

	}

	/// <summary>
	/// Runs several times per frame, once per GUI event; Escape is acted on only for the KeyUp
	/// event, so one press toggles once.
	/// </summary>
	private void OnGUI()
	{
		// processing Esc button push
		if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape)
		{
			// The same SwitchToMenuPause call is made both when opening and when closing, as in
			// the Continue button.
			if (_manager != null && _manager.curMode != LevelManager.GameMode.levelCompleted)
			{
				// go to menu
				_showInGameMenu = !_showInGameMenu;
				_manager.SwitchToMenuPause();
			}
		}

		// hide the interface during finish-puzzle
		if (_manager != null && _manager.curMode == LevelManager.GameMode.levelCompleted)
			return;

		// Done before the early return below so the layer also resets when the menu is closed.
		if (InGameMenuVars.InGameMenuCollider)
			InGameMenuVars.InGameMenuCollider.layer = _showInGameMenu ? 0 : 8;

		// do not show the rest part of this method
		if (!_showInGameMenu)
			return;

		// processing back button
		if (InGameMenuVars.BackMenuTexture == null && InGameCurrentPage == InGamePage.Settings)
		{
			// With no back texture, the Settings page cannot be shown, so this page is replaced by
			// a confirmation to go to the main scene.
			_actionToDo = () => { Application.LoadLevel("selectingUser_zeroLevel"); };
			InGameMenuVars.PopupVars.Text = dictionary["popupToMain"] as string;
			InGameCurrentPage = InGamePage.Popup;
			return;
		}

		// Lower depth draws on top of GUI from scripts with higher depth.
		GUI.depth = 1;

		// deleting cursor
		if (_cursorObj != null)
			_cursorObj.cursorType = Cursor.CursorTypes.none;

		switch (InGameCurrentPage)
		{
			case InGamePage.Main:
				DrawMainMenu();
				break;
			case InGamePage.Settings:
				// Fullscreen may have changed elsewhere while the menu was closed, so the toggle
				// is reloaded from settings once when the page opens.
				if (!fullscreenValLoaded)
				{
					_fullscreen = BaseGameSettings.Instance.FullScreen;
					fullscreenValLoaded = true;
				}
				DrawSettingsMenu();
				break;
			case InGamePage.Popup:
				DrawMainMenu();
				DrawPopupWindow();
				break;
		}

		// Clearing the flag on any other page lets the next entry to Settings reload the value.
		if (InGameCurrentPage != InGamePage.Settings)
			fullscreenValLoaded = false;
	}

	/// <summary>
	/// Skipped if there is no back texture; for Popup this leaves only the popup box visible.
	/// </summary>
	private void DrawMainMenu()
	{
		if (InGameMenuVars.BackMenuTexture == null)
			return;

		Vector2 pivot = new Vector2(InGameMenuVars.BackMenuTexture.width / 2f, InGameMenuVars.BackMenuTexture.height / 2f);
		Vector2 pivotScreen = new Vector2(Screen.width / 2f, Screen.height / 2f);
		GUI.DrawTexture(new Rect(pivotScreen.x - pivot.x, pivotScreen.y - pivot.y,
			InGameMenuVars.BackMenuTexture.width, InGameMenuVars.BackMenuTexture.height), InGameMenuVars.BackMenuTexture);
		
		// dimentions:
		int fullHeight = Screen.height / 2;
		
		// label
		GUI.Label(new Rect(
			pivotScreen.x + InGameMenuVars.menuLabelOffset.x, pivotScreen.y + InGameMenuVars.menuLabelOffset.y, 
			InGameMenuVars.settingsLabelsSize.x, InGameMenuVars.settingsLabelsSize.y),
			dictionary["Menu"] as string, styleBiger);
		
		// While the popup is open the buttons are drawn but do not react, so only Yes or No can be
		// clicked.
		GUI.enabled = InGameCurrentPage == InGamePage.Main;

		for (int i = 0; i < InGameMenuVars.ButtonText.Length; ++i)
		{
			// At 768 pixels high fullHeight is 384, so the button tops are 384 - 140 + 58 * i: 244
			// for the first and 476 for the fifth; x is screen centre - 109 + 12.
			if (GUI.Button(new Rect
				((Screen.width / 2) - (InGameMenuVars.ButtonVars.w / 2) + InGameMenuVars.ButtonVars.add_x,
				fullHeight + InGameMenuVars.ButtonVars.add_y + (InGameMenuVars.ButtonVars.h + InGameMenuVars.ButtonVars.padding) * i,
				InGameMenuVars.ButtonVars.w, InGameMenuVars.ButtonVars.h), InGameMenuVars.ButtonText[i], InGameMenuVars.ButtonTextStyle))
			{
				BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.MenuClick, true);

				switch (i)
				{
					case 0: // Continue
						_showInGameMenu = false;
						if (_manager != null)
							_manager.SwitchToMenuPause();
						break;
					case 1: // Restart
						// Reloading the current level index restarts it, after confirmation in the
						// popup.
						_actionToDo = () => { Application.LoadLevel(Application.loadedLevel); };
						InGameMenuVars.PopupVars.Text = dictionary["popupRestart"] as string;
						InGameCurrentPage = InGamePage.Popup;
						break;
					case 2: // Settings
						InGameCurrentPage = InGamePage.Settings;
						break;
					case 3: // Map
						_actionToDo = () => { Application.LoadLevel("Map"); };
						InGameMenuVars.PopupVars.Text = dictionary["popupToMap"] as string;
						InGameCurrentPage = InGamePage.Popup;
						break;
					case 4: // To main
						_actionToDo = () => { Application.LoadLevel("selectingUser_zeroLevel"); };
						InGameMenuVars.PopupVars.Text = dictionary["popupToMain"] as string;
						InGameCurrentPage = InGamePage.Popup;
						break;
				}
			}
		}

		// Restores input for any GUI drawn after this in the same pass.
		GUI.enabled = true;
	}

	/// <summary>
	/// Options panel: the volume sliders write to the settings at once, the two toggles are kept
	/// locally until OK, and Cancel or OK return to the main page.
	/// </summary>
	private void DrawSettingsMenu()
	{
		if (InGameMenuVars.SettingsMenuTexture == null)
			return;

		Vector2 pivot = new Vector2(InGameMenuVars.SettingsMenuTexture.width / 2f, InGameMenuVars.SettingsMenuTexture.height / 2f);
		Vector2 pivotScreen = new Vector2(Screen.width / 2f, Screen.height / 2f);
		GUI.DrawTexture(new Rect(pivotScreen.x - pivot.x, pivotScreen.y - pivot.y,
			InGameMenuVars.SettingsMenuTexture.width, InGameMenuVars.SettingsMenuTexture.height), InGameMenuVars.SettingsMenuTexture);

		// Styles are rebuilt each call so textures assigned in the inspector are always used.
		InGameMenuVars.SettingsVars.CheckBoxStyle.onNormal = new GUIStyleState { background = InGameMenuVars.SettingsVars.CheckBoxTexure };
		InGameMenuVars.SettingsVars.SliderStyle.normal = new GUIStyleState { background = InGameMenuVars.SettingsVars.SliderTexture };

		// labels settings
		float height, minWidth, maxWidth;
		GUIContent content;
		// settingsLabelsID must be at least as long as settingsLabelsOffsets; one label is drawn
		// per offset.
		for (int i = 0; i < InGameMenuVars.settingsLabelsOffsets.Length; ++i)
		{
			content = new GUIContent(dictionary[InGameMenuVars.settingsLabelsID[i]] as string);
			settingsLabelsStyle.CalcMinMaxWidth(content, out minWidth, out maxWidth);
			height = settingsLabelsStyle.CalcHeight(content, maxWidth);
			// Grows the shared style's font while the text still fits in settingsLabelsSize, so
			// each label starts from the size left by the label before it.
			while (maxWidth < InGameMenuVars.settingsLabelsSize.x && height < InGameMenuVars.settingsLabelsSize.y)
			{
				++settingsLabelsStyle.fontSize;
				settingsLabelsStyle.CalcMinMaxWidth(content, out minWidth, out maxWidth);
				height = settingsLabelsStyle.CalcHeight(content, maxWidth);
			}
			// Then shrinks until width and height both fit, so the label ends at the largest size
			// that does not overflow.
			while (maxWidth > InGameMenuVars.settingsLabelsSize.x || height > InGameMenuVars.settingsLabelsSize.y)
			{
				--settingsLabelsStyle.fontSize;
				settingsLabelsStyle.CalcMinMaxWidth(content, out minWidth, out maxWidth);
				height = settingsLabelsStyle.CalcHeight(content, maxWidth);
			}
			GUI.Label(new Rect(
				pivotScreen.x + InGameMenuVars.settingsLabelsOffsets[i].x, pivotScreen.y + InGameMenuVars.settingsLabelsOffsets[i].y, 
				InGameMenuVars.settingsLabelsSize.x, InGameMenuVars.settingsLabelsSize.y),
				dictionary[InGameMenuVars.settingsLabelsID[i]] as string, settingsLabelsStyle);
		}
		GUI.Label(new Rect(
				pivotScreen.x + InGameMenuVars.settingsLabelOffset.x, pivotScreen.y + InGameMenuVars.settingsLabelOffset.y, 
				InGameMenuVars.settingsLabelsSize.x, InGameMenuVars.settingsLabelsSize.y),
				dictionary["SettingsGround"] as string, styleBiger);

		// volume sliders
		BaseGameSettings.Instance.VolumeSound = GUI.HorizontalSlider(new Rect
				(pivotScreen.x + InGameMenuVars.SettingsVars.SliderX, pivotScreen.y + InGameMenuVars.SettingsVars.SliderY,
				InGameMenuVars.SettingsVars.SliderW, InGameMenuVars.SettingsVars.SliderH), BaseGameSettings.Instance.VolumeSound,
				0.0f, 1.0f, GUIStyle.none, InGameMenuVars.SettingsVars.SliderStyle);
		BaseGameSettings.Instance.VolumeMusic = GUI.HorizontalSlider(new Rect
				(pivotScreen.x + InGameMenuVars.SettingsVars.SliderX, pivotScreen.y + InGameMenuVars.SettingsVars.SliderY + InGameMenuVars.SettingsVars.SliderP,
				InGameMenuVars.SettingsVars.SliderW, InGameMenuVars.SettingsVars.SliderH), BaseGameSettings.Instance.VolumeMusic,
				0.0f, 1.0f, GUIStyle.none, InGameMenuVars.SettingsVars.SliderStyle);

		// The checkboxes change only the locals; the settings object is changed only by OK.
		_fullscreen = GUI.Toggle(new Rect
				(pivotScreen.x + InGameMenuVars.SettingsVars.CheckBoxX, pivotScreen.y + InGameMenuVars.SettingsVars.CheckBoxY,
				InGameMenuVars.SettingsVars.CheckBoxW, InGameMenuVars.SettingsVars.CheckBoxH),
				_fullscreen, string.Empty, InGameMenuVars.SettingsVars.CheckBoxStyle);
		_cursor = GUI.Toggle(new Rect
				(pivotScreen.x + InGameMenuVars.SettingsVars.CheckBoxX, pivotScreen.y + InGameMenuVars.SettingsVars.CheckBoxY + InGameMenuVars.SettingsVars.CheckBoxP,
				InGameMenuVars.SettingsVars.CheckBoxW, InGameMenuVars.SettingsVars.CheckBoxH),
				_cursor, string.Empty, InGameMenuVars.SettingsVars.CheckBoxStyle);

		// cancel button
		if (GUI.Button(new Rect(pivotScreen.x + InGameMenuVars.SettingsVars.ButtonX,
			pivotScreen.y + InGameMenuVars.SettingsVars.ButtonY,
			InGameMenuVars.SettingsVars.ButtonW, InGameMenuVars.SettingsVars.ButtonH),
			dictionary["ButtonCancel"] as string, InGameMenuVars.ButtonTextStyle))
		{
			// Drops the toggle edits and puts the volumes back to the last snapshot.
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.MenuClick, true);
			_fullscreen = BaseGameSettings.Instance.FullScreen;
			_cursor = BaseGameSettings.Instance.InGameCursor;
			BaseGameSettings.Instance.VolumeMusic = _musicBefore;
			BaseGameSettings.Instance.VolumeSound = _soundBefore;
			InGameCurrentPage = InGamePage.Main;
		}

		// ok button
		if (GUI.Button(new Rect(pivotScreen.x + InGameMenuVars.SettingsVars.ButtonX +
			InGameMenuVars.SettingsVars.ButtonP,
			pivotScreen.y + InGameMenuVars.SettingsVars.ButtonY,
			InGameMenuVars.SettingsVars.ButtonW, InGameMenuVars.SettingsVars.ButtonH),
			dictionary["ButtonOk"] as string, InGameMenuVars.ButtonTextStyle))
		{
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.MenuClick, true);
			// Commits the toggles and takes a new volume snapshot for the next Cancel.
			BaseGameSettings.Instance.FullScreen = _fullscreen;
			BaseGameSettings.Instance.InGameCursor = _cursor;
			_musicBefore = BaseGameSettings.Instance.VolumeMusic;
			_soundBefore = BaseGameSettings.Instance.VolumeSound;
			// Apply is called only when the fullscreen state differs from the current screen.
			if (Screen.fullScreen != _fullscreen)
				BaseGameSettings.Instance.Apply();
			InGameCurrentPage = InGamePage.Main;
			BaseGameSettings.Instance.Save();
			// Reruns setup so values read from settings and the cached styles and layout are
			// fresh.
			Start();
		}
	}

	/// <summary>
	/// Confirmation box: Yes runs the stored action, No goes back to the main page.
	/// </summary>
	private void DrawPopupWindow()
	{
		if (InGameMenuVars.PopupTextire == null)
			return;

		Vector2 pivot = new Vector2(InGameMenuVars.PopupTextire.width / 2f, InGameMenuVars.PopupTextire.height / 2f);
		Vector2 pivotScreen = new Vector2(Screen.width / 2f, Screen.height / 2f);
		GUI.DrawTexture(new Rect(pivotScreen.x - pivot.x, pivotScreen.y - pivot.y,
			InGameMenuVars.PopupTextire.width, InGameMenuVars.PopupTextire.height), InGameMenuVars.PopupTextire);
		
		GUI.Label(new Rect(
				pivotScreen.x + InGameMenuVars.PopupVars.TextX, pivotScreen.y + InGameMenuVars.PopupVars.TextY, 
				InGameMenuVars.PopupVars.TextW, InGameMenuVars.PopupVars.TextH),
				InGameMenuVars.PopupVars.Text, InGameMenuVars.PopupVars.TextStyle);

		// yes button
		if (GUI.Button(new Rect(pivotScreen.x + InGameMenuVars.PopupVars.ButtonX,
			pivotScreen.y + InGameMenuVars.PopupVars.ButtonY,
			InGameMenuVars.PopupVars.ButtonW, InGameMenuVars.PopupVars.ButtonH),
			dictionary["Yes"] as string, InGameMenuVars.ButtonTextStyle))
		{
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.MenuClick, true);
			// Always set before the page became Popup, so it is not null here.
			_actionToDo();
			InGameCurrentPage = InGamePage.Main;
		}

		// no button
		if (GUI.Button(new Rect(pivotScreen.x + InGameMenuVars.PopupVars.ButtonX +
			InGameMenuVars.PopupVars.ButtonP,
			pivotScreen.y + InGameMenuVars.PopupVars.ButtonY,
			InGameMenuVars.PopupVars.ButtonW, InGameMenuVars.PopupVars.ButtonH),
			dictionary["No"] as string, InGameMenuVars.ButtonTextStyle))
		{
			BaseAudioSystem.Instance.PlaySound(BaseAudioSystem.SoundSamples.MenuClick, true);
			InGameCurrentPage = InGamePage.Main;
			// Without a back texture there is no main page to return to, so the menu is closed.
			if (InGameMenuVars.BackMenuTexture == null)
			{
				_showInGameMenu = false;
			}
		}
	}
}
