/*
 * Runs the end-of-level score screen. CalcStats is the entry point: it may grant an achievement,
 * hides the cursor, then Calc works out this run's score, saves it to the active player's record
 * and builds the overall total. Show then switches on drawing. From there, Update animates each
 * stat row from zero up to its value, one row after another, and a later mouse click skips to the
 * end. OnGUI draws the panel, medal, revealed rows, buttons and newly earned trophy icons. Update
 * and OnGUI share the stats array and statsOnScreen.
 */
using System.Collections.Generic;
using UnityEngine;

public class Statistics : MonoBehaviour
{
	/// <summary>
	/// Resources folder prefix; trophy textures are loaded from this prefix plus the trophy number.
	/// </summary>
	private const string path = "images/trophys/";

	private GameObject gameActiveObjects;
	
	private LevelManager manager;
	
	private Baza baza;
	
	public Texture bgImage;
	
	public Texture goldCoin;
	
	public Texture bronzeCoin;
	
	public Texture silverCoin;
	
	public GUIStyle textStyle;
	
	public GUIStyle buttonContinueStyle;
	
	public GUIStyle buttonRestartStyle;
	
	public GUIStyle labelStyle;
	
	public int pointsForGold = 10000;
	
	public int pointrsforSilver = 8000;
	
	public float timeToLerpEachState = 2.0f;
	
	public float padding = 10.0f;
	
	public float medalsVPadding = 205.0f;
	
	public float medalsHPadding = 345.17f;
	
	public float medalsHOffset = 110.6f;
	
	public float scoresVPadding = 132.0f;
	
	public float scoresOffset = 70.0f;
	
	public float scoresHPadding = 132.0f;
	
	/// <summary>
	/// Number of rows OnGUI draws, and one more than the index of the row Update is animating.
	/// Update reads stats[statsOnScreen - 1], so it must be at least 1 once showAll is set, which
	/// Show does.
	/// </summary>
	private int statsOnScreen;
	
	public float buttonsHPadding;
	
	public float buttonsOffset = 100.0f;
	
	public float buttonsVPadding = 200.0f;
	
	/// <summary>
	/// X is not used; y is an offset from the vertical screen centre, and width spaces and centres
	/// the icon row.
	/// </summary>
	public Rect TrophyReactangle = new Rect(0, 428, 64, 64);
	
	/// <summary>
	/// Cache keyed by trophy number, so each trophy texture is loaded at most once across OnGUI
	/// calls.
	/// </summary>
	public Dictionary<string, Texture> TrophyLoadedTextures = new Dictionary<string, Texture>();
	
	private bool showAll;
	
	private	float buildings;
	
	private float time;
	
	public float goalTimePoints = 60.0f;
	
	private	struct stat
	{
		private string name;
		
		private	float val;
		
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		
		public float Value
		{
			get { return this.val; }
			set { this.val = value; }
		}
		
		
	}
	
	/// <summary>
	/// Index 0 is this level's score and index 1 the overall total; each Name is also the key for
	/// its label in menuTextsDictionary.
	/// </summary>
	private stat[] stats = new stat[2];
	
	private GameObject Blackout;
	
	/// <summary>
	/// Final value of the row being animated; the row's own Value holds the in-between figure.
	/// </summary>
	private	float _val;
	
	private bool end;
	
	/// <summary>
	/// True when the next Update must capture the current row's value into _val and reset it to
	/// zero.
	/// </summary>
	private bool _new = true;
	
	/// <summary>
	/// The first mouse press after the screen opens is only consumed; a later press is needed to
	/// skip the animation.
	/// </summary>
	private bool firstClick = true;
	
	void Start()
	{
		stats[0].Name = "LevelScore";
		stats[0].Value = 0;
		
		stats[1].Name = "Overall";
		stats[1].Value = 0;
		
		
		// The Baza reached through the LevelManager supplies the container whose children Calc
		// scans for houses.
		manager = GetComponent<LevelManager>();
		
		if (manager != null) {
			if (manager.BazaGO != null) {
				baza = manager.BazaGO.GetComponent<Baza>();
			}
		}
		
		if (baza != null) {
			gameActiveObjects = baza.wpContGO;
		}
		
		
		statsOnScreen = 0;
		
		
		if ((bgImage == null) || (goldCoin == null) || (silverCoin == null) || (bronzeCoin == null)) {
			Debug.LogWarning("texture not attached to stats");
			// If any texture is missing the component removes itself, so OnGUI never runs.
			Destroy(this);
		}
		
		// Found by object name; Show dims it behind the panel.
		Blackout = GameObject.Find("Rain");
	
	}
	
	public void CalcStats()
	{
		
		int trophyCount = 0;
		foreach(bool b in BasePlayer.Instance.ActivePlayer.trophys) {
			if ( b ) {
				trophyCount++;
			}
		}
		
		// Only an exact count of 19 true entries grants the achievement.
		if ( trophyCount == 19 ) {
			BasePlayer.Player player = BasePlayer.Instance.ActivePlayer;
			player.GetAchivment(19);
		}
		
		if (manager != null) {
			if (manager.cursor != null) {
				manager.cursor.cursorType = Cursor.CursorTypes.none;
			}
		}
			
		// Calc must come first, because Show starts the animation of the values Calc fills in.
		Calc();
		Show();
	}
	
	private void Calc()
	{	
		
		BasePlayer.Player player = BasePlayer.Instance.ActivePlayer;
		
		
		// Overall adds the stored points of every other level. The current scene is skipped by
		// name, so its old score is not added on top of the new one.
		foreach(BaseLevel.Level level in player.Levels)
		{
			if (Application.loadedLevelName != level.Name)
			{
				stats[1].Value += level.Points;
			}
		}
		
		
		if (gameActiveObjects != null)
		{			
			
			for ( int i = 0; i < gameActiveObjects.transform.childCount; i++ ) {
				GameObject unit = gameActiveObjects.transform.GetChild(i).gameObject;
				
				House hs = unit.GetComponent<House>();
				
				if (hs != null) {
					// House points: simple 1, electricity or water upgraded 2, fully upgraded 4;
					// other states give 0.
					if (hs.status == House.HouseStates.simple) {
						buildings ++;
					}
					
					if (hs.status == House.HouseStates.elUpgraded ||
						hs.status == House.HouseStates.waterUpgraded)
					{
						buildings += 2.0f;
					}
					
					if (hs.status == House.HouseStates.fullyUpgraded)
					{
						buildings += 4.0f;
					}
				}
			}
		}
		
		// Finishing before the goal gives the seconds left plus goalTimePoints; finishing late
		// gives a negative value. Example: goal 120 and finish 90 give 30 + 60 = 90, while finish
		// 150 gives -30.
		if (manager.levelGoalTime > manager.levelFinishTime) {
			time += manager.levelGoalTime - manager.levelFinishTime + goalTimePoints;
		} else {
			time += manager.levelGoalTime - manager.levelFinishTime;
		}
		
		
		time = Mathf.RoundToInt(time);
		
		// Example: three simple houses and one fully upgraded house give 7 points; with a time of
		// 90, the level score is 97.
		stats[0].Value = buildings + (time);
		
		// If the level's slot (levelNumber - 1) exists, it is updated only when the rounded new
		// score beats the stored points. Otherwise a new record is appended. Both paths save the
		// player.
		if (player.Levels.Count >= manager.levelNumber) {
			if (Mathf.RoundToInt(stats[0].Value) > player.Levels[manager.levelNumber - 1].Points) {
				
				BaseLevel.LevelAward award = manager.CurrentLevelAward;
				
				player.UpdateScore(manager.levelNumber - 1,
									Mathf.RoundToInt(stats[0].Value), award, manager.levelFinishTime);
				BasePlayer.Instance.Save();
			}
		} else {
			
			BaseLevel.LevelAward award = manager.CurrentLevelAward;
			
			
			BaseLevel.Level level = new BaseLevel.Level(Application.loadedLevelName,
														Mathf.RoundToInt(stats[0].Value),
														award, manager.levelFinishTime);
			
			player.AddLevel(level);
			BasePlayer.Instance.Save();
		}
		
		// The overall total includes this run's score even when it was not a new best.
		stats[1].Value += stats[0].Value;
		
	}
	
	private void Show()
	{
		
		showAll = true;
		statsOnScreen = 1;
		
		
		if (Blackout != null) {
			// Half-transparent overlay behind the panel, set through the material's _Alpha
			// property.
			Blackout.renderer.material.SetFloat("_Alpha", 0.5f);
			
			Blackout.layer = 0;
		}
	}
	
	void OnGUI()
	{
		if (showAll) {
			
			// The panel is a fixed 512x1024 area centred on screen; the offsets go negative on a
			// smaller screen.
			float constHeight = 1024.0f;
			float constWidth = 512.0f;
			
			float heightToShowOn = Screen.height / 2.0f - constHeight / 2.0f;
			float widthToShowOn = Screen.width / 2.0f - constWidth / 2.0f;
			
			
			// With padding 10: heightPad is 102.4 and widthPad is 51.2.
			float heightPad = constHeight / padding;
			float widthPad = constWidth / padding;
			
			
			
			GUI.DrawTexture(new Rect(widthToShowOn, heightToShowOn, constWidth, constHeight), bgImage);	
			
			
			// Gold is the default, so any award other than silver or bronze shows the gold medal
			// and text.
			Texture coinToShow = goldCoin;
			string scoreText = manager.menuTextsDictionary["GoldScore"] as string;
			
			if (manager.CurrentLevelAward == BaseLevel.LevelAward.silver) {
				coinToShow = silverCoin;
				scoreText = manager.menuTextsDictionary["SilverScore"] as string;
			} else if (manager.CurrentLevelAward == BaseLevel.LevelAward.bronze) {
				coinToShow = bronzeCoin;
				scoreText = manager.menuTextsDictionary["BronzeScore"] as string;
			}
			
			
			
			TextAnchor anc = textStyle.alignment;
			// These settings change the shared textStyle every frame, and the stat rows below set
			// it to MiddleCenter, so the order of these assignments decides how each label looks.
			textStyle.alignment = TextAnchor.MiddleLeft;
			textStyle.wordWrap = true;
			
			
			GUI.DrawTexture(new Rect(Screen.width / 2.0f - coinToShow.width * 1.2f,
				heightToShowOn + medalsVPadding, coinToShow.width, coinToShow.height),
				coinToShow,
				ScaleMode.ScaleToFit);
			
			
			GUI.Label(new Rect(Screen.width / 2.0f - coinToShow.width * 0.5f,
							   heightToShowOn + medalsVPadding,
							   coinToShow.width * 2.0f,
							   coinToShow.height * 0.6f),
							   scoreText, textStyle);
			
			
			textStyle.alignment = TextAnchor.MiddleCenter;
			
			GUI.Label(new Rect(widthToShowOn, Screen.height / 2 - 225, constWidth, constHeight),
								manager.menuTextsDictionary["Stats"] as string, labelStyle);
			
			
			// Only rows up to statsOnScreen are drawn, so rows appear as Update reveals them, each
			// scoresOffset lower than the last.
			for (int i = 0; i < statsOnScreen; i++) {
				
				// With padding 10: h = 512 - 102.4 = 409.6 and w = 256 - 102.4 = 153.6.
				float h = constHeight / stats.Length - heightPad;
				float w = constWidth / 2.0f - 2.0f * widthPad;
				
				GUI.Label(new Rect(widthToShowOn + widthPad * 2.5f,
								   heightToShowOn + scoresVPadding + scoresOffset * i, 
								   w, h), manager.menuTextsDictionary[stats[i].Name] as string, textStyle);
								
				GUI.Label(new Rect(widthToShowOn + scoresHPadding, 
								   heightToShowOn + scoresVPadding + scoresOffset * i,
								   w, h), Mathf.RoundToInt(stats[i].Value).ToString(), textStyle);
			}
			
			
			if (GUI.Button(new Rect(widthToShowOn + buttonsHPadding, 
				heightToShowOn + buttonsVPadding,
				buttonRestartStyle.normal.background.width,
				buttonRestartStyle.normal.background.height), manager.menuTextsDictionary["Restart"] as string, buttonRestartStyle)) {
				// New trophies are cleared before leaving the scene, so their icons are not shown
				// again.
				BasePlayer.Instance.newTrophysToShow.Clear();
				Application.LoadLevel(Application.loadedLevel);
			}
			
			
			if (GUI.Button(new Rect(widthToShowOn + buttonsHPadding + buttonsOffset, heightToShowOn + buttonsVPadding,
				                      buttonContinueStyle.normal.background.width,
									  buttonContinueStyle.normal.background.height), manager.menuTextsDictionary["Continue"] as string, buttonContinueStyle)) {
				BasePlayer.Instance.newTrophysToShow.Clear();
				// Level 55 goes to the ending video; every other level returns to the map.
				if (manager.levelNumber != 55) {
					Application.LoadLevel("Map");
				} else {
					Application.LoadLevel("endingVideoScene");
				}
			}
			
			if (BasePlayer.Instance.newTrophysToShow.Count > 0) {
				
				// Centres the icon row. Example: 3 icons 64 wide start 96 pixels left of screen
				// centre.
				float startPosX = Screen.width/2 - TrophyReactangle.width/2 * BasePlayer.Instance.newTrophysToShow.Count;
				
				for(int i=0; i < BasePlayer.Instance.newTrophysToShow.Count; i++) {
					
					// Trophy index 0 becomes key "1", so its texture loads from images/trophys/1.
					string trophyPath = string.Empty + (BasePlayer.Instance.newTrophys[i] + 1);
					
					if (!TrophyLoadedTextures.ContainsKey(trophyPath)) {
						TrophyLoadedTextures.Add(trophyPath, Resources.Load(path + trophyPath) as Texture);
					}
					
					GUI.DrawTexture(new Rect( startPosX + (TrophyReactangle.width * i), Screen.height/2 + TrophyReactangle.y, TrophyReactangle.width, TrophyReactangle.height), TrophyLoadedTextures[trophyPath]);
				}
			}
		}
	}
	
	public bool AllStatsShown
	{
		get { return this.end; }
	}
	
	void Update()
	{
		
		// Animates one row at a time until every row has reached its value or the animation is
		// skipped.
		if (showAll && (!end))
		{
			
			if ( Input.GetMouseButtonDown(0) ) {
				if (!firstClick) {
					// A row already started is snapped to its saved value. When _new is still
					// true, the row was never zeroed and already holds its final value.
					if (!_new) {
						stats[statsOnScreen - 1].Value = _val;
					}

					statsOnScreen = stats.Length;
					end = true;
					return;
				} else {
					firstClick = false;
				}
			}
			
			
			if (_new) {
				_val = stats[statsOnScreen - 1].Value;
				_new = false;
				
				stats[statsOnScreen - 1].Value = 0;
			}
			
			
			// Eases toward the target, covering a fraction deltaTime*timeToLerpEachState of the
			// remaining gap each frame. At 60 fps and 2.0, that is about 3.3% per frame.
			stats[statsOnScreen - 1].Value =
			Mathf.Lerp(stats[statsOnScreen - 1].Value, _val, Time.deltaTime * timeToLerpEachState);
			
			float value = Mathf.RoundToInt(stats[statsOnScreen - 1].Value);
			
			// A row counts as done once its rounded value equals the target, meaning it is within
			// 0.5 of it. It then moves to the next row, or sets end after the last one.
			if (value == _val)
			{
				stats[statsOnScreen - 1].Value = _val;
				
				if (statsOnScreen < stats.Length)
				{
					_new = true;
					statsOnScreen ++;
				} else {
					end = true;
				}
			}


		}
	}
}
