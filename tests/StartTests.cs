using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MainMenuSceneHoldsItsPagesAndButtons()
	{
		// With no scene given, the game starts in the main menu, selectingUser_zeroLevel.
		Game.Start();
		Assert.Equal("selectingUser_zeroLevel", Application.loadedLevelName);
		foreach (string page in new[] { "EmptyGround", "PlayGround", "PlayNewGround", "SettingsGround", "MaterialsGround" })
			Game.Find(page);
		foreach (string button in new[] { "ButtonPlay", "ButtonSettings", "ButtonAchievements", "ButtonLeaveGame", "Autors" })
			Assert.True(EngineHost.IsClickable(Game.Find(button)), button);
		// with no profile yet, only the profile page's new-name form shows
		Assert.True(EngineHost.IsClickable(Game.Find("ButtonNewOk")));
		Game.NoErrors();
	}

	// the camera object (a level's dialog sits on it) stands where the main camera does
	[Fact]
	public void CameraObjectStandsAtTheMainCamera()
	{
		// Both a level and the map hold the camera object.
		foreach (string scene in new[] { "Level_1", "Map" })
		{
			Game.Start(scene);
			// The positions must match exactly.
			Assert.Equal(Camera.main.transform.position, Game.Find("camera").transform.position);
		}
	}
}
