/*
 * Lazily created singleton for the audio volumes and screen options. On first access the
 * constructor reads them from PlayerPrefs as strings, falling back to defaults, and applies the
 * screen options. Save writes them back the same way. The volume setters push each change to
 * BaseAudioSystem at once.
 */
using System.Globalization;
using UnityEngine;

public class BaseGameSettings
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    private static BaseGameSettings instance;

    /// <summary>
    /// The first access runs the constructor, which reads PlayerPrefs and sets Screen options.
    /// </summary>
    public static BaseGameSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BaseGameSettings();
            }
            return instance;
        }
    }

    private float volumeMusic;
    private float volumeSound;

    // Set live from the settings sliders: the sounds playing follow at once (in a level LevelManager's frames do too).
    public float VolumeMusic
    {
        get { return volumeMusic; }
        set { volumeMusic = value; BaseAudioSystem.Instance.Update(); }
    }

    public float VolumeSound
    {
        get { return volumeSound; }
        set { volumeSound = value; BaseAudioSystem.Instance.Update(); }
    }

    public bool FullScreen;
    public bool InGameCursor;
    public bool resolutionIsCorrect;

    private BaseGameSettings()
    {
        volumeMusic = GetFloat("VolumeMusic", 1f);
        volumeSound = GetFloat("VolumeSound", 1f);
        FullScreen = GetBool("FullScreen", true);
        InGameCursor = GetBool("InGameCursor", true);
        Apply();
    }

    private static float GetFloat(string key, float defaultValue)
    {
        float value;
        // A missing key gives an empty string, which fails to parse, so the default is used; a
        // value written with a comma decimal also falls back.
        return float.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
            ? value : defaultValue;
    }

    private static bool GetBool(string key, bool defaultValue)
    {
        bool value;
        return bool.TryParse(PlayerPrefs.GetString(key, string.Empty), out value) ? value : defaultValue;
    }

    // A full screen fits the video; a window has to be brought to a size it can play in (CorrectResolution).
    public void Apply()
    {
        Screen.fullScreen = FullScreen;
        Screen.showCursor = !InGameCursor;
        // A windowed start leaves resolutionIsCorrect false until CorrectResolution is called.
        resolutionIsCorrect = FullScreen;
    }

    public void Save()
    {
        // "R" with the invariant culture round-trips the float exactly through GetFloat.
        PlayerPrefs.SetString("VolumeMusic", VolumeMusic.ToString("R", CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("VolumeSound", VolumeSound.ToString("R", CultureInfo.InvariantCulture));
        // bool.ToString writes "True" or "False", which bool.TryParse reads back.
        PlayerPrefs.SetString("FullScreen", FullScreen.ToString());
        PlayerPrefs.SetString("InGameCursor", InGameCursor.ToString());
        PlayerPrefs.Save();
    }

    public void CorrectResolution()
    {
        resolutionIsCorrect = true;
    }

    public RECT GetGameWindowRect()
    {
        // left and top stay 0, so the rect spans the whole screen from the origin.
        RECT rect = new RECT();
        rect.right = Screen.width;
        rect.bottom = Screen.height;
        return rect;
    }
}
