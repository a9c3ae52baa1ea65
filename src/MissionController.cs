/*
 * Builds the mission map screen. It restarts the menu music at its last saved position and gives
 * each child MapMission a status from the active player's finished levels. It also loads level
 * description text from an XML file and opens an intro dialog at certain progress points. Update
 * keeps saving the music position so the next Start can resume from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public class MissionController : MonoBehaviour
{
	//3 stars level
	public int silverScore;
	public int goldScore;

	public Texture2D textureBox;
    public Texture2D textureButton;    
    public	GUIStyle		styleText;
	public	GUIStyle		styleButton;  
	public	GUIStyle		stylePlayButton;


  
    public string fileWithLevelDescriptions;
    /// <summary>
    /// The index is each description's number attribute, so only numbers 0 to 60 fit; any other
    /// number throws in ReadDescriptions.
    /// </summary>
    private string[] levelDescriptions = new string[61];
    public int mapMissionShowing;

    public AudioClip menuAudioClip;
    private AudioSource menuAudioSource;

	public Material missionCurrentMat;
	public Material missionGoldMat;
	public Material missionSilverMat;
	public Material missionBronzeMat;
	public Material highlightAlternateMat;
	
	public Vector2 boxSize;
	
	public string levelPrefix = "Level_";
	
    List<MapMission> missions = new List<MapMission>();
    public string[] LevelDiscriptions
    {
        get
        {
            return levelDescriptions;
        }
    }
	void Start()
	{
        Time.timeScale = 1f;

        menuAudioSource = BaseAudioSystem.Instance.GetAudioSourceStructByClip(menuAudioClip).Source;
        // The start position is saved before Restart and written back after it, so the music
        // resumes where Update last recorded it.
        float startPosBackup = BaseAudioSystem.Instance.mainMenuMusicStartPos;
        startPosBackup = BaseAudioSystem.Instance.mainMenuMusicStartPos;
        BaseAudioSystem.Instance.Restart();
        BaseAudioSystem.Instance.mainMenuMusicStartPos = startPosBackup;
        BaseAudioSystem.Instance.PlayMusic(menuAudioClip, true, 0, BaseGameSettings.Instance.VolumeMusic, false, startPosBackup);
		
		// Missions follow child order in the hierarchy, and that order is matched index by index
		// to the player's Levels list.
		for (int cur = 0; cur < transform.childCount; cur++)
		{
			missions.Add(transform.GetChild(cur).gameObject.GetComponent(typeof(MapMission)) as MapMission);
		}
		
		BasePlayer.Player curPlayer = BasePlayer.Instance.ActivePlayer;
		
		for (int cur = 0; cur < missions.Count; cur++)
		{
			// Example: with three finished levels, missions 0 to 2 get their award and mission 2
			// is marked just finished. Mission 3 becomes current and the rest are closed. A level
			// without a listed award leaves its mission's status untouched.
			if (cur < curPlayer.Levels.Count)
			{
				switch (curPlayer.Levels[cur].levelAward)
				{
				    case BaseLevel.LevelAward.gold:
                        missions[cur].SetStatus(MapMission.MissionStatus.gold);
					    break;
				    case BaseLevel.LevelAward.silver:
					    missions[cur].SetStatus(MapMission.MissionStatus.silver);
					    break;
				    case BaseLevel.LevelAward.bronze:
					    missions[cur].SetStatus(MapMission.MissionStatus.bronze);
					    break;
				    default:
					
					    break;
				}
				
				if (cur == curPlayer.Levels.Count - 1)
				{
					missions[cur].JustFinished();
				}
			}
			else if (cur == curPlayer.Levels.Count && cur < 55)
			{
				// The next unplayed mission opens only below index 55; from there on every mission
				// stays closed.
				missions[cur].SetStatus(MapMission.MissionStatus.current);
			}
			else
			{
				missions[cur].SetStatus(MapMission.MissionStatus.closed);
			}
			
		}
		
        ReadDescriptions();
		
		
		GameObject camera = GameObject.Find("camera");
		Dialog dialog = camera.GetComponent(typeof(Dialog)) as Dialog;
		dialog.InitDialogs(fileWithLevelDescriptions, 0);
		// Dialogs 0, 1 and 2 appear at 0, 1 and 3 finished levels respectively; other counts show
		// no dialog.
		if (curPlayer.Levels.Count == 0)
		{
			dialog.ShowDialog(0, true);
		}
		else if (curPlayer.Levels.Count == 1)
		{
			dialog.ShowDialog(1, true);
		}
		else if (curPlayer.Levels.Count == 3)
		{
			dialog.ShowDialog(2, true);
		}
	}

	void Update()
	{
		if (menuAudioSource == null)
		{
			menuAudioSource = BaseAudioSystem.Instance.GetAudioSourceStructByClip(menuAudioClip).Source;
		}
		else
		{
		  // Saved every frame, so leaving the scene at any moment keeps the current playback time.
		  BaseAudioSystem.Instance.mainMenuMusicStartPos = menuAudioSource.time;
		}
	}

	void OnApplicationFocus(bool focus) 
	{
		if (focus)
		{
			AudioListener.pause = false;
			AudioListener.volume = 1f;
		}
		else
		{
			// Losing focus both pauses and mutes all audio; regaining focus restores full volume.
			AudioListener.pause = true;
			AudioListener.volume = 0f;
		}
	}
	
    private void ReadDescriptions()
    {
        using XmlTextReader textReader = new XmlTextReader(fileWithLevelDescriptions);
        // A null resolver keeps the reader from loading external resources that the file
        // references.
        textReader.XmlResolver = null;
        if (textReader.ReadToFollowing("levelDescriptions"))
        {
            string number = null;
            while (textReader.Read())
            {
                switch (textReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The element's number is kept until its text node arrives. Text seen
                        // before any number goes to index 0, because Convert.ToInt32 of a null
                        // string returns 0.
                        number = textReader.GetAttribute("number");
                        break;
                    case XmlNodeType.Text:
                        levelDescriptions[Convert.ToInt32(number)] = textReader.Value;
                        break;
                    case XmlNodeType.EndElement:
                        if (textReader.Name == "levelDescriptions")
                        {
                            // Reading stops at the closing levelDescriptions tag; reaching end of
                            // file without it logs an error instead.
                            return;
                        }
                        break;
                }
            }
            Debug.LogError("unexpected EoF while reading descriptions");
        }
        else
        {
            Debug.LogError("can't find levels descriptions");
        }
    }
}
