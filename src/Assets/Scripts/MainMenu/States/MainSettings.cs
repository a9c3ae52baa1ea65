/*
 * Runs the settings screen: it fits a title label into a screen-scaled box, toggles full-screen
 * and cursor flags from button clicks, passes slider drags to the sound and music volumes, and
 * shows checkbox state through layers. Becoming visible snapshots the current settings so Cancel
 * can restore them, OK commits full-screen, and becoming invisible saves the settings. Buttons,
 * checkboxes and sliders are told apart only by substrings of their object names.
 */
using UnityEngine;

public class MainSettings : IMainMenu
{
    public float textHeight;
    public float textWidth;
    public float localPaddingVert;
    public float localPaddingHor;
    private string text;

    private MainMenu mm;
    private GUIStyle style;

    public GUIStyle titleStyle;
    public GameObject[] sliderObjects;
    public GameObject[] checkBoxes;
    private bool _fullScreen;
    private bool _cursor;

    private bool _cursorBefore;
    private float _soundBefore;
    private float _musicBefore;

    public GameObject plane;

    void OnGUI()
    {
        style.fontSize = Mathf.RoundToInt(mm.textStyleSmall.fontSize * 1.5f);
        var center = new GameObjectToScreenPoint(this.gameObject).Rectangle.center;
        // Size scales from a 768x1024 reference; e.g. textWidth 300 on a 1536-pixel-wide screen
        // gives 600.
        var rect = new Rect(
            center.x,
            center.y,
            textWidth * (Screen.width / 768f),
            textHeight * (Screen.height / 1024f)
            );
        // Paddings are fractions of the screen, so 0.1 on an 800-pixel width shifts 80 pixels.
        rect.x += localPaddingHor * Screen.width;
        rect.y += localPaddingVert*Screen.height;
        if (mm != null && text != null && gameObject.layer == 0)
        {
            float height, minWidth, maxWidth;

            var gc = new GUIContent(text);

            // Growing one point per frame before shrinking until the text fits lets the font climb
            // back after the box grows.
            titleStyle.fontSize += 1;
            titleStyle.CalcMinMaxWidth(gc, out minWidth, out maxWidth);
            height = titleStyle.CalcHeight(gc, rect.width);
            while (height > rect.height || maxWidth > rect.width)
            {
                titleStyle.fontSize -= 1;
                titleStyle.CalcMinMaxWidth(gc, out minWidth, out maxWidth);
                height = titleStyle.CalcHeight(gc, maxWidth);
            }
            GUI.Label(rect, text, titleStyle);
        }

    }

    public override void OnButtonClick(object sender, ButtonBehaviour.eButtonTag tag)
    {
        base.OnButtonClick(sender, tag);
        if (tag == ButtonBehaviour.eButtonTag.SettingsMenu)
        {
            var button = (GameObject)sender;
            if (button.name.ToLower().Contains("fullscreen"))
            {
                _fullScreen = !_fullScreen;
                Debug.Log("Fullscreen " + _fullScreen);
            }
            else if (button.name.ToLower().Contains("cursor"))
            {
                _cursor = !_cursor;
                Debug.Log("_cursor " + _cursor);
            }
            else if (button.name.ToLower().Contains("ok"))
            {
                BaseGameSettings.Instance.FullScreen = _fullScreen;
                // Apply runs only when the screen mode actually changes.
                if(Screen.fullScreen != _fullScreen) {
                    BaseGameSettings.Instance.Apply();                
                }
                mm.ShowEmptyGround();
				mm.OnQuitSettings();
				return;
            }
            else if (button.name.ToLower().Contains("cancel"))
            {
                // Restores the snapshot from OnBecameVisible; full-screen needs no restore because
                // only OK writes it to settings.
                BaseGameSettings.Instance.VolumeSound = _soundBefore;
				BaseGameSettings.Instance.VolumeMusic = _musicBefore;
                BaseGameSettings.Instance.InGameCursor = _cursor = _cursorBefore;
                mm.ShowEmptyGround();
                return;
            }
        }
        // Toggled flags reach the checkboxes, and the cursor flag reaches settings, only through
        // this refresh.
        UpdateGUI();
    }

    public override void Start()
    {
        base.Start();
        foreach (var gameObject in sliderObjects)
        {
            var sb = (SliderBehaviour)gameObject.GetComponent(typeof(SliderBehaviour));
            sb.OnSliderDrag += OnSliderDrag;
        }
        mm = FindObjectOfType(typeof (MainMenu)) as MainMenu;
        if (mm != null)
        {
            // The title is looked up by this object's name; an entry that is not a string gives
            // null, and OnGUI then draws nothing.
            text = mm.elementsNamesDictionary[gameObject.name] as string;
            style = new GUIStyle(mm.textStyleSmall);
        }
        titleStyle = new GUIStyle(style);
        titleStyle.alignment = TextAnchor.MiddleCenter;
        _cursor = BaseGameSettings.Instance.InGameCursor;
    }

    public void OnBecameInvisible()
    {
        // Saving here keeps the slider volumes too, since drags write them to settings at once.
        BaseGameSettings.Instance.Save();
        plane.layer = 8;
    }
    public void OnBecameVisible()
    {
        plane.layer = 0;
        _fullScreen = BaseGameSettings.Instance.FullScreen;
        // Snapshot taken on every showing, so Cancel undoes only changes made during this visit.
        _cursor = _cursorBefore = BaseGameSettings.Instance.InGameCursor;
		_soundBefore = BaseGameSettings.Instance.VolumeSound;
		_musicBefore = BaseGameSettings.Instance.VolumeMusic;
        UpdateGUI();
    }

    public void OnSliderDrag(object sender, float percentage)
    {
        
        var s = (GameObject)sender;
        // Matching is case-sensitive here, so names must contain "Sound" or "Music" exactly.
        if (s.name.Contains("Sound"))
        {
            BaseGameSettings.Instance.VolumeSound = percentage;
        }
        else if (s.name.Contains("Music"))
        {
            BaseGameSettings.Instance.VolumeMusic = percentage;
        }
    }

    private void UpdateGUI()
    {
        foreach (var g in checkBoxes)
        {
            var i = 0;
            if (g.name.ToLower().Contains("fullscreen"))
            {
                // Layer 0 is used when the flag is on, 8 when it is off.
                i = _fullScreen ? 0 : 8;
            }
            else if (g.name.ToLower().Contains("cursor"))
            {
                i = _cursor ? 0 : 8;
                // The cursor flag goes straight to settings, so a toggle takes effect before OK is
                // pressed.
                BaseGameSettings.Instance.InGameCursor = _cursor;
            }
            // A checkbox matching neither name goes to layer 0.
            CommonActs.SetLayerRecursively(g, i);
        }
        foreach (var g in sliderObjects)
        {
            var sb = (SliderBehaviour)g.GetComponent(typeof(SliderBehaviour));
            // Sliders are set from the stored volumes, so reopening shows the saved or restored
            // values.
            if (g.name.ToLower().Contains("sound"))
            {
                sb.SetPercentage(BaseGameSettings.Instance.VolumeSound);
            }
            else if (g.name.ToLower().Contains("music"))
            {
                sb.SetPercentage(BaseGameSettings.Instance.VolumeMusic);
            }
        }
    }
}
