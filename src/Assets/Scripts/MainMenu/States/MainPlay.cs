/*
 * Runs the player-account screen: it lists saved players in a fixed set of text rows, selects one
 * on click, and creates, renames or deletes players in the dictionary held by BasePlayer.Instance.
 * Button clicks arrive through OnButtonClick, which either changes the active player or sets flags
 * that OnGUI turns into a name-entry field or a modal popup on a later frame. ShowNames fills a
 * window of rows from _beginNameIndex, and the slider moves that window through OnSliderDrag.
 * ShowGUI and HideGUI swap between the name form and the list by changing object layers. The
 * players are saved when the screen becomes invisible.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class MainPlay : IMainMenu
{
    public float textHeight;
    public float textWidth;
    public float localPaddingVert;
    public float localPaddingHor;
    private string text;

    private MainMenu mm;
    private GUIStyle style;

    /// <summary>
    /// Upper bound on stored players; ButtonNewOkClick refuses a new name once the dictionary
    /// already holds this many.
    /// </summary>
    public int maxAccountAmount = 15;

    public Vector2 popupTextOffset;
    public float okButtonOffset;
    public float yesButtonOffset;
    public float noButtonOffset;
    public float buttonVerticalOffset;

    public GameObject MenuNewPlayerPage;
    public GameObject TextAreaHolder;
    public GameObject SliderObject;

    /// <summary>
    /// One entry per visible row; its length sets the size of _textLabelRect, _playersNamesList and
    /// _guiTextListHelper, which are all indexed by row.
    /// </summary>
    public GUIText[] GuiTextList;
    private string[] _playersNamesList;
    private GUIStyle _playersNameStyle;
    public Color selectedPlayerInListColor;
    private bool _showPlayersNames = false;

    public GUIStyle TextFieldStyle;
    public GUIStyle TextLabelStyle;
    public GUIStyle TextLabelStyleSelected;

    public GameObject popupPlane;

    /// <summary>
    /// Absolute index into the player key list, not a row number; Start sets it to -1 so no row is
    /// drawn with the selected style.
    /// </summary>
    private int _selectedLine;
    private readonly string[] _escapeSymbols = new[] { "\n", "\r", " ", "_", "\u00A0" };
    /// <summary>
    /// Matches every character that is not a Cyrillic letter, a Latin letter or a digit; OnGUI
    /// removes all such matches from the typed name.
    /// </summary>
    private readonly string _regexpPattern = "[^А-Яа-я0-9a-zA-Z]";
    private string _newPlayerName = string.Empty;
    /// <summary>
    /// Dictionary key shown in each row, empty for rows past the end; OnButtonClick uses it to turn
    /// a clicked row back into a player.
    /// </summary>
    private string[] _guiTextListHelper;

    private Rect[] _textLabelRect;

    private bool _showGUI;
    private bool _showNewPlayerGUI;

    private Rect _textFieldRect;
    public float cursorBlinkTime = 1f;

    private bool _renamePlayer;
    /// <summary>
    /// Index of the first key shown in row 0; set by OnSliderDrag and reset to 0 after a delete.
    /// </summary>
    private int _beginNameIndex;
    /// <summary>
    /// Active player captured when the screen becomes visible, so ButtonCancel can restore it.
    /// </summary>
    private BasePlayer.Player _defaultPlayer;
    private BasePlayer.Player _setelctedPlayer;

    private int _screenHeight;
    private int _screenWidth;

    private bool _showCursor = true;
    /// <summary>
    /// These three flags each open a popup in OnGUI and stay set until that popup's button clears
    /// them.
    /// </summary>
    private bool deletePlayer = false;
    private bool canDelete = false;
    private bool alreadyExits = false;
    private bool tooManyAccounts = false;
    private float _cursorBlinkTime_elapsed = 0;

    public float delPlayerLabelPaddingLeftRight;
    public float delPlayerLabelPaddingTop;
    public float delPlayerLabelHeight;

    /// <summary>
    /// Rebuilds the screen rectangles only when the resolution changes, because the positions come
    /// from projecting scene objects and go stale at a new size.
    /// </summary>
    void Update()
    {
        if (Screen.height != _screenHeight || Screen.width != _screenWidth)
        {
            _screenHeight = Screen.height;
            _screenWidth = Screen.width;

            _textFieldRect = new GameObjectToScreenPoint(TextAreaHolder).Rectangle;
            _textLabelRect = new Rect[GuiTextList.Length];

            for (int i = 0; i < GuiTextList.Length; i++)
            {
                _textLabelRect[i] =
                    new GameObjectToScreenPoint(GuiTextList[i].transform.parent.gameObject).Rectangle;
                GuiTextList[i].transform.position =
                    Camera.main.WorldToViewportPoint(GuiTextList[i].transform.parent.transform.position);
            }
        }
    }

    /// <summary>
    /// Every click hides the name form first, and a PlayMenu click ends by refreshing the rows, so
    /// the list always shows the new dictionary state.
    /// </summary>
    public override void OnButtonClick(object sender, ButtonBehaviour.eButtonTag tag)
    {
        Debug.Log(sender + "    " + tag);
        if (tag == ButtonBehaviour.eButtonTag.MainMenu)
        {
            Debug.Log("Event play");
            base.OnButtonClick(sender, tag);
        }

        HideGUI();
        if (tag == ButtonBehaviour.eButtonTag.PlayMenu)
        {
            // Which action runs depends only on the GameObject name of the clicked button.
            var button = (GameObject)sender;
            if (button == null)
            {
                Debug.LogError(this + " sender not GameObject: " + sender);
                return;
            }
            if (button.name == "ButtonNewOk")
            {
                ButtonNewOkClick();
            }
            else if (button.name.Contains("TextLine"))
            {
                // Only the last character of the name is read, so a row object named like
                // "TextLine3" gives row 3, and only rows 0 to 9 can be told apart.
                var lineNumber = Convert.ToInt16(button.name.Substring(button.name.Length - 1, 1));
                if (lineNumber >= 0)
                {
                    _selectedLine = lineNumber + _beginNameIndex;
                    // The row's stored key is looked up in the dictionary, so the visible text and
                    // the selected player stay in step even after the slider moves.
                    _setelctedPlayer = BasePlayer.Instance.PlayerDic[_guiTextListHelper[lineNumber]];
                    BasePlayer.Instance.ActivePlayer = _setelctedPlayer;
                }
            }
            else if (button.name == "ButtonNewCancel")
            {
                
            }
            else if(button.name == "ButtonCancel")
            {
                // Cancel restores the player that was active on entry; if there was none and
                // nothing is active now, the current selection is kept instead.
                if (!_defaultPlayer.isEmpty)
                    BasePlayer.Instance.ActivePlayer = _defaultPlayer;
                else if (BasePlayer.Instance.ActivePlayer.isEmpty && !_setelctedPlayer.isEmpty)
                    BasePlayer.Instance.ActivePlayer = _setelctedPlayer;

                Debug.Log("Selected player: " + BasePlayer.Instance.ActivePlayer);
                mm.ShowEmptyGround();
            }
            else if (button.name == "ButtonOk")
            {
                BasePlayer.Instance.ActivePlayer = _setelctedPlayer;
                Debug.Log("Selected player: " + BasePlayer.Instance.ActivePlayer);
                mm.ShowEmptyGround();
            }
            else if(button.name == "ButtonNew")
            {
                NewPlayer();
            }
            else if(button.name == "ButtonRename")
            {
                RenamePlayer();
            }
            else if(button.name == "ButtonDelete")
            {
                // Only opens the confirmation popup; the entry is removed later by DeletePlayer
                // when the Yes button in OnGUI is pressed.
                deletePlayer = true;
                if(_setelctedPlayer != null)
                {
                    string activePlayerName = _setelctedPlayer.Name;
                    if(BasePlayer.Instance.PlayerDic.ContainsKey(activePlayerName))
			        {
                        canDelete = true;
                    }
                    else
			        {
                        canDelete = false;
                    }
                }
                else 
                {
                    canDelete = false;
                }
            }
            ShowNames();
        }
    }

    /// <summary>
    /// Commits the typed name from the form, either as a rename of the active player or as a new
    /// player, and sets a popup flag instead when the name is taken or the limit is reached.
    /// </summary>
    private void ButtonNewOkClick()
    {
        HideGUI();
        if (!string.IsNullOrEmpty(_newPlayerName))
        {
            if (_renamePlayer)
            {
                var pl = BasePlayer.Instance.ActivePlayer;
                // A rename to a name that is already present, including the player's own current
                // name, is reported as a duplicate.
                if (BasePlayer.Instance.PlayerDic.ContainsKey(_newPlayerName))
                {
                    alreadyExits = true;
                } else {
                    
                    var oldName = pl.Name;
                    pl.Name = _newPlayerName;
                    // The new key is added before the old one is removed, and the same player
                    // object is stored under it, so only its key and Name change.
                    BasePlayer.Instance.PlayerDic.Add(_newPlayerName, pl);
                    BasePlayer.Instance.ActivePlayer = pl;
                    _setelctedPlayer = pl;
                    BasePlayer.Instance.PlayerDic.Remove(oldName);
                }
            }
            else if (BasePlayer.Instance.PlayerDic.ContainsKey(_newPlayerName))
            {
                alreadyExits = true;
            }
		    else
            {
                // With maxAccountAmount 15, a 15th player is accepted (14 + 1 <= 15) and a 16th is
                // refused.
                if(BasePlayer.Instance.PlayerDic.Count + 1 <= maxAccountAmount) {
                    _setelctedPlayer = BasePlayer.Instance.AddNewPlayer(_newPlayerName);
				    _selectedLine = BasePlayer.Instance.PlayerDic.Count - 1;
				    
				    Debug.Log("Added new player: " + _newPlayerName);
                } else {
                    tooManyAccounts = true;
                    Debug.Log("15 accounts only. You should delete any of previous account to create a new one.");
                }
            }
            ShowNames();
        }
    }

    /// <summary>
    /// Maps the slider fraction to a starting index over the keys that do not fit; for example 20
    /// players, 8 rows and 0.5 give (20 - 8) * 0.5 = 6, and with no more players than rows the
    /// index stays 0.
    /// </summary>
    public void OnSliderDrag(object sender, float percentage)
    {
        _beginNameIndex =
            System.Convert.ToInt16(System.Math.Max(0, BasePlayer.Instance.PlayerDic.Count - GuiTextList.Length)*percentage);
        ShowNames();
    }

    public override void Start()
    {
        base.Start();
        _selectedLine = -1;

        // The GUIStyle copies on the next lines dereference mm before the null check below runs.
        mm = FindObjectOfType(typeof (MainMenu)) as MainMenu;
        _playersNameStyle = new GUIStyle(mm.PopupWindowStyle);
        _playersNameStyle.alignment = TextAnchor.UpperLeft;
        _playersNameStyle.fontSize = 16;
        if (mm != null)
        {
            text = mm.elementsNamesDictionary[gameObject.name] as string;
        }
        if (text == null)
        {
            Debug.LogError("text troubles in " + gameObject.name);
        }

        style = new GUIStyle(mm.textStyleSmall);
        style.fontSize = 22;

        _screenHeight = Screen.height;
        _screenWidth = Screen.width;

        // Start fills the same rectangle arrays that Update rebuilds, so OnGUI has rectangles
        // before the first resolution check.
        _textFieldRect = new GameObjectToScreenPoint(TextAreaHolder).Rectangle;
        _textLabelRect = new Rect[GuiTextList.Length];

        _playersNamesList = new string[GuiTextList.Length];
        for (int i = 0; i < GuiTextList.Length; i++)
        {
            GuiTextList[i].material.color = Color.gray;
            _textLabelRect[i] = new GameObjectToScreenPoint(GuiTextList[i].gameObject).Rectangle;
            GuiTextList[i].text = string.Empty;
            GuiTextList[i].transform.position =
                Camera.main.WorldToViewportPoint(GuiTextList[i].transform.parent.transform.position);
        }
        _guiTextListHelper = new string[GuiTextList.Length];
        if (SliderObject != null)
        {
            var sb = (SliderBehaviour) SliderObject.GetComponent(typeof (SliderBehaviour));
            // Slider moves reach OnSliderDrag through this subscription; without a SliderObject
            // the list stays at its first page.
            sb.OnSliderDrag += OnSliderDrag;
        }
    }

    /// <summary>
    /// Each time the screen appears it refreshes the rows and snapshots the active player into both
    /// _defaultPlayer and _setelctedPlayer; with no players it goes straight to the new-player
    /// form.
    /// </summary>
    void OnBecameVisible()
    {
        Debug.Log("Play visible!");

        ShowNames();
        _showGUI = true;
        _setelctedPlayer = _defaultPlayer = BasePlayer.Instance.ActivePlayer;
        if (BasePlayer.Instance.PlayerDic.Count == 0)
        {
            NewPlayer();
        }
        else
        {
            HideGUI();
        }
    }

    void OnBecameInvisible()
    {
        _showGUI = false;
        _showNewPlayerGUI = false;
        // Leaving the screen persists every create, rename and delete made while it was shown.
        BasePlayer.Instance.Save();
    }

    /// <summary>
    /// Clears the rename flag so ButtonNewOkClick adds a player rather than renaming one.
    /// </summary>
    private void NewPlayer()
    {
        _renamePlayer = false;
        _newPlayerName = string.Empty;
        ShowGUI();
    }

    private void RenamePlayer()
    {
        _renamePlayer = true;
        // The form starts pre-filled with the current name, which the user then edits.
        _newPlayerName = BasePlayer.Instance.ActivePlayer.Name;
        ShowGUI();
    }

    /// <summary>
    /// Removes the selected player and makes the first key in dictionary enumeration order the
    /// active player; the list then scrolls back to the top.
    /// </summary>
    private void DeletePlayer()
    {
        var activePlayerName = _setelctedPlayer.Name;
        BasePlayer.Instance.PlayerDic.Remove(activePlayerName);
	    if(BasePlayer.Instance.PlayerDic.Count != 0)
	    {
		    foreach(var key in BasePlayer.Instance.PlayerDic.Keys)
		    {
			    BasePlayer.Instance.ActivePlayer = BasePlayer.Instance.PlayerDic[key];
			    break;
		    }
		    
            // The slider is moved to 0 and OnSliderDrag is called by hand so that _beginNameIndex
            // matches the shorter list.
            if(SliderObject != null) {
                var sb = (SliderBehaviour) SliderObject.GetComponent(typeof (SliderBehaviour));
                sb.SetPercentage(0f);
                OnSliderDrag(SliderObject, 0f);
            }
            _setelctedPlayer = BasePlayer.Instance.ActivePlayer;
            _selectedLine = 0;
	    }
	    else
	    {
		    // With no players left, a player with an empty name becomes active, and ShowNames
		    // below then opens the new-player form.
		    BasePlayer.Instance.ActivePlayer = new BasePlayer.Player(string.Empty);
	    }
        ShowNames();
    }

    public void ShowNames()
    {
        // An empty dictionary has nothing to list, so the name-entry form opens instead.
        if (BasePlayer.Instance.PlayerDic.Count == 0)
        {
            NewPlayer();
            return;
        }
        // Keys are copied to a list so they can be indexed; the row for key k is k -
        // _beginNameIndex.
        var keys = new System.Collections.Generic.List<string>(BasePlayer.Instance.PlayerDic.Keys);
        for (int i = 0; i < GuiTextList.Length; i++)
        {
            if (i + _beginNameIndex < BasePlayer.Instance.PlayerDic.Count)
            {
                // Rows with a player get their parent collider turned on so they can be clicked;
                // rows past the end get it turned off and are cleared.
                GuiTextList[i].transform.parent.gameObject.collider.enabled = true;
                _guiTextListHelper[i] = keys[i + _beginNameIndex];
                string tmp = keys[i + _beginNameIndex];
                if (tmp == BasePlayer.Instance.ActivePlayer.Name)
                {
                    GuiTextList[i].material.color = new Color(0.2f, 0.33f, 0.15f, 0f);
                }
                else
                {
                    GuiTextList[i].material.color = new Color(0.18f, 0.05f, 0.02f, 0f);
                }
                GuiTextList[i].text = tmp;
                _playersNamesList[i] = tmp;
            }
            else
            {
                GuiTextList[i].transform.parent.collider.enabled = false;
                GuiTextList[i].text = string.Empty;
                _playersNamesList[i] = string.Empty;
                _guiTextListHelper[i] = string.Empty;
            }
        }
    }

    /// <summary>
    /// Shows the list again: the name form is moved to layer 8 and, while this screen is on layer
    /// 0, buttonObserver entries 1 to 3 are put back on layer 0.
    /// </summary>
    private void HideGUI()
    {
        foreach (var guiText in GuiTextList)
        {
            _showPlayersNames = true;
        }
        _showNewPlayerGUI = false;
        CommonActs.SetLayerRecursively(MenuNewPlayerPage, 8);
        if (gameObject.layer == 0)
        {
            buttonObserver[1].gameObject.layer = 0;
            buttonObserver[2].gameObject.layer = 0;
            buttonObserver[3].gameObject.layer = 0;
        }
    }

    /// <summary>
    /// Opposite of HideGUI: the name form moves to layer 0 and buttonObserver entries 1 to 3 move
    /// to layer 8 while the form is open.
    /// </summary>
    private void ShowGUI()
    {
        _showNewPlayerGUI = true;
        if (MenuNewPlayerPage != null)
        {
            CommonActs.SetLayerRecursively(MenuNewPlayerPage, 0);
        }
        buttonObserver[1].gameObject.layer = 8;
        buttonObserver[2].gameObject.layer = 8;
        buttonObserver[3].gameObject.layer = 8;
    }

    /// <summary>
    /// Draws the title label, then any pending popup, then either the name field or the row labels,
    /// and finally the player names placed over their 3D rows.
    /// </summary>
    void OnGUI()
    {
        var center = new GameObjectToScreenPoint(this.gameObject).Rectangle.center;
        var rect = new Rect(center.x, center.y, textWidth, textHeight);
        rect.x += localPaddingHor * Screen.width;
        rect.y += localPaddingVert*Screen.height;
        if (mm != null && text != null && this.gameObject.layer == 0)
        {
            GUI.Label(rect, text, style);
        }

        // The popup plane is hidden again on every frame and is shown again only while the delete
        // popup is drawn.
        if(popupPlane.layer == 0) {
            popupPlane.layer = 8;
        }
        if(deletePlayer || alreadyExits || tooManyAccounts)
        {
            // The popup is the texture at two thirds of its size, scaled by Screen.width / 768 in
            // both directions and centred; at a width of 1536 the factor is 2.
            var board = new Rect(
                Screen.width/2 - (Screen.width/768f)*(mm.popupTex.width/1.5f)/2,
                Screen.height/2f - (Screen.width/768f)*(mm.popupTex.height/1.5f)/2,
                (mm.popupTex.width/1.5f) * (Screen.width/768f),
                (mm.popupTex.height/1.5f) * (Screen.width/768f)
                );

            float delLabelWidth = board.width - board.width*delPlayerLabelPaddingLeftRight*2;
            Rect delLabelRect = new Rect(board.x+board.width/2 - delLabelWidth/2, 
				board.y + board.height*delPlayerLabelPaddingTop, delLabelWidth, board.height*delPlayerLabelHeight);

            // Buttons use the same scale, so at a width of 1536 they are 200 by 132 pixels.
            float buttonWidth = 100 * (Screen.width/768f);
            float buttonHeight = 66 * (Screen.width/768f);
            if (deletePlayer)
            {
                popupPlane.layer = 0;
                GUI.DrawTexture(board, mm.popupTex);
                if (canDelete)
                {
                    GUI.Label(delLabelRect, mm.elementsNamesDictionary["DeletePlayer"] as string, mm.textStyleSmall);
                    if (GUI.Button(new Rect(
                        board.x + yesButtonOffset, board.y + board.height + buttonVerticalOffset, buttonWidth, buttonHeight), 
					    mm.elementsNamesDictionary["Yes"] as string, mm.buttonStyle))
                    {
                        DeletePlayer();
                        deletePlayer = false;
                    }
                    // No only closes the popup; the selected player is not changed.
                    if (GUI.Button(new Rect(
						board.x + noButtonOffset, board.y + board.height + buttonVerticalOffset, buttonWidth, buttonHeight), 
					    mm.elementsNamesDictionary["No"] as string, mm.buttonStyle))
                    {
                        deletePlayer = false;
                    }
                }
                else
                {
                    GUI.Label(delLabelRect, mm.elementsNamesDictionary["NotSelected"] as string, mm.textStyleSmall);
                    if (GUI.Button(new Rect(
						board.x + okButtonOffset, board.y + board.height + buttonVerticalOffset, buttonWidth, buttonHeight), 
					    mm.elementsNamesDictionary["ButtonOk"] as string, mm.buttonStyle))
                    {
                        deletePlayer = false;
                    }
                }
            }
            // The three popups are checked one after another, so more than one can be drawn on the
            // same frame if several flags are set.
            if(alreadyExits)
            {
                GUI.DrawTexture(board, mm.popupTex);
                GUI.Label(delLabelRect, mm.elementsNamesDictionary["AlreadyExists"] as string, mm.textStyleSmall);
                if (GUI.Button(new Rect(
						board.x + okButtonOffset, board.y + board.height + buttonVerticalOffset, buttonWidth, buttonHeight), 
					mm.elementsNamesDictionary["ButtonOk"] as string, mm.buttonStyle))
                {
                    alreadyExits = false;
                }
            }
            if(tooManyAccounts)
            {
                GUI.DrawTexture(board, mm.popupTex);
                GUI.Label(delLabelRect, mm.elementsNamesDictionary["TooManyAccounts"] as string, mm.textStyleSmall);
                if (GUI.Button(new Rect(
						board.x + okButtonOffset, board.y + board.height + buttonVerticalOffset, buttonWidth, buttonHeight), 
					mm.elementsNamesDictionary["ButtonOk"] as string, mm.buttonStyle))
                {
                    tooManyAccounts = false;
                }
            }
        }
        // Everything below is skipped while the screen is invisible.
        if (!_showGUI)
            return;
        if (_showNewPlayerGUI)
        {
            foreach (var guiText in GuiTextList)
            {
                guiText.gameObject.layer = 8;
                _showPlayersNames = false;
            }
            _cursorBlinkTime_elapsed += Time.deltaTime;
            if (_cursorBlinkTime_elapsed >= cursorBlinkTime)
            {
                _showCursor = !_showCursor;
                _cursorBlinkTime_elapsed = 0;
            }
            GUI.SetNextControlName("name");
            GUI.skin.settings.cursorColor = TextFieldStyle.normal.textColor;
            var theTextEditor = (TextEditor)GUIUtility.GetStateObject
                (typeof (TextEditor), GUIUtility.keyboardControl);

            // The field accepts at most 9 characters, and the regex then removes any disallowed
            // ones, so the stored name is at most 9 letters or digits.
            _newPlayerName = GUI.TextField(_textFieldRect, _newPlayerName, 9, TextFieldStyle);
            GUI.FocusControl("name");
            var regex = new Regex(_regexpPattern);
            Debug.Log("RegExp0:" + _newPlayerName);
            _newPlayerName = regex.Replace(_newPlayerName, string.Empty);
            Debug.Log("RegExp1:" + _newPlayerName);
            // Pressing Return with a non-empty name acts like the ButtonNewOk button.
            if (Event.current.keyCode == KeyCode.Return && _newPlayerName.Length > 0)
            {
                ButtonNewOkClick();
            }
            Debug.Log(Event.current);
        }
        else
        {
            // Compares absolute indices, so the highlight follows the selected player when the
            // list scrolls and disappears once it scrolls out of view.
            for (var i = 0; i < _textLabelRect.Length; i++)
            {
                GUIStyle tmp = TextLabelStyle;
                if (i + _beginNameIndex == _selectedLine)
                {
                    tmp = TextLabelStyleSelected;
                }
                GUI.Label(_textLabelRect[i], _guiTextListHelper[i], tmp);
            }
        }
        if (_showPlayersNames)
        {
            for (var i = 0; i < GuiTextList.Length; i++)
            {
                Transform tl = GuiTextList[i].transform.parent.transform;
                var rect3d = new GameObjectToScreenPoint(tl.gameObject, 0, true).Rectangle;
                // The active player's row gets a copy of the name style with the highlight colour.
                if (GuiTextList[i].text == BasePlayer.Instance.ActivePlayer.Name)
                {
                    GUIStyle gs = new GUIStyle(_playersNameStyle);
                    gs.normal.textColor = selectedPlayerInListColor;
                    GUI.Label(rect3d, _playersNamesList[i], gs);
                }
                else
                {
                    GUI.Label(rect3d, _playersNamesList[i], _playersNameStyle);
                }
            }
        }
    }
}
