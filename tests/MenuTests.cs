using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// The main menu's jobs, played as a player does: profiles, settings, play, trophy room, titles and leave.
public class MenuTests
{
	static void NewProfile(string name)
	{
		if (EngineHost.IsClickable(Game.Find("ButtonNew")))
			Game.Click("ButtonNew");
		EngineHost.Type(name);
		Game.Click("ButtonNewOk");
	}

	static void ChooseFirstProfile()
	{
		Game.Click("TextLine0");
		Game.Click("ButtonOk");
	}

	static string[] Profiles()
	{
		return BasePlayer.Instance.PlayerDic.Keys.ToArray();
	}

	[Fact]
	public void NewProfileNameIsCheckedAndTheChosenOneShowsOnTheMenu()
	{
		Game.Start();
		Game.Click("ButtonNewOk");
		Assert.Empty(Profiles());
		Assert.True(EngineHost.IsClickable(Game.Find("ButtonNewOk")));

		// at most 9 characters, only letters and digits; Return takes it
		EngineHost.Type("Al!ce_123456");
		EngineHost.PressKey(KeyCode.Return);
		Assert.Equal(new[] { "Alce123" }, Profiles());

		NewProfile("Alce123");
		Assert.True(Shows("A player with this name already exists."));
		Assert.True(EngineHost.PressButton("OK"));
		Assert.Equal(new[] { "Alce123" }, Profiles());

		Assert.True(BasePlayer.Instance.ActivePlayer.isEmpty);
		ChooseFirstProfile();
		Assert.Equal("Alce123", BasePlayer.Instance.ActivePlayer.Name);
		Assert.False(EngineHost.IsClickable(Game.Find("ButtonNew")));
		Assert.True(Shows("Alce123"));
		Game.NoErrors();
	}

	[Fact]
	public void ProfilesAreRenamedDeletedAndReadBackAfterRestart()
	{
		Game.Start();
		NewProfile("Bob");
		NewProfile("Ann");
		ChooseFirstProfile();
		Game.Click("TextAreaHolder_Name");
		Game.Click("ButtonRename");
		EngineHost.Type("Bobby");
		Game.Click("ButtonNewOk");
		Assert.Equal(new[] { "Ann", "Bobby" }, Profiles());
		Assert.Equal("Bobby", BasePlayer.Instance.ActivePlayer.Name);

		Game.Click("TextLine0");
		Game.Click("ButtonDelete");
		Assert.True(Shows("Delete this player?"));
		Assert.True(EngineHost.PressButton("No"));
		Assert.Equal(2, Profiles().Length);
		Game.Click("ButtonDelete");
		Assert.True(EngineHost.PressButton("Yes"));
		Assert.Equal(new[] { "Bobby" }, Profiles());
		Game.Click("ButtonOk");
		Game.NoErrors();

		Game.Restart();
		Assert.Equal(new[] { "Bobby" }, Profiles());
		Assert.Equal("Bobby", BasePlayer.Instance.ActivePlayer.Name);
		Assert.True(Shows("Bobby"));
		Assert.False(EngineHost.IsClickable(Game.Find("ButtonNew")));
		Game.NoErrors();
	}

	[Fact]
	public void ProfilePageOkAndCancelKeepTheProfileOfBeforeAfterRestart()
	{
		Game.Start();
		NewProfile("Bob");
		NewProfile("Ann");
		ChooseFirstProfile();
		Game.Restart();

		Game.Click("TextAreaHolder_Name");
		Game.Click("ButtonOk");
		Assert.Equal("Bob", BasePlayer.Instance.ActivePlayer.Name);

		Game.Click("TextAreaHolder_Name");
		Game.Click("TextLine1");
		Assert.Equal("Ann", BasePlayer.Instance.ActivePlayer.Name);
		Game.Click("ButtonCancel");
		Assert.Equal("Bob", BasePlayer.Instance.ActivePlayer.Name);
		Game.NoErrors();
	}

	[Fact]
	public void WithoutAChosenProfilePlayAndCancelChooseNothing()
	{
		Game.Start();
		NewProfile("Bob");
		Game.Click("ButtonSettings");
		Game.Restart();
		Assert.True(BasePlayer.Instance.ActivePlayer.isEmpty);

		Game.Click("TextAreaHolder_Name");
		Game.Click("ButtonCancel");
		Assert.True(BasePlayer.Instance.ActivePlayer.isEmpty);
		Game.Click("ButtonPlay");
		EngineHost.RunFrames(2);
		Assert.Equal("selectingUser_zeroLevel", Application.loadedLevelName);

		ChooseFirstProfile();
		Game.Click("ButtonPlay");
		EngineHost.RunFrame();
		Assert.Equal("Map", Application.loadedLevelName);
		Game.NoErrors();
	}

	[Fact]
	public void SixteenthProfileIsRefusedAndTheListScrolls()
	{
		Game.Start();
		for (int i = 1; i <= 16; i++)
			NewProfile("P" + i);
		Assert.True(Shows("There are too many players. Delete one first."));
		Assert.Equal(15, Profiles().Length);
		Assert.True(EngineHost.PressButton("OK"));

		Assert.Equal("P1", Game.Find("TextLine0").GetComponentInChildren<GUIText>().text);
		Assert.Null(EngineHost.Drag(Game.Find("SliderPlayers"), Game.Find("TextLine6")));
		Assert.Equal("P9", Game.Find("TextLine0").GetComponentInChildren<GUIText>().text);
		Game.Click("TextLine6");
		Game.Click("ButtonOk");
		Assert.Equal("P15", BasePlayer.Instance.ActivePlayer.Name);
		Game.NoErrors();
	}

	[Fact]
	public void DamagedSaveIsResetWithOnePopup()
	{
		Game.Start();
		PlayerPrefs.SetString("Players", "Bob|x");
		Game.Restart();
		Assert.Empty(Profiles());
		Assert.True(Shows("The saved players were damaged and have been reset."));
		Assert.True(EngineHost.PressButton("OK"));
		EngineHost.RunFrame();
		Assert.False(Shows("The saved players were damaged and have been reset."));
		Game.NoErrors();

		Game.Restart();
		Assert.False(Shows("The saved players were damaged and have been reset."));
	}

	[Fact]
	public void MenuMusicLoops()
	{
		Game.Start();
		Assert.True(BaseAudioSystem.Instance.GetAudioSourceStructByClip(Game.Get<MainMenu>().menuAudioClip).Source.loop);
		Game.NoErrors();
	}

	[Fact]
	public void SettingsFollowTheSlidersCancelPutsThemBackAndOkKeepsThemAfterRestart()
	{
		Game.Start();
		NewProfile("Bob");
		ChooseFirstProfile();
		AudioClip music = Game.Get<MainMenu>().menuAudioClip;

		Game.Click("ButtonSettings");
		Assert.Null(EngineHost.Drag(Game.Find("SliderMusic"), Game.Find("SliderMusicMin")));
		Assert.Equal(0f, BaseGameSettings.Instance.VolumeMusic, 3);
		Assert.Equal(0f, BaseAudioSystem.Instance.GetAudioSourceStructByClip(music).Source.volume, 3);
		Game.Click("CheckBoxCursor");
		Assert.False(BaseGameSettings.Instance.InGameCursor);
		Game.Click("ButtonSettingsCancel");
		Assert.Equal(1f, BaseGameSettings.Instance.VolumeMusic, 3);
		Assert.Equal(1f, BaseAudioSystem.Instance.GetAudioSourceStructByClip(music).Source.volume, 3);
		Assert.True(BaseGameSettings.Instance.InGameCursor);

		// the cancelled box stays cancelled when the page opens again
		Game.Click("ButtonSettings");
		Assert.True(BaseGameSettings.Instance.InGameCursor);
		Assert.Equal(0, Game.Find("CursorCheck").layer);
		Assert.Null(EngineHost.Drag(Game.Find("SliderSound"), Game.Find("SliderSoundMin")));
		Game.Click("CheckBoxFullscreen");
		Game.Click("ButtonSettingsOk");
		Assert.False(Screen.fullScreen);
		Game.NoErrors();

		Game.Restart();
		Assert.Equal(0f, BaseGameSettings.Instance.VolumeSound, 3);
		Assert.Equal(1f, BaseGameSettings.Instance.VolumeMusic, 3);
		Assert.False(BaseGameSettings.Instance.FullScreen);
		Assert.False(Screen.fullScreen);
		Assert.True(BaseGameSettings.Instance.InGameCursor);
		Game.NoErrors();
	}

	[Fact]
	public void AchievementEarnedShowsInTheTrophyRoomWhichReturnsToTheMenu()
	{
		Game.Start();
		NewProfile("Bob");
		ChooseFirstProfile();
		BasePlayer.Instance.ActivePlayer.GetAchivment(3);
		BasePlayer.Instance.Save();
		Game.Restart();

		Game.Click("ButtonAchievements");
		EngineHost.RunFrame();
		Assert.Equal("TrophyRoom", Application.loadedLevelName);
		Assert.Equal(0, Game.Find("3").layer);
		Assert.Equal(8, Game.Find("4").layer);
		Game.Click("MainMenu");
		EngineHost.RunFrame();
		Assert.Equal("selectingUser_zeroLevel", Application.loadedLevelName);
		Game.NoErrors();
	}

	[Fact]
	public void AuthorsShowTheTitlesUntilAKeyOrTheirEnd()
	{
		Game.Start();
		NewProfile("Bob");
		ChooseFirstProfile();
		Game.Click("Autors");
		EngineHost.RunFrame();
		Assert.Equal("TitlesScene", Application.loadedLevelName);
		Assert.StartsWith("Town Repair", EngineHost.GuiCaptions.Single());
		EngineHost.Wait(1);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrame();
		Assert.Equal("selectingUser_zeroLevel", Application.loadedLevelName);

		Game.Click("Autors");
		EngineHost.Wait(20);
		Assert.Equal("TitlesScene", Application.loadedLevelName);
		EngineHost.Wait(6);
		Assert.Equal("selectingUser_zeroLevel", Application.loadedLevelName);
		Game.NoErrors();
	}

	[Fact]
	public void LeaveAsksAndYesEndsTheProgram()
	{
		Game.Start();
		Game.Click("ButtonLeaveGame");
		Assert.True(Shows("Do you really want to quit the game?"));
		Assert.True(EngineHost.PressButton("No"));
		EngineHost.RunFrame();
		Assert.False(Shows("Do you really want to quit the game?"));
		Assert.False(EngineHost.QuitRequested);
		Game.Click("ButtonLeaveGame");
		Assert.True(EngineHost.PressButton("Yes"));
		Assert.True(EngineHost.QuitRequested);
		Game.NoErrors();
	}
}
