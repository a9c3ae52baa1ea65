/*
 * Draws a text label over a clickable scene object and swaps the object's texture on hover, press
 * and release. Start chooses how the label rectangle is computed and where the text and style come
 * from: MainMenu when one exists, the in-game Interface when a mission controller, LevelManager or
 * TrophysController is found, otherwise the Interface with a rectangle in the parent's lower-right
 * corner. Update recomputes the rectangle and rescales the font when the screen size changes. On
 * other frames it shrinks the font until the text fits, then gives every MainMenu main button the
 * same smallest size. A press raises the static event and then the instance event with ButtonTag,
 * at most once until release.
 */
using UnityEngine;

// behaviour of main menu buttons
public class ButtonBehaviour : MonoBehaviour 
{
    /// <summary>
    /// The sender is the button's GameObject, as passed in OnMouseDown.
    /// </summary>
    public delegate void OnButtonClickHandler(object sender, eButtonTag tag);
    /// <summary>
    /// Raised by every button. MainMenu subscribes in Start and unsubscribes in OnDestroy.
    /// </summary>
    public static event OnButtonClickHandler OnStaticButtonClick;
    /// <summary>
    /// Per-button event, subscribed by IMainMenu for the objects in its buttonObserver array.
    /// </summary>
    public event OnButtonClickHandler OnButtonClick;

    delegate Rect ReturnRect();

	public Texture DefaultTexture;
    public Texture MouseEnterTexture;
    public Texture MouseDownTexture;
    public Texture MouseUpTexture;
    public eButtonTag ButtonTag;

    private string text;
    /// <summary>
    /// Base font size saved at the end of Start. A resize scales from this value rather than the
    /// current size, so repeated resizes do not compound.
    /// </summary>
    private int fontSize = 0;
  	public bool smallButton = false;
     
    public GUIStyle style = new GUIStyle();
    /// <summary>
    /// Read only by ReturnThisScaledRect. A zero on either axis leaves the rectangle unscaled.
    /// </summary>
    public Vector2 rectangleScale;
    /// <summary>
    /// Set once in Start. It is called again by Update whenever the screen size changes.
    /// </summary>
    private ReturnRect rectReturn;
    private Rect rect;
    private Vector2 screeenSize;

    private LevelManager manager;
    MainMenu mm;
    Interface inter;
    /// <summary>
    /// Cleared on press and set on release, so holding the button raises the events only once.
    /// </summary>
    private bool isMouseUp = true;


    private void Start()
    {
        // Applies DefaultTexture at startup, when one is assigned.
        OnMouseExit();
        mm  = FindObjectOfType(typeof(MainMenu)) as MainMenu;
        GameObject missionController = GameObject.Find("missionController");
        LevelManager lManager = transform.root.GetComponent<LevelManager>();
        TrophysController tcontroller = transform.root.GetComponentInChildren<TrophysController>();
               
        if (mm != null)
        {
            rectReturn += new ReturnRect(this.ReturnThisScaledRect);
            // Looked up by object name in a Hashtable, which gives null for a missing key. OnGUI
            // then draws nothing.
            text = mm.elementsNamesDictionary[gameObject.name] as string;
            if (smallButton == true)
            {
                style = new GUIStyle(mm.textStyleSmall);
            }
            else
            {
                style = new GUIStyle(mm.textStyle);
            }
        }
        else if (missionController != null || lManager != null || tcontroller != null)
        {
            rectReturn += new ReturnRect(this.ReturnThisRect);
            inter = FindObjectOfType(typeof(Interface)) as Interface;
            if (inter == null)
            {
                Debug.LogError(("Can't find interface in " + gameObject.name));
            }
            else
            {
                style = new GUIStyle(inter.InGameMenuVars.labelsStyle);
                style.alignment = TextAnchor.MiddleCenter;
                text = inter.dictionary[gameObject.name] as string;
            }
            if(text == null)
            {  
                Debug.LogWarning("null text");
                    }
        }
        else
        {   
            // popup buttons
            rectReturn += new ReturnRect(this.ReturnParentRect);
            // Popup buttons take their style and text from the Interface but keep the style's own
            // alignment.
            Interface parentInter = FindObjectOfType(typeof(Interface)) as Interface;
            if (parentInter == null)
            {
                Debug.LogError(("Can't find interface in " + gameObject.name));
            }
            else
            {
                style = new GUIStyle(parentInter.InGameMenuVars.labelsStyle);
                text = parentInter.dictionary[gameObject.name] as string;
            }
        }

        // Applied after the branches above, so an object named "Menu" always uses the dialog's
        // missionStyle, centred.
        if (gameObject.name == "Menu")
        {
            style = new GUIStyle(CommonActs.GetManager(this).dialog.missionStyle);
            style.alignment = TextAnchor.MiddleCenter;
        }

        manager = CommonActs.GetManager(this);
        screeenSize.x = Screen.width;
        screeenSize.y = Screen.height;
        // The rectangle is computed here and fontSize is read from the final style, so both
        // reflect whichever branch ran.
        rect = rectReturn();
        fontSize = style.fontSize;
    }

    private Rect ReturnThisRect()
    {
        return new GameObjectToScreenPoint(gameObject,0,false).Rectangle;
    }

    Rect ReturnParentRect()
    {
        Rect parentRect = new GameObjectToScreenPoint(transform.parent.gameObject,0,false).Rectangle;

        Vector2 parentMax = new Vector2(parentRect.xMax,parentRect.yMax);

        float width, height;

        // A parent rectangle of 400x300 spanning x 100–500 and y 50–350 gives width 200 and height
        // 54. The result is then x = 500-200-17 = 283 and y = 350-54-25 = 271, which anchors it to
        // the lower-right corner.
        height = 0.18f * parentRect.height;
        width = 0.5f * parentRect.width;

        Vector2 offset = new Vector2(17,25);

        return new Rect(parentMax.x - width - offset.x, parentMax.y - height - offset.y , width, height);
    }

    private Rect ReturnThisScaledRect()
    {
        Rect originalRect = new GameObjectToScreenPoint(gameObject,0,false).Rectangle;
        if (rectangleScale.x == 0 || rectangleScale.y == 0)
        {
            return originalRect;
        }
        // Shrinks the rectangle around its centre. With x 100, width 200 and scale 0.8, the width
        // becomes 160 and x = 100 + (200-160)/2 = 120.
        return new Rect(originalRect.xMin + (originalRect.width - originalRect.width * rectangleScale.x) / 2, originalRect.yMin + (originalRect.height - originalRect.height * rectangleScale.y) / 2,
            originalRect.width * rectangleScale.x,
                originalRect.height * rectangleScale.y);
    }

    // OnGUI string rendering
    private void OnGUI()
    {
        // Higher depth draws behind lower depth, so MainLeave's popup at depth 0 covers these
        // labels.
        GUI.depth = 3;
        // HidePages moves hidden pages to layer 8, so only labels on visible layer 0 are drawn.
        if (text != null && this.gameObject.layer == 0)
        {
            GUI.Label(rect, text, style);
        }
    }
    
    // Check Screen sizes
    private void Update()
    {
        bool sizeIsChanged = false;
        bool resized = false;
        if (screeenSize.x != Screen.width || screeenSize.y != Screen.height)
        {
            rect = rectReturn();
            screeenSize.x = Screen.width;
            screeenSize.y = Screen.height;
            // Font size scales with a 768-pixel reference height. A base of 20 at a pixel height
            // of 1080 gives round(28.125) = 28.
            style.fontSize = Mathf.RoundToInt(fontSize * ((float)Camera.mainCamera.pixelHeight / (float)768));
            resized = true;
        }
        float MinSize;
        float MaxSize;
        GUIContent content = new GUIContent();
        content.text = text;
        style.CalcMinMaxWidth(content, out MinSize, out MaxSize);
        // The shrink loop is skipped on the resize frame. It runs on the next frame against the
        // new rectangle. It stops once the text fits or the size has dropped to 0.
        if (!resized)
        {
            while(MaxSize > rect.width && style.fontSize >= 1)
            {
                style.fontSize--;
                sizeIsChanged = true;
                style.CalcMinMaxWidth(content, out MinSize, out MaxSize);
            }

        }
	
        // Only a frame that actually shrank this button makes the main buttons share one font
        // size.
        if (sizeIsChanged && !resized && mm != null)
        {
            if (mm.mainButtons.Contains(this.gameObject))
            {
                SetMinSizeFont(mm.mainButtons);
            }
        }

    }

    private void SetMinSizeFont(System.Collections.Generic.List<GameObject> buttonsGO)
    {
        // Starts the minimum search from a large sentinel. Every object in the list is assumed to
        // carry a ButtonBehaviour, which holds for MainMenu.mainButtons.
        int minFontSize = 100000;
        System.Collections.Generic.List<ButtonBehaviour> bbList = new System.Collections.Generic.List<ButtonBehaviour>();

        foreach (GameObject g in buttonsGO)
        {
            ButtonBehaviour bb = g.GetComponent<ButtonBehaviour>();
            bbList.Add(bb);
            if (minFontSize > bb.style.fontSize)
            {
                minFontSize = bb.style.fontSize;
            }
        }
        foreach (ButtonBehaviour bb in bbList)
        {
            bb.style.fontSize = minFontSize;
        }
    }

    private void OnMouseDown()
    {
        // In the TrophyRoom scene any press loads the user-selection scene and raises no events.
        if (Application.loadedLevelName == "TrophyRoom")
        {
            Application.LoadLevel("selectingUser_zeroLevel");
            return;
        }

        // Нажата
        if (isMouseUp)
        {
            // The static event goes first, so MainMenu.HidePages runs before an IMainMenu handler
            // re-shows its own page.
            if (OnStaticButtonClick != null)
			    OnStaticButtonClick(this.gameObject, ButtonTag);

            if (OnButtonClick != null)
                OnButtonClick(this.gameObject, ButtonTag);

            if (MouseDownTexture != null)
                renderer.material.mainTexture = MouseDownTexture;

            isMouseUp = false;
        }
    }

    // Hover
    private void OnMouseEnter()
    {
        if (MouseEnterTexture != null)
            renderer.material.mainTexture = MouseEnterTexture;
    }

    // Unhover
    private void OnMouseExit()
    {
        if (DefaultTexture != null)
		    renderer.material.mainTexture = DefaultTexture;

    }

    // Отпущена
    private void OnMouseUp()
    { 
		// The click sound plays on every release.
		BaseAudioSystem.Instance.PlaySound( BaseAudioSystem.SoundSamples.MenuClick, true, false);
		
        // MouseUpTexture is preferred, with DefaultTexture as the fallback.
        if (MouseUpTexture != null)
            renderer.material.mainTexture = MouseUpTexture;
        
        else if (DefaultTexture != null)
            renderer.material.mainTexture = DefaultTexture;
            
        isMouseUp = true;
    }

    /// <summary>
    /// MainMenu hides all pages on the MainMenu tag, and MainMaterials loads TitlesScene on it.
    /// </summary>
    public enum eButtonTag
    {
        MainMenu,
        SettingsMenu,
        PlayMenu,
		Empty
    }
}
