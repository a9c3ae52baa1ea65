/*
 * Runs the main-menu scene. Awake loads the element-name dictionary and saves the inspector font
 * sizes. Start resumes menu music from the saved position, subscribes to every button's static
 * click event, and scales the fonts. It also opens the player page when no player exists, loads a
 * background image asynchronously and collects the five main buttons that share one font size.
 * Update keeps the music position and font scaling current. OnGUI draws the active player's name
 * and, after the player data was recreated, an acknowledgement popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

// Class main menu
public class MainMenu : MonoBehaviour 
{
    public AudioClip menuAudioClip;
    private AudioSource menuAudioSource;

    public GUIStyle PopupWindowStyle;
	public string[] HidePagesNameArray  = new string[] {"EmptyGround","MaterialsGround","PlayGround","PlayNewGround","SettingsGround"};
    /// <summary>
    /// Maps element object names to display strings. ButtonBehaviour.Start reads it by GameObject
    /// name, and Unity runs every Awake before any Start.
    /// </summary>
    public Hashtable elementsNamesDictionary = new Hashtable();
    public string filename; // Xml file name of dictionary
    public GUIStyle textStyle;
    public GUIStyle textStyleSmall;

    // Special popup window about reset game
    public Texture2D popupTex;
    public GUIStyle buttonStyle;

    /// <summary>
    /// Set when player data was recreated. Cleared by the popup's OK button.
    /// </summary>
    private bool showPopup = false;

    // List of all resizable buttons
    public List<GameObject> mainButtons;

    private Vector2 screeenSize;
    private Rect _nameRect;

    // Save inspector values
    private int tempFontSizeStyle;
    private int tempFontSizeStyleSmall;
    private int tempFontSizeButtonStyle;
    private float buttonVerticalOffset;
    private float popupOkButtonOffset;
    private float delPlayerLabelPaddingLeftRight;
	public string mainBackgroundDirPath = "mainMenuBackground";
	public string mainBackgroundFileName = "MainMenuBackGround.png";

    MainPlay mp;
    GameObject emptyGr;

    #region Start

    private void Awake()
    {
        elementsNamesDictionary = CommonActs.ReadMenuElementsNames(filename);
        // The unscaled inspector sizes are kept so ResizeTexts always scales from them, not from
        // an already scaled value.
        tempFontSizeStyle = textStyle.fontSize;
        tempFontSizeStyleSmall = textStyleSmall.fontSize;
        tempFontSizeButtonStyle = buttonStyle.fontSize;
    }

    // Use this for initialization
    public void Start()
    {
        emptyGr = GameObject.Find("EmptyGround");

        float pos = 0;
        if (BaseAudioSystem.Instance!=null)
        {
            // The saved position is read before Restart and written back after it, so it survives
            // the call.
            pos = BaseAudioSystem.Instance.mainMenuMusicStartPos;
            Debug.Log( pos.ToString());            
        }

        BaseAudioSystem.Instance.Restart();
        BaseAudioSystem.Instance.mainMenuMusicStartPos = pos ;

        if( menuAudioClip!=null)
        {
            BaseAudioSystem.Instance.PlayMusic( menuAudioClip, true, 0, BaseGameSettings.Instance.VolumeMusic, false, pos);
        }

        // Removed again in OnDestroy, so the static event never calls a destroyed menu.
        ButtonBehaviour.OnStaticButtonClick += OnButtonClick;


        ResizeTexts();
        if (BasePlayer.Instance.WasReCreated == true)
        {
            showPopup = true;
        }
        // Open player choosing page, if there is no user
        if (BasePlayer.Instance.PlayerDic.Count == 0)
        {
            // With no players, only the player page is left visible.
            HidePages();
            // show player page
            CommonActs.SetLayerRecursively(GameObject.Find("PlayGround"), 0);
        }

        mp = FindObjectOfType(typeof(MainPlay)) as MainPlay;
        try
        {
            // A target texture that LoadImageIntoTexture fills once the download finishes. The
            // file is looked up in a folder beside the data folder.
            Texture2D texLoader = new Texture2D(2048, 2048, TextureFormat.DXT1, false);
            string currentFileName = "file://" + Application.dataPath + "/../"+ mainBackgroundDirPath + "/" + mainBackgroundFileName;
            WWW loader = new WWW(currentFileName);
            StartCoroutine(loadImageUrl(loader, texLoader));
        }
        catch (System.Exception)
        {
            Debug.Log("Background image textures wasn't found.");
        }

        mainButtons = new List<GameObject>();
        ButtonBehaviour[] alltexturebuttons = this.GetComponentsInChildren<ButtonBehaviour>();
        for (int i = 0; i < alltexturebuttons.Length; i++)
        {
            // Only these five names are grouped for shared font sizing.
            if (alltexturebuttons[i].name=="Autors"||alltexturebuttons[i].name=="ButtonAchievements"||alltexturebuttons[i].name=="ButtonLeaveGame"||alltexturebuttons[i].name=="ButtonPlay"||alltexturebuttons[i].name=="ButtonSettings")
            {
                if (alltexturebuttons[i] != null && alltexturebuttons[i].style != null)
                {
                    mainButtons.Add(alltexturebuttons[i].gameObject);
                }
            }
        }
    }

    IEnumerator loadImageUrl(WWW www, Texture2D texLoader)
	{
		// Suspends the coroutine until the download completes.
		yield return www;
		
		if (www.error != null)
		{
			Debug.LogError("WWW Error: "+www.error);
		}
		else if (www.bytes.Length > 0)
		{
			www.LoadImageIntoTexture(texLoader);
			// Shows the loaded image on this object's own renderer.
			renderer.material.SetTexture("_MainTex", texLoader);
		}
	}

    void OnDestroy()
    {
        ButtonBehaviour.OnStaticButtonClick -= OnButtonClick;
    }

    #endregion

    #region SettingsMenu

    /// <summary>
    /// Re-applies scaling after leaving settings, since the screen size may have changed there.
    /// </summary>
    public void OnQuitSettings()
    {
        ResizeTexts();
    }

    // Resize all texts due to the screen resolution
    private void ResizeTexts()
    {
        // A saved size of 24 at a camera height of 600 gives round(24*600/768) = round(18.75) =
        // 19.
        textStyle.fontSize = Mathf.RoundToInt(tempFontSizeStyle * ((float)Camera.mainCamera.pixelHeight / (float)768));
        textStyleSmall.fontSize = Mathf.RoundToInt(tempFontSizeStyleSmall * ((float)Camera.mainCamera.pixelHeight / (float)768));
        buttonStyle.fontSize = Mathf.RoundToInt(tempFontSizeButtonStyle * ((float)Camera.mainCamera.pixelHeight / (float)768));
        // The player-name rectangle is cached here and refreshed only on resize.
        _nameRect = new GameObjectToScreenPoint(GameObject.Find("TextAreaHolder_Name"), 0, false).Rectangle;


        // Recording the size makes Update call ResizeTexts only when the resolution changes.
        screeenSize.x = Screen.width;
        screeenSize.y = Screen.height;
    }

    #endregion

    #region Update

    // Update triggeres
    private void Update()
    {
        // Looks up the music source until it is found. After that, the playback time is saved
        // every frame so the next Start can resume from it.
        if(menuAudioSource == null)
        {
            menuAudioSource = BaseAudioSystem.Instance.GetAudioSourceStructByClip(menuAudioClip).Source;
        }
        else
        {
           BaseAudioSystem.Instance.mainMenuMusicStartPos = menuAudioSource.time;
        }
        // Resize Texts
        if (screeenSize.x != Screen.width || screeenSize.y != Screen.height)
        {
            ResizeTexts();
        }
    }

    /// <summary>
    /// Silences and pauses all audio while the window is unfocused.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if(focus == true)
        {
            AudioListener.pause = false;
            AudioListener.volume = 1f;
        }
        else
        {
            AudioListener.pause = true;
            AudioListener.volume = 0f;
        }
    }

    // Events of button message
	void OnButtonClick(object sender, ButtonBehaviour.eButtonTag tag)
	{
        // Clicks are ignored until a player exists, matching IMainMenu.
        if(BasePlayer.Instance.PlayerDic.Count==0)
        {
            return;
        }

		if(tag==ButtonBehaviour.eButtonTag.MainMenu)
		{
			HidePages();
		}
		
        // Play and Achievements only switch scenes when the active player is not empty.
        if ((sender as GameObject).name == "ButtonPlay")
        {
            if (!BasePlayer.Instance.ActivePlayer.isEmpty)
            {
                CommonActs.SetLayerRecursively(GameObject.Find("EmptyGround"), 0);
                Application.LoadLevel("Map");
            }
		}

        if ((sender as GameObject).name == "ButtonAchievements")
        {
            if (!BasePlayer.Instance.ActivePlayer.isEmpty)
            {
                CommonActs.SetLayerRecursively(GameObject.Find("EmptyGround"), 0);
                Application.LoadLevel("TrophyRoom");
            }
        }
	}

	/// <summary>
	/// Unlike HidePages, this sets only the root object's layer, not its children's.
	/// </summary>
	public void ShowEmptyGround()
	{
		HidePages();
        emptyGr.layer = 0;
	}	

	// turn off all options
	private void HidePages()
	{
		
		// Layer 8 marks a hidden page. Names with no object in the scene are skipped.
		foreach(string s in HidePagesNameArray)
        {
            GameObject go = GameObject.Find(s);
            if (go)
            {
                CommonActs.SetLayerRecursively(go,8);
            }
        }
        
	}

    private void OnGUI()
    {
        // Scales the popup texture by 1/1.5 and by Screen.width/768 on both axes, then centres it.
        // A 600x400 texture at width 1536 gives an 800x533 rectangle starting at x = 768-400 =
        // 368.
        Rect popupRect = new Rect(Screen.width / 2 - ((Screen.width / 768f) * (popupTex.width / 1.5f)) / 2, Screen.height / 2f - ((Screen.width / 768f) * (popupTex.height / 1.5f)) / 2, popupTex.width / 1.5f * (Screen.width / 768f), popupTex.height / 1.5f * (Screen.width / 768f));        
        // The padding is a fraction removed from each side, so 0.1 leaves a label 80% as wide as
        // the popup.
        float labelWidth =  popupRect.width - popupRect.width * mp.delPlayerLabelPaddingLeftRight * 2;
        Rect labelRect = new Rect(popupRect.x + popupRect.width/2 - labelWidth/2, popupRect.y + popupRect.height * mp.delPlayerLabelPaddingTop, labelWidth, popupRect.height * mp.delPlayerLabelHeight);
        // The OK button is 100x66 at a 768-pixel-wide reference, scaled by screen width.
        float width = 100f * (Screen.width / 768f);
        float height = 66f * (Screen.width / 768f);
                
        if(BasePlayer.Instance.ActivePlayer!=null)
        {
            GUI.Label(_nameRect, BasePlayer.Instance.ActivePlayer.Name, PopupWindowStyle);
        }

        if (showPopup)
        {
            GUI.DrawTexture(popupRect, popupTex);
            GUI.Label(labelRect, (elementsNamesDictionary["Rewrited"] as string), textStyleSmall);
            // The button sits below the popup at MainPlay's offsets. Pressing it hides the popup
            // for the rest of the scene.
            if (GUI.Button(new Rect(popupRect.x + mp.okButtonOffset, popupRect.y + popupRect.height + mp.buttonVerticalOffset, width, height), elementsNamesDictionary["ButtonOk"] as string, buttonStyle))
            {
                showPopup = false;
            }
        }
    }

    #endregion
}
