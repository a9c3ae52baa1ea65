/*
 * Runs the scrolling credits scene. Start restarts the menu music from the saved position and
 * reads the text from an XML file. Update moves the text up each frame, and OnGUI draws it over
 * the background textures. Pressing a key or clicking stores the current music time in
 * mainMenuMusicStartPos and loads the user selection level. The same level loads once the text has
 * scrolled fully off the top.
 */
using UnityEngine;
using System.Xml;

public class Titles : MonoBehaviour
{
	public AudioClip menuAudioClip;
	public float titlesSpeed;
	string titlesText;
	private float titlesTop = 0.9f;
	public string fileName;
	public float titlesHeightAbsolute;
	public float titlesWidthRelative;
	public float titlesLeftRelative;
	public GUIStyle style;

	public Texture2D black;
	public Texture2D label;

	// Use this for initialization
	void Start ()
	{
		Time.timeScale = 1;
		Screen.showCursor = false;
		if (menuAudioClip != null)
		{
			// The position is read before Restart and written back after it. The clip then starts
			// from that offset.
			float pos = BaseAudioSystem.Instance.mainMenuMusicStartPos;
			BaseAudioSystem.Instance.Restart();
			BaseAudioSystem.Instance.mainMenuMusicStartPos = pos;
			BaseAudioSystem.Instance.mainMenuMusicStartPos = pos;
			BaseAudioSystem.Instance.PlayMusic(menuAudioClip, true, 0, 
			                                   BaseGameSettings.Instance.VolumeMusic, 
			                                   false, pos);
		}
		titlesText = GetTitles(fileName);
	}

	void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			AudioListener.pause = false;
			AudioListener.volume = 1.0f;
		}
		else
		{
			// Losing focus pauses and mutes all audio; regaining it resumes at full listener
			// volume.
			AudioListener.pause = true;
			AudioListener.volume = 0.0f;
		}	
	}
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape) 
		    || Input.GetMouseButtonDown(0) 
		    || Input.GetKeyDown(KeyCode.Return) 
		    || Input.GetKeyDown(KeyCode.Space))
		{
			Screen.showCursor = true;
			float pos = BaseAudioSystem.Instance.GetAudioSourceStructByClip(menuAudioClip).Source.time;
			BaseAudioSystem.Instance.mainMenuMusicStartPos = pos;
			Application.LoadLevel("selectingUser_zeroLevel");
		}
		
		// titlesTop is the label's top as a fraction of screen height. For example, starting from
		// 0.9 at speed 0.05 on a 1080-pixel screen with a 540-pixel label, the scene ends when
		// titlesTop reaches -0.5, after 28 seconds.
		titlesTop -= titlesSpeed * Time.deltaTime;
		if (titlesTop * Screen.height + titlesHeightAbsolute <= 0)
		{
			Screen.showCursor = true;
			Application.LoadLevel("selectingUser_zeroLevel");
		}
	}

	void OnGUI()
	{
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), label, ScaleMode.ScaleAndCrop);
		// The black texture is drawn over the label texture, and the text is drawn last so it sits
		// on top.
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), black);
		GUI.Label(new Rect(titlesLeftRelative * Screen.width, titlesTop * Screen.height, 
		                   titlesWidthRelative * Screen.width, titlesHeightAbsolute),
		          titlesText, style);
	}

	public string GetTitles(string file_name)
	{
		using XmlTextReader reader = new XmlTextReader(file_name);
		// With no resolver, the reader does not fetch external resources.
		reader.XmlResolver = null;
		if (reader.ReadToFollowing("Titles"))
		{
			// Returns the first text node after the opening Titles tag. It returns null and logs
			// an error if there is no such tag or no text.
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
				case XmlNodeType.Text:
					return reader.Value;
				}
			}
			Debug.LogError("Unexpected EoF while reading titles");
		}
		else
		{
			Debug.LogError("can't find titles block in xml");
		}
		return null;
	}
}
