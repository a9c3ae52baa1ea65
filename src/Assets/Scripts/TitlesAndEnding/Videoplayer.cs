/*
 * Plays cutscene video with timed subtitles, then loads the user selection level, or TitlesScene
 * when videosceneID is "ending". Awake finds the first .ogg or .ogv file under video/ and starts a
 * WWW download. Update appends the finished movie and its audio track to scenes and audio, waits
 * until both are ready, and then plays the scenes in order, each with the audio clip at the same
 * index. Subtitle lines read from XML are shown inside time windows from subsTimings. Playback and
 * drawing both wait until the resolution is marked correct.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;
using UnityEngine;

public class Videoplayer : MonoBehaviour {
	private AudioSource source;
	public List<MovieTexture> scenes;
	public List<AudioClip> audio;
	
	/// <summary>
	/// Number of scenes started; the scene on screen is scenes[counter - 1].
	/// </summary>
	private int counter = 0;
	/// <summary>
	/// Each entry holds a start time (x) and end time (y) in seconds for the subtitle line at the
	/// same index in subsTexts.
	/// </summary>
	public List<Vector2> subsTimings;
	private int subsTimingsCounter = 0;		
	private float timer = 0f;
	public float labelLeft;
	public float labelTop;
	public float labelHeight;
	public float labelWidth;
	private bool showLine;
	private List<string> subsTexts;
	public string fileName;
	public string videosceneID;
	public GUIStyle textStyle;
	
	private bool _startVideo = false;// flag to start playing video
	private bool _isVideoLoaded = false;// flag to check if video is loaded
	private WWW _www;// load video from www
	string _dir;//stores directory path if it is an executable
	List<string> _fileExt = new List<string>{"ogg","ogv"};//allowed file extension
	private List<string> _files = new List<string>();
	
	#region Dialogs' text vars
	
	System.Collections.Hashtable dictionary;
	private GUIStyle style = new GUIStyle();
	private GUIStyle shadowStyle;
	/// <summary>
	/// The button. Is it visible or not.
	/// </summary>
	bool button = true;
	
	#endregion
	
	//---------------------
	// Methods
	//---------------------
	
	/// <summary>
	/// if it is a stand alone application, it will try to get
	///  the video file from executable directory.
	/// </summary>
	void Awake()
	{
		if (!Application.isEditor)
		{
			//set directory to executable directory
			DirectoryInfo execDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).Parent.Parent;
			_dir = execDir.ToString();
			Directory.SetCurrentDirectory(_dir);
		}
		
		Time.timeScale = 1;
		this.source = gameObject.AddComponent<AudioSource>();
		Screen.showCursor = false;
		// GetSubs filters by videosceneID, so that field must be set before Awake runs.
		subsTexts = GetSubs(fileName);
		
		textStyle.wordWrap = true;
		style.wordWrap = true;
		style.normal.textColor = Color.white;
		dictionary = CommonActs.ReadMenuElementsNames("dialogStructure.xml");
		textStyle.alignment = TextAnchor.MiddleCenter;
		try
		{
			//get a list of all videos from video folder
			string curDir = Application.dataPath + "/../";
			foreach (string ext in _fileExt)
			{
				// Extensions are searched in list order, so any .ogg file comes before .ogv files
				// and _files[0] is the one that plays.
				_files.AddRange(System.IO.Directory.GetFiles("video/", "*." + ext));
			}
			Debug.Log("getting video file");
			string videoFile = "file://" + curDir + _files[0];
			Debug.Log("video file is: "+videoFile);
			//load video from www ex: "ogg, ogv"
			_www = new WWW(videoFile);
			
			//shadow of the subtitles for better readability
			shadowStyle = new GUIStyle(textStyle);
			shadowStyle.normal.textColor = Color.black;
		}
		catch 
		{
			Debug.Log("No video files were found.");
			enabled = false;
			Application.LoadLevel(Application.loadedLevel + 1);
		}
	}
	
	void OnGUI()
	{
		if (BaseGameSettings.Instance.resolutionIsCorrect)
		{
			if (_startVideo)
			{
				if (counter > 0)
				{
					GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), scenes[counter-1], ScaleMode.ScaleToFit);
				}
				if (showLine)
				{
					// The black copy is drawn first, one pixel down and to the right, so the white
					// line sits on a shadow.
					GUI.Label(new Rect(Screen.width * labelLeft + 1f, Screen.height * labelTop + 1f, 
					                   Screen.width * labelWidth, Screen.height * labelHeight), 
					          subsTexts[subsTimingsCounter], shadowStyle);
					GUI.Label(new Rect(Screen.width * labelLeft, Screen.height * labelTop, 
					                   Screen.width * labelWidth, Screen.height * labelHeight),  
					          subsTexts[subsTimingsCounter], textStyle);
				}
				
				// In portrait orientation, a centred box half the screen wide warns using text
				// from the dialog dictionary. Clicking OK sets button to false, so the warning
				// does not return.
				if (Screen.width < Screen.height && button)
				{
					style.fixedWidth = Screen.width / 2;				
					dictionary = CommonActs.ReadMenuElementsNames("dialogStructure.xml");
					Rect backRect = new Rect(Screen.width / 2 - Screen.width / 4, 
					                         Screen.height / 2  - Screen.height / 8, 
					                         Screen.width / 2, Screen.height / 4);
					GUI.Box(backRect, string.Empty);
					GUI.Label(backRect, dictionary["CannotWorkInThisScreenMode"] as string, style);				
					if(GUI.Button(new Rect(backRect.center.x - Screen.width / 16, backRect.yMax - Screen.height / 10,
					                       Screen.width / 8, Screen.height / 10), dictionary["ButtonOk"] as string))
					{
						button = false;
					}
				}
			}
		}
		#region playback problems
		
		if (Debug.isDebugBuild && _www.isDone && _www.error != null)
		{
			GUI.Label(new Rect(0, 0, 500, 100),_www.error + " " + _www.url);
		}
		#endregion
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
			AudioListener.pause = true;
			AudioListener.volume = 0.0f;
		}	
	}
	
	void Update()
	{
		// If the player left full screen while the settings still say full screen, the setting is
		// updated, applied and saved.
		if (!Screen.fullScreen && BaseGameSettings.Instance.FullScreen)
		{
			BaseGameSettings.Instance.FullScreen = false;
			BaseGameSettings.Instance.Apply();
			BaseGameSettings.Instance.Save();
		}
		
		if (!BaseGameSettings.Instance.FullScreen 
		    && !Screen.fullScreen
		    && !BaseGameSettings.Instance.resolutionIsCorrect)
		{
			BaseGameSettings.Instance.CorrectResolution();
		}
		if (BaseGameSettings.Instance.resolutionIsCorrect)
		{
			if (_startVideo)
			{
				// && binds tighter than ||, so this exits when the list is empty or when the next
				// slot exists but holds null.
				if (scenes.Count == 0 || scenes.Count > counter && scenes[counter] == null)
				{
					Screen.showCursor = true;
					if (videosceneID != "ending")
						Application.LoadLevel("selectingUser_zeroLevel");
					else
						Application.LoadLevel("TitlesScene");
					
				}
				
				if (counter == 0) // первая сцена
				{
					// The first scene starts as soon as it is ready. Later scenes wait until the
					// previous one has stopped.
					if (!scenes[counter].isPlaying && scenes[counter].isReadyToPlay)
					{
						scenes[counter].Play();
						this.source.clip = audio[counter];
						this.source.Play();
						this.source.volume = BaseGameSettings.Instance.VolumeMusic;
						counter++;
					}
				}
				else if (counter < scenes.Count && !scenes[counter-1].isPlaying && scenes[counter].isReadyToPlay) // последующие
				{
					scenes[counter].Play();
					this.source.clip = audio[counter];
					this.source.Play();
					this.source.volume = BaseGameSettings.Instance.VolumeMusic;

					counter++;
				}
				
				if (subsTimingsCounter < subsTimings.Count)
				{
					// For example, a window of (2, 5) shows the line from timer 2 and, at 5, hides
					// it and moves to the next window. The timer only runs while a scene plays and
					// is never reset between scenes.
					if (timer >= subsTimings[subsTimingsCounter].x)
					{
						showLine = true;
					}		
					if (timer >= subsTimings[subsTimingsCounter].y)
					{
						showLine = false;
						subsTimingsCounter++;
					}
				}
				
				if (counter > 0 && scenes[counter-1].isPlaying)
				{
					timer += Time.deltaTime;
				}			
				
				// Ends on Escape, on a click, or when the last scene has started and stopped.
				if (Input.GetKeyDown(KeyCode.Escape) || 
				    Input.GetMouseButtonDown(0) || 
				    (counter == scenes.Count && 
				 	 scenes[counter-1].isReadyToPlay && 
				 	 !scenes[counter-1].isPlaying))
				{
					Screen.showCursor = true;
					if (videosceneID != "ending")
					{ 
						Application.LoadLevel("selectingUser_zeroLevel");
					}
					else
					{
						Application.LoadLevel("TitlesScene");
					}
				}
			}
		}
		if (!_startVideo && !_isVideoLoaded && _www.isDone)
		{
			// The downloaded movie and its audio track go to the end of the lists, after any
			// entries set in the inspector.
			MovieTexture m = new MovieTexture();
			m = _www.movie;
			scenes.Add(m);
			
			AudioClip audioClip = new AudioClip();
			audioClip = m.audioClip;
			audio.Add(audioClip);
			
			_isVideoLoaded = true;
		}
		if (!_startVideo && _isVideoLoaded && scenes[0].isReadyToPlay && audio[0].isReadyToPlay)
		{
			_startVideo = true;
		}
	}
	
	public List<string> GetSubs(string file_name)
	{
		bool correctScene = false;
		List<string> subs = new List<string>();
		using XmlTextReader reader = new XmlTextReader(file_name);
		reader.XmlResolver = null;
		// Reads after the first Subs tag. A Scene element whose id equals videosceneID switches on
		// collection of text nodes, and its closing tag returns them in document order, matching
		// the subsTimings indices. Reaching the end of Subs only logs an error; reaching the end
		// of the file logs and returns null.
		if (reader.ReadToFollowing("Subs"))
		{
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
				case XmlNodeType.Element:
					if (reader.Name == "Scene" && videosceneID == reader.GetAttribute("id"))
					{
						correctScene = true;
					}	
					break;
				case XmlNodeType.Text:
					if (correctScene)
					{
						subs.Add(reader.Value);
					}
					break;
				case XmlNodeType.EndElement:
					if (reader.Name == "Scene" && correctScene)
					{
						return subs;
					}	
					else if (reader.Name == "Subs")//Если дошли до последнего элемента списка субтитров
					{
						Debug.LogError("Can't find scene with current ID");
					}	
					break;
				}
			}
			Debug.LogError("Unexpected EoF while reading subtitles");
		}
		else
		{
			Debug.LogError("can't find subtitles block in xml");
		}
		return null;
	}
}
