/*
 * Drives the game from the console in place of a Unity player. Main sets up the working folder and
 * the prefs file, registers the scenes, loads the user-selection scene and runs one frame. It then
 * reads one command per line from stdin until input ends, the player types "quit" or the game asks
 * to quit. Run turns each line into an EngineHost call and then runs one more frame. FindForMouse
 * resolves names the way a pointer would pick objects, and Show prints the scene state read from
 * the game's own components.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

// The start: plays the Unity player's part. Loads the main menu, then reads the player's commands from stdin.
public static class Program
{
	public static void Main(string[] args)
	{
		// The parent of Application.dataPath becomes the current folder, so the relative
		// PlayerPrefs.txt on the next line resolves inside it.
		Directory.SetCurrentDirectory(Path.Combine(Application.dataPath, ".."));
		EngineHost.PrefsPath = Path.GetFullPath("PlayerPrefs.txt");
		EngineHost.DebugBuild = args.Contains("--debug");
		Scenes.RegisterAll();
		EngineHost.LoadScene("selectingUser_zeroLevel");
		EngineHost.RunFrame();

		string line;
		// QuitRequested is checked before each read, so a command that quits the game ends the
		// loop without waiting for another line.
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with '#' are skipped without being echoed or run.
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (line == "quit")
				break;
			Run(line);
		}
	}

	static void Run(string line)
	{
		// Example: "drag a  b" gives command "drag", rest "a  b" and words ["a","b"], since
		// RemoveEmptyEntries drops the doubled space; click and button take the whole rest, so
		// their names may contain spaces.
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (command)
		{
			case "click":
				// EngineHost.Click returns a refusal text or null; Report prints only a refusal.
				Report(FindForMouse(rest) == null ? "no object " + rest : EngineHost.Click(FindForMouse(rest)));
				break;
			case "drag":
				if (words.Length != 2)
				{
					Console.WriteLine("usage: drag NAME TARGET");
					return;
				}
				GameObject from = FindForMouse(words[0]), to = FindForMouse(words[1]);
				Report(from == null ? "no object " + words[0] : to == null ? "no object " + words[1] : EngineHost.Drag(from, to));
				break;
			case "button":
				if (!EngineHost.PressButton(rest))
					Console.WriteLine("no button \"" + rest + "\" on screen");
				break;
			case "type":
				EngineHost.Type(rest);
				break;
			case "key":
				KeyCode[] keys = new KeyCode[words.Length];
				for (int i = 0; i < words.Length; i++)
				{
					// Key names parse without regard to case, and all of them are checked before
					// any is pressed; one unknown name cancels the whole command and no frame
					// runs.
					if (!Enum.TryParse(words[i], true, out keys[i]))
					{
						Console.WriteLine("no key " + words[i]);
						return;
					}
				}
				EngineHost.PressKey(keys);
				break;
			case "wait":
				float seconds;
				// The invariant culture makes "0.5" parse on any machine, while "0,5" fails and
				// prints the usage.
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					Console.WriteLine("usage: wait SECONDS");
					return;
				}
				EngineHost.Wait(seconds);
				break;
			case "show":
				Show();
				// Show and the usage text return instead of breaking, so they do not advance a
				// frame.
				return;
			default:
				Console.WriteLine("commands: click NAME, drag NAME TARGET, button CAPTION, type TEXT, key NAME [NAME], wait SECONDS, show, quit");
				return;
		}
		// the frame after: a level loaded at the end of the last one starts and draws
		EngineHost.RunFrame();
	}

	static void Report(string refusal)
	{
		if (refusal != null)
			Console.WriteLine(refusal);
	}

	// the object the player can point at: a clickable one of that name first; NAME#N is the N-th clickable one
	// of that name (the market's offer plates share one)
	static GameObject FindForMouse(string name)
	{
		// Example: "plate#2" gives hash 5, nth 2 and name "plate"; "#3" (hash 0) or a non-number
		// after '#' keeps the full name with nth 1.
		int hash = name.LastIndexOf('#'), nth;
		if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out nth))
			nth = 1;
		else
			name = name.Substring(0, hash);
		foreach (GameObject go in EngineHost.SceneObjects)
		{
			// Only clickable matches count down nth, so "#2" means the second clickable object of
			// that name in SceneObjects order.
			if (go && go.name == name && EngineHost.IsClickable(go) && --nth == 0)
				return go;
		}
		// With too few clickable matches, the name with any "#N" stripped goes to EngineHost.Find,
		// which may return a non-clickable object or null.
		return EngineHost.Find(name);
	}

	static void Show()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		Console.WriteLine("clickable: " + string.Join(", ",
			EngineHost.SceneObjects.Where(go => go && EngineHost.IsClickable(go)).Select(go => go.name).Distinct()));
		Console.WriteLine("on screen: " + string.Join(" | ",
			EngineHost.GuiCaptions.Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Replace("\n", " "))));
		Console.WriteLine("buttons: " + string.Join(" | ", EngineHost.GuiButtons));

		Baza baza = UnityEngine.Object.FindObjectOfType(typeof(Baza)) as Baza;
		if (baza != null)
		{
			Console.WriteLine("gold " + baza.goldValue + ", ore " + baza.oreValue + ", workers " + baza.workersAvailable +
				", couriers " + baza.couriersAvailable);
			Console.WriteLine("houses: " + string.Join(", ", ((House[])UnityEngine.Object.FindObjectsOfType(typeof(House))).Select(h =>
				h.name + " " + h.status + " " + h.GetComponent<DeliveriesManager>().status + (h.utilityChargeReady ? " chargeReady" : ""))));
			Console.WriteLine("boxes: " + string.Join(", ", ((BonusBox[])UnityEngine.Object.FindObjectsOfType(typeof(BonusBox))).Select(b => b.name)));
			int offer = 0;
			// The running number counts clickable offer objects in SceneObjects order, the same
			// order and filter FindForMouse uses, so when all plates share a name "click NAME#N"
			// picks offer N.
			foreach (GameObject go in EngineHost.SceneObjects.Where(go => go && go.GetComponent<ProposalButton>() && EngineHost.IsClickable(go)))
			{
				Market.Proposal deal = go.GetComponent<ProposalButton>().proposal;
				Console.WriteLine("offer " + go.name + "#" + ++offer + ": " + (deal.userBuys ? deal.ore + " ore for " + deal.gold + " gold" : deal.gold + " gold for " + deal.ore + " ore"));
			}
			foreach (InfoPan pan in (InfoPan[])UnityEngine.Object.FindObjectsOfType(typeof(InfoPan)))
			{
				// Only refusal panels are printed, with the amounts the player lacks.
				if (pan.negative)
					Console.WriteLine("refused, lacking: gold " + pan.gold + ", ore " + pan.ore + ", workers " + pan.workers + ", couriers " + pan.couriers);
			}
		}
		Dialog dialog = UnityEngine.Object.FindObjectOfType(typeof(Dialog)) as Dialog;
		if (dialog != null && dialog.missions != null)
		{
			foreach (Mission mission in dialog.missions)
			{
				if (mission)
					Console.WriteLine((mission.IsDone ? "[x] " : "[ ] ") + (mission.preparedText ?? mission.Text));
			}
		}
	}
}
