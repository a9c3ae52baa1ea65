/*
 * Each fact starts or restarts a scene through Game, acts as the player would with clicks, key
 * presses and GUI buttons on EngineHost, then asserts on the loaded scene name, GUI captions and
 * buttons, the LevelManager mode and Time.timeScale. Profile writes a saved player state first, so
 * a following Game.Restart loads the map, scores or trophies from it. Press and CloseDialog run a
 * frame after each button so the next check sees the GUI redrawn. Every fact checks Game.NoErrors
 * before it returns.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// The flow around a level: map, level start, pause menu, level end, ending video and titles, the debug build's keys;
// and the dialogs, missions and messages the levels show.
public class SessionTests
{
	// a saved active profile "Ann" that finished levels 1.. with these awards and points
	static BasePlayer.Player Profile(int points, params BaseLevel.LevelAward[] awards)
	{
		// The game is started so BasePlayer.Instance exists. Level i+1 takes awards[i] and every
		// level gets the same points: Profile(100, gold, silver, bronze) stores Level_1 gold,
		// Level_2 silver and Level_3 bronze.
		Game.Start();
		BasePlayer.Player player = BasePlayer.Instance.AddNewPlayer("Ann");
		for (int i = 0; i < awards.Length; i++)
			player.AddLevel(new BaseLevel.Level("Level_" + (i + 1), points, awards[i], 30));
		BasePlayer.Instance.ActivePlayer = player;
		// Saved because the callers reload with Game.Restart next; a field changed after this call
		// must be saved again, as the trophy fact does.
		BasePlayer.Instance.Save();
		return player;
	}

	/// <summary>
	/// The marker's material name tells the medal shown on a map town: missionGold, missionSilver
	/// or missionBronze.
	/// </summary>
	static string Marker(string level)
	{
		return Game.Find(level).GetComponent<MapMission>().marker.renderer.material.name;
	}

	static void Press(string caption)
	{
		// A missing button fails with its caption; the frame after the press lets the GUI redraw
		// before the caller asserts.
		Assert.True(EngineHost.PressButton(caption), "no button " + caption);
		EngineHost.RunFrame();
	}

	static void CloseDialog()
	{
		// Next is pressed until it is gone, so a dialog of any length reaches its last page, where
		// Close ends it.
		while (EngineHost.PressButton("Next")) { }
		Press("Close");
	}

	// the debug build's Ctrl+W, then the level end delay
	static void EndLevel()
	{
		// Only a level started with debug set ends on Ctrl+W; a release start ignores it, as the
		// debug fact shows.
		EngineHost.PressKey(KeyCode.LeftControl, KeyCode.W);
		// The extra half second makes sure the statistics page with Restart and Continue is up
		// when the caller presses one of them.
		EngineHost.Wait(Game.Get<AbstractLevel>().levelEndDelayTime + 0.5f);
	}

	[Fact]
	public void NewProfileSeesTheMapDialogAndOnlyTheFirstLevel()
	{
		Game.Start();
		EngineHost.Type("Bob");
		Game.Click("ButtonNewOk");
		Game.Click("ButtonOk");
		Game.Click("ButtonPlay");
		EngineHost.RunFrame();
		// A new profile's Play goes straight to the map, whose dialog then opens.
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(Shows("Welcome to the map of our lands!"));
		Press("Next");
		Assert.True(Shows("Click the first town to start repairing it."));
		Press("Close");
		// The map's dialog sits on the camera object, so that is where its playing state is read.
		Assert.False(Game.Find("camera").GetComponent<Dialog>().IsDialogPlaying);
		Assert.True(EngineHost.IsClickable(Game.Find("1")));
		// A town past the next one to play isn't disabled but absent, so Find gives null.
		Assert.Null(EngineHost.Find("2"));
		Game.NoErrors();
	}

	[Fact]
	public void MapShowsTheMedalsAndTheBoxesOfTheLevels()
	{
		Profile(100, BaseLevel.LevelAward.gold, BaseLevel.LevelAward.silver, BaseLevel.LevelAward.bronze);
		// The map reloads with the three saved levels: their medals show, town 4 is next and town
		// 5 is absent.
		Game.Restart("Map");
		Assert.Equal(new[] { "missionGold", "missionSilver", "missionBronze" }, new[] { Marker("1"), Marker("2"), Marker("3") });
		Assert.True(EngineHost.IsClickable(Game.Find("4")));
		Assert.Null(EngineHost.Find("5"));
		Assert.True(Shows("You are getting good at this."));

		Game.Click("1");
		Assert.True(Shows("Clear the road, repair the bridge and four houses, and deliver a letter."));
		// A finished town's panel offers Restart as well as Play.
		Assert.Contains("Restart", EngineHost.GuiButtons);
		Game.Click("4");
		EngineHost.RunFrame();
		Assert.True(Shows("Repair the bridge, deliver food and pick up the bonus boxes."));
		Press("Play");
		Assert.Equal("Level_4", Application.loadedLevelName);
		Game.NoErrors();
	}

	[Fact]
	public void MapBackButtonAsksBeforeGoingToTheMainMenu()
	{
		Game.Start("Map");
		Game.Click("MainMenu");
		Assert.True(Shows("Go to the main menu? Your progress in the level will be lost."));
		Press("No");
		Assert.DoesNotContain("Yes", EngineHost.GuiButtons);
		Game.Click("MainMenu");
		Press("Yes");
		Assert.Equal("selectingUser_zeroLevel", Application.loadedLevelName);
		Game.NoErrors();
	}

	// a menu outside a level, given the back page of the level's menu
	[Fact]
	public void MapMenuWithTheBackPageContinues()
	{
		Game.Start("Map");
		Game.Get<Interface>().InGameMenuVars.BackMenuTexture = new Texture2D(300, 400, TextureFormat.DXT1, false);
		Game.Click("MainMenu");
		// With the back page set, the menu offers Continue, and pressing it closes the menu.
		Press("Continue");
		Assert.DoesNotContain("Continue", EngineHost.GuiButtons);
		Game.NoErrors();
	}

	[Fact]
	public void LevelStartsAndTheHudFollowsTheBase()
	{
		Game.Start("Level_1");
		LevelManager manager = Game.Get<LevelManager>();
		Baza baza = Game.Get<Baza>();
		EngineHost.Wait(1);
		// The menu text table maps the key "Continue" to its shown text.
		Assert.Equal("Continue", manager.menuTextsDictionary["Continue"]);
		Assert.Equal(3, manager.dialog.missions.Count);
		Assert.NotNull(BaseAudioSystem.Instance.GetAudioSourceStructByClip(manager.MainMusicAudioClip).Source);
		// The HUD starts at 1000 gold, 500 ore, 2 workers and 1 courier; the hire below is checked
		// against that 1000.
		Assert.Equal(new[] { "1000", "500", "2", "1" }, new[] { manager.goldValueTextMesh.text, manager.oreValueTextMesh.text,
			manager.workersAvailableTextMesh.text, manager.couriersAvailableTextMesh.text });

		// The level opens paused in its dialog, so the dialog is closed before the base is
		// clicked.
		CloseDialog();
		Game.Click("baza");
		Game.Click("hireWorker");
		EngineHost.Wait(1);
		Assert.Equal(1000 - manager.workerPrice, baza.goldValue);
		Assert.Equal(new[] { baza.goldValue.ToString(), "3" }, new[] { manager.goldValueTextMesh.text, manager.workersAvailableTextMesh.text });
		Game.NoErrors();
	}

	[Fact]
	public void TimeCountsOutsidePausesAndTheMedalDropsAsTheGoalTimePasses()
	{
		Game.Start("Level_1");
		LevelManager manager = Game.Get<LevelManager>();
		EngineHost.Wait(1);
		// The finish time stays 0 while the opening dialog pauses the level.
		Assert.Equal(0, manager.levelFinishTime);
		CloseDialog();
		// With a 2 s goal: about 1 s in, the medal is gold; Escape freezes the clock; 0.5 s after
		// resuming (about 1.5 s) it is silver; 0.6 s later (about 2.1 s, past the goal) bronze.
		// Each lost medal's coin object moves to layer 8.
		manager.levelGoalTime = 2;
		EngineHost.Wait(1);
		Assert.InRange(manager.levelFinishTime, 0.9f, 1.2f);
		Assert.Equal(BaseLevel.LevelAward.gold, manager.CurrentLevelAward);
		EngineHost.PressKey(KeyCode.Escape);
		float paused = manager.levelFinishTime;
		EngineHost.Wait(1);
		Assert.Equal(paused, manager.levelFinishTime);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Wait(0.5f);
		Assert.Equal(BaseLevel.LevelAward.silver, manager.CurrentLevelAward);
		Assert.Equal(8, Game.Find("gold_coin").layer);
		EngineHost.Wait(0.6f);
		Assert.Equal(BaseLevel.LevelAward.bronze, manager.CurrentLevelAward);
		Assert.Equal(8, Game.Find("silver_coin").layer);
		Game.NoErrors();
	}

	[Fact]
	public void PauseMenuPausesContinuesAndKeepsTheSettings()
	{
		Game.Start("Level_1");
		LevelManager manager = Game.Get<LevelManager>();
		CloseDialog();
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrame();
		Assert.Equal(LevelManager.GameMode.menuPause, manager.curMode);
		// The pause menu stops time completely, unlike the dialog pause's near-zero scale.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(new[] { "Continue", "Restart", "Settings", "Exit to the map", "Main menu" }, EngineHost.GuiButtons);
		Press("Continue");
		Assert.Equal(LevelManager.GameMode.def, manager.curMode);
		Assert.Equal(1, Time.timeScale);

		Game.Click("Menu");
		Assert.Equal(LevelManager.GameMode.menuPause, manager.curMode);
		Press("Settings");
		// Slider 0 is the sound volume and slider 1 the music volume, as the check after the
		// restart reads them.
		EngineHost.SetSlider(0, 0.25f);
		EngineHost.SetSlider(1, 0.75f);
		Press("OK");
		Assert.Contains("Continue", EngineHost.GuiButtons);
		Press("Settings");
		EngineHost.SetSlider(0, 0.9f);
		// Cancel drops the 0.9, so sound stays at the 0.25 that OK kept.
		Press("Cancel");
		Assert.Equal(0.25f, BaseGameSettings.Instance.VolumeSound);
		Press("Continue");
		Assert.Equal(LevelManager.GameMode.def, manager.curMode);

		// Both volumes outlive the level's restart.
		Game.Restart();
		Assert.Equal(new[] { 0.25f, 0.75f }, new[] { BaseGameSettings.Instance.VolumeSound, BaseGameSettings.Instance.VolumeMusic });
		Game.NoErrors();
	}

	// the pause menu closed over the level's dialog gives back the dialog's pause, not the running game
	[Fact]
	public void PauseMenuClosedOverADialogLeavesTheDialogPaused()
	{
		Game.Start("Level_1");
		LevelManager manager = Game.Get<LevelManager>();
		// Escape while the opening dialog plays opens the pause menu over it.
		EngineHost.PressKey(KeyCode.Escape);
		Press("Continue");
		Assert.Equal(LevelManager.GameMode.dialogPause, manager.curMode);
		// Only a scale below 0.001 is asserted for the dialog pause, not exactly zero.
		Assert.True(Time.timeScale < 0.001f);
		CloseDialog();
		Assert.Equal(1, Time.timeScale);
		Game.NoErrors();
	}

	[Fact]
	public void PauseMenuRestartMapAndMainMenuAskFirst()
	{
		// Each row holds the pause menu button, the question it asks, and the scene Yes loads;
		// each row starts Level_1 again because Yes leaves it.
		string[][] choices = {
			new[] { "Restart", "Restart the level? Your progress in it will be lost.", "Level_1" },
			new[] { "Exit to the map", "Go to the map? Your progress in the level will be lost.", "Map" },
			new[] { "Main menu", "Go to the main menu? Your progress in the level will be lost.", "selectingUser_zeroLevel" } };
		foreach (string[] choice in choices)
		{
			Game.Start("Level_1");
			LevelManager manager = Game.Get<LevelManager>();
			CloseDialog();
			EngineHost.PressKey(KeyCode.Escape);
			Press(choice[0]);
			Assert.True(Shows(choice[1]), choice[0]);
			Press("No");
			// No gives back the whole pause menu, not the question.
			Assert.Equal(new[] { "Continue", "Restart", "Settings", "Exit to the map", "Main menu" }, EngineHost.GuiButtons);
			Press(choice[0]);
			Press("Yes");
			Assert.Equal(choice[2], Application.loadedLevelName);
			// The old scene's LevelManager is destroyed by the scene change, and a destroyed Unity
			// object tests as false.
			Assert.False(manager);
		}
		Game.NoErrors();
	}

	[Fact]
	public void LevelEndShowsTheStatisticsAndTheMapKeepsTheMedal()
	{
		Profile(0);
		// Debug is set so Ctrl+W can end the level.
		Game.Restart("Map", true);
		CloseDialog();
		Game.Click("1");
		Press("Play");
		// Two frames let Level_1 load after Play before its dialog is closed.
		EngineHost.RunFrames(2);
		CloseDialog();
		EngineHost.Wait(1);
		EngineHost.PressKey(KeyCode.LeftControl, KeyCode.W);
		Assert.Equal(LevelManager.GameMode.levelCompleted, Game.Get<LevelManager>().curMode);
		// On completion the Menu button stops taking clicks and the menu bar switches to the dark
		// texture.
		Assert.False(Game.Find("Menu").collider.enabled);
		Assert.Same(Game.Get<AbstractLevel>().darkMenuButtonTexture, Game.Find("menuBar").renderer.material.GetTexture("_MainTex"));
		EngineHost.Wait(1);
		Assert.Contains(Game.Get<Decorations>().FireworkEmmiter, f => f.emit);
		Assert.DoesNotContain("Continue", EngineHost.GuiButtons);
		EngineHost.Wait(Game.Get<AbstractLevel>().levelEndDelayTime);
		// A level ended about a second into play earns gold, which the statistics page shows
		// before Restart and Continue appear.
		Assert.True(Shows("Statistics") && Shows("Gold medal!") && Shows("Level score"));
		Assert.Equal(new[] { "Restart", "Continue" }, EngineHost.GuiButtons);

		Press("Continue");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal("missionGold", Marker("1"));
		Assert.True(EngineHost.IsClickable(Game.Find("2")));
		Assert.True(Shows("The first town is repaired. Well done!"));
		Game.NoErrors();

		// A second reload shows the medal and the unlocked town were saved, not only held in
		// memory.
		Game.Restart("Map");
		Assert.Equal("missionGold", Marker("1"));
		Assert.True(EngineHost.IsClickable(Game.Find("2")));
		Game.NoErrors();
	}

	[Fact]
	public void ABetterScoreIsSavedAWorseIsNot()
	{
		// Both runs end Level_1 early for gold: a stored 5-point bronze is replaced by more points
		// and gold, while a stored 100000-point bronze stays whole, the gold not taken on its own.
		foreach (int points in new[] { 5, 100000 })
		{
			Profile(points, BaseLevel.LevelAward.bronze);
			Game.Restart("Level_1", true);
			CloseDialog();
			EndLevel();
			Press("Restart");
			Assert.Equal("Level_1", Application.loadedLevelName);
			// Restart loads Level_1 again with its opening dialog playing.
			Assert.True(Game.Get<LevelManager>().dialog.IsDialogPlaying);
			// The reload makes the check read what was saved.
			Game.Restart();
			BaseLevel.Level level = BasePlayer.Instance.ActivePlayer.Levels.Single();
			if (points == 5)
				Assert.True(level.Points > 5 && level.levelAward == BaseLevel.LevelAward.gold);
			else
				Assert.True(level.Points == 100000 && level.levelAward == BaseLevel.LevelAward.bronze);
		}
		Game.NoErrors();
	}

	// past the goal time, a later finish scores less
	[Fact]
	public void ALaterFinishScoresLess()
	{
		int[] points = new int[2];
		for (int i = 0; i < 2; i++)
		{
			Profile(0);
			Game.Restart("Level_1", true);
			CloseDialog();
			Game.Get<LevelManager>().levelGoalTime = 1;
			// With a 1 s goal the runs end after about 2 s and 12 s, both past it.
			EngineHost.Wait(2 + 10 * i);
			EndLevel();
			points[i] = BasePlayer.Instance.ActivePlayer.Levels.Single().Points;
		}
		Assert.True(points[1] < points[0], points[1] + " after " + points[0]);
		Game.NoErrors();
	}

	[Fact]
	public void AnAchievementEarnedInALevelShowsAtTheEndAndInTheTrophyRoom()
	{
		// The saved counter is set before the level; after it, the statistics list trophy 15 as
		// new and hold a texture under key "16".
		Profile(0).houseWaterUpgradeCount = 31;
		BasePlayer.Instance.Save();
		Game.Restart("Level_1", true);
		CloseDialog();
		EndLevel();
		Assert.Equal(new[] { 15 }, BasePlayer.Instance.newTrophysToShow);
		Assert.Contains("16", Game.Get<Statistics>().TrophyLoadedTextures.Keys);
		Press("Continue");
		// Continue clears the new-trophy list, so it shows only once.
		Assert.Empty(BasePlayer.Instance.newTrophysToShow);

		Game.Restart("TrophyRoom");
		// In the trophy room only earned trophies take clicks: 15 does, 14 doesn't.
		Assert.True(EngineHost.IsClickable(Game.Find("15")));
		Assert.False(EngineHost.IsClickable(Game.Find("14")));
		Game.NoErrors();
	}

	[Fact]
	public void TheLastLevelGoesOnToTheEndingVideo()
	{
		// 54 golds finish levels 1 to 54, making Level_55 the next and last; afterwards the
		// profile holds all 55.
		Profile(100, Enumerable.Repeat(BaseLevel.LevelAward.gold, 54).ToArray());
		Game.Restart("Level_55", true);
		CloseDialog();
		EndLevel();
		Assert.True(EngineHost.PressButton("Continue"));
		Assert.Equal("endingVideoScene", Application.loadedLevelName);
		// no file in video/: the scene goes on to the next one
		EngineHost.RunFrames(2);
		Assert.Equal("TrophyRoom", Application.loadedLevelName);
		Assert.Equal(55, BasePlayer.Instance.ActivePlayer.Levels.Count);
		Game.NoErrors();
	}

	[Fact]
	public void EndingVideoPlaysWithItsSubtitlesAndTheTitlesFollow()
	{
		// The video folder sits beside the data folder; the file only has to exist, its text isn't
		// a playable movie.
		string video = Path.Combine(Application.dataPath, "..", "video");
		Directory.CreateDirectory(video);
		File.WriteAllText(Path.Combine(video, "ending.ogv"), "movie");
		try
		{
			Game.Start("endingVideoScene");
			EngineHost.Wait(0.5f);
			Assert.True(Shows("Every town is repaired."));
			Assert.False(AudioListener.pause); // the focus came before the video started
			EngineHost.Wait(1);
			Assert.Equal("TitlesScene", Application.loadedLevelName);
			// The titles show as one caption, which starts with the game's name and ends on the
			// thanks.
			Assert.StartsWith("Town Repair", EngineHost.GuiCaptions.Single());
			Assert.Contains("Thank you for playing!", EngineHost.GuiCaptions.Single());
			// Escape leaves the titles for the main menu scene.
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.RunFrame();
			Assert.Equal("selectingUser_zeroLevel", Application.loadedLevelName);
			Game.NoErrors();
		}
		finally
		{
			// The folder is deleted even when an assert fails, since the last-level fact counts on
			// no file in video/.
			Directory.Delete(video, true);
		}
	}

	[Fact]
	public void DebugBuildListsTheLevelsAndEndsTheLevelAReleaseBuildDoesNot()
	{
		Game.Start("Level_1", true);
		EngineHost.PressKey(KeyCode.LeftControl, KeyCode.L);
		EngineHost.RunFrame();
		// Ctrl+L lists a button per scene in the build; Next is left out of the count because the
		// level's dialog still shows it.
		Assert.Equal(Application.levelCount, EngineHost.GuiButtons.Count(b => b != "Next"));
		Press("Level 3 - province");
		Assert.Equal("Level_3", Application.loadedLevelName);
		Game.NoErrors();

		// A release start ignores both keys: no level list and no completed level.
		Game.Start("Level_1");
		EngineHost.PressKey(KeyCode.LeftControl, KeyCode.L);
		EngineHost.PressKey(KeyCode.LeftControl, KeyCode.W);
		EngineHost.RunFrame();
		Assert.DoesNotContain("Map", EngineHost.GuiButtons);
		Assert.NotEqual(LevelManager.GameMode.levelCompleted, Game.Get<LevelManager>().curMode);
		Game.NoErrors();
	}

	// Ctrl+W while the level's dialog pauses it: closing the dialog gives the time back, and the statistics count up
	[Fact]
	public void ALevelEndedDuringItsPausedDialogGetsItsTimeBackWhenTheDialogCloses()
	{
		Game.Start("Level_1", true);
		// Ctrl+W is pressed while the opening dialog still pauses the level.
		EngineHost.PressKey(KeyCode.LeftControl, KeyCode.W);
		CloseDialog();
		Assert.Equal(1, Time.timeScale);
		// The third argument is the message WaitFor reports if the statistics never finish.
		WaitFor(() => Game.Get<Statistics>().AllStatsShown, Game.Get<AbstractLevel>().levelEndDelayTime + 10, "the score counted up");
		Game.NoErrors();
	}

	[Fact]
	public void ALevelStartsInItsDialogPausedAndClicksStepThroughIt()
	{
		Game.Start("Level_1");
		LevelManager manager = Game.Get<LevelManager>();
		Assert.True(manager.dialog.IsDialogPlaying);
		Assert.Equal(LevelManager.GameMode.dialogPause, manager.curMode);
		Assert.True(Time.timeScale < 0.001f);
		Assert.True(Shows("Welcome, builder! This town needs your help."));
		Press("Next");
		Assert.True(Shows("The road is blocked. Click the rubble to send workers to clear it."));
		Assert.True(manager.dialog.IsDialogPlaying);
		Press("Close");
		Assert.False(manager.dialog.IsDialogPlaying);
		Assert.Equal(LevelManager.GameMode.def, manager.curMode);
		Assert.Equal(1, Time.timeScale);
		Assert.DoesNotContain("Next", EngineHost.GuiButtons);
		Game.NoErrors();
	}

	[Fact]
	public void MissionsShowTheirCountsAndTheirMarksFollowTheLevelScript()
	{
		Game.Start("Level_20");
		CloseDialog();
		// Captions come in pairs, a mark then a mission; the mission count shows in its text.
		Assert.Equal(new[] { "[ ]", "Build the sand walker", "[ ]", "Bring water to houses: 0 of 4", "[ ]", "Have 3 workers" },
			EngineHost.GuiCaptions.Take(6));
		// The level starts with 2 workers, so one hire completes "Have 3 workers" and its mark
		// turns to [x].
		Game.Click("baza");
		Game.Click("hireWorker");
		EngineHost.Wait(0.5f);
		Assert.True(Game.Get<Dialog>().missions[2].IsDone);
		Assert.Equal(new[] { "[x]", "Have 3 workers" }, EngineHost.GuiCaptions.Skip(4).Take(2));
		Game.NoErrors();
	}

	[Fact]
	public void AMessageAndAnInfoPanelShowTheirTexts()
	{
		Game.Start("Level_6");
		LevelManager manager = Game.Get<LevelManager>();
		CloseDialog();
		// the workshop's bicycles cost more gold than the base has
		Game.Click("workshop");
		Game.Click("workshop/pay");
		InfoPan pan = Game.Get<InfoPan>();
		Assert.Equal(manager.levelTargetGold, pan.gold);
		string[] texts = pan.GetComponentsInChildren<TextMesh>().Select(t => t.text).ToArray();
		Assert.Contains("Need:", texts);
		Assert.Contains(manager.levelTargetGold.ToString(), texts);

		// ShowMessage takes a text key, shows its text, and drops it after gameMessageDelay.
		manager.dialog.ShowMessage("GAME.NOT_ENOUGH_GOLD");
		EngineHost.RunFrame();
		Assert.True(Shows("Not enough gold."));
		EngineHost.Wait(manager.gameMessageDelay + 0.1f);
		Assert.False(Shows("Not enough gold."));
		Game.NoErrors();
	}
}
