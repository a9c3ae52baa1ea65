using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the start does (example/'s scene builders on the engine stand-in) in a fresh prefs file.
public static class Game
{
	public static readonly List<string> Log = new List<string>();

	public static void Start(string scene = "selectingUser_zeroLevel", bool debug = false)
	{
		Directory.SetCurrentDirectory(Path.Combine(Application.dataPath, ".."));
		EngineHost.PrefsPath = Path.Combine(Path.GetTempPath(), "townrepair-test-" + Environment.ProcessId + ".txt");
		File.Delete(EngineHost.PrefsPath);
		Restart(scene, debug);
	}

	// A new run of the program on the same saved prefs.
	public static void Restart(string scene = "selectingUser_zeroLevel", bool debug = false)
	{
		Log.Clear();
		EngineHost.LogHandler = Log.Add;
		EngineHost.Reset();
		foreach (Type type in new[] { typeof(BasePlayer), typeof(BaseGameSettings), typeof(BaseAudioSystem) })
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.FieldType == type))
				field.SetValue(null, null);
		EngineHost.DebugBuild = debug;
		Scenes.RegisterAll();
		EngineHost.LoadScene(scene);
		EngineHost.RunFrames(2);
	}

	public static GameObject Find(string name)
	{
		GameObject go = EngineHost.Find(name);
		Assert.True(go != null, "no object " + name);
		return go;
	}

	public static void Click(string name)
	{
		Assert.Null(EngineHost.Click(Find(name)));
	}

	public static T Get<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	public static T Of<T>(string name) where T : Component
	{
		return Find(name).GetComponent<T>();
	}

	public static bool Shows(string caption)
	{
		return EngineHost.GuiCaptions.Contains(caption);
	}

	// presses the dialog's Next / Close until no dialog shows
	public static void CloseDialogs()
	{
		while (EngineHost.PressButton("Next") || EngineHost.PressButton("Close")) { }
	}

	// runs the game, reading the level's dialogs as they come, until the condition holds
	public static void WaitFor(Func<bool> done, float seconds, string what = null)
	{
		for (int i = 0; i < seconds / EngineHost.FrameStep && !done(); i++)
		{
			Dialog dialog = Get<Dialog>();
			if (dialog != null && dialog.IsDialogPlaying)
				CloseDialogs();
			EngineHost.RunFrame();
		}
		Assert.True(done(), what ?? "not reached in " + seconds + " s");
	}

	public static void NoErrors()
	{
		Assert.Equal(new string[0], Log.Where(l => l.StartsWith("Error")));
	}
}
