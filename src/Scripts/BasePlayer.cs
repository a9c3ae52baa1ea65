/*
 * Lazily created singleton that keeps every player profile by name plus the active one. The
 * constructor loads them from one PlayerPrefs string, and Save writes the whole set back. A Player
 * holds its level results, a 20-slot trophy table and a water-upgrade count. Newly won trophies
 * are queued in the shared newTrophys list. An unreadable save is discarded and flagged by
 * WasReCreated until the next Save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class BasePlayer
{
	public class Player
	{
		public string Name;
		public List<BaseLevel.Level> Levels = new List<BaseLevel.Level>();
		/// <summary>
		/// Loading reads exactly this many characters of the stored 0/1 string, so a shorter stored
		/// string throws and makes the whole save be discarded.
		/// </summary>
		public bool[] trophys = new bool[20];
		public int houseWaterUpgradeCount;

		public Player(string name)
		{
			Name = name;
		}

		public bool isEmpty
		{
			get { return string.IsNullOrEmpty(Name); }
		}

		public void GetAchivment(int id)
		{
			// A trophy is queued only the first time it is won; an id outside 0..19 throws.
			if (!trophys[id])
			{
				trophys[id] = true;
				BasePlayer.Instance.newTrophys.Add(id);
			}
		}

		public void AddLevel(BaseLevel.Level level)
		{
			Levels.Add(level);
		}

		public void UpdateScore(int levelIndex, int points, BaseLevel.LevelAward award, float time)
		{
			// levelIndex is the position in Levels in the order levels were added, not a scene
			// name.
			BaseLevel.Level level = Levels[levelIndex];
			level.Points = points;
			level.levelAward = award;
			level.LevelPlayTime = time;
		}
	}

	private static BasePlayer instance;

	public static BasePlayer Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new BasePlayer();
			}
			return instance;
		}
	}

	public Dictionary<string, Player> PlayerDic = new Dictionary<string, Player>();
	public List<int> newTrophys = new List<int>();
	public bool WasReCreated;
	/// <summary>
	/// The active player is never null: a placeholder with an empty name stands in, and its isEmpty
	/// is true.
	/// </summary>
	private Player activePlayer = new Player(string.Empty);

	public List<int> newTrophysToShow
	{
		get { return newTrophys; }
	}

	public Player ActivePlayer
	{
		get { return activePlayer; }
		set { activePlayer = value ?? new Player(string.Empty); }
	}

	// Saved as "name|houseWaterUpgradeCount|trophys as 0/1|level;level" per player, players split by '/',
	// a level as "scene,points,award,time".
	private BasePlayer()
	{
		try
		{
			// RemoveEmptyEntries makes an empty or missing "Players" string load no players.
			foreach (string line in PlayerPrefs.GetString("Players", string.Empty).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = line.Split('|');
				Player player = new Player(parts[0]);
				player.houseWaterUpgradeCount = int.Parse(parts[1], CultureInfo.InvariantCulture);
				for (int i = 0; i < player.trophys.Length; i++)
				{
					player.trophys[i] = parts[2][i] == '1';
				}
				foreach (string text in parts[3].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] level = text.Split(',');
					player.Levels.Add(new BaseLevel.Level(level[0], int.Parse(level[1], CultureInfo.InvariantCulture),
						(BaseLevel.LevelAward)Enum.Parse(typeof(BaseLevel.LevelAward), level[2]),
						float.Parse(level[3], CultureInfo.InvariantCulture)));
				}
				// A duplicate name makes Add throw, which falls into the catch like any parse
				// error.
				PlayerDic.Add(player.Name, player);
			}
		}
		catch (Exception)
		{
			// One bad entry loses every player, and the stored string is emptied at once.
			Debug.LogWarning("Saved players can't be read, starting anew.");
			PlayerDic.Clear();
			PlayerPrefs.SetString("Players", string.Empty);
			WasReCreated = true;
		}
		string active = PlayerPrefs.GetString("ActivePlayer", string.Empty);
		// An active name that is missing or unknown leaves the placeholder in place.
		if (PlayerDic.ContainsKey(active))
		{
			activePlayer = PlayerDic[active];
		}
	}

	public Player AddNewPlayer(string name)
	{
		Player player = new Player(name);
		// A name already present makes Dictionary.Add throw ArgumentException, so callers must
		// check first.
		PlayerDic.Add(name, player);
		return player;
	}

	public void Save()
	{
		List<string> players = new List<string>();
		foreach (Player player in PlayerDic.Values)
		{
			string trophys = string.Empty;
			foreach (bool b in player.trophys)
			{
				trophys += b ? "1" : "0";
			}
			List<string> levels = new List<string>();
			foreach (BaseLevel.Level level in player.Levels)
			{
				// The award is written by its enum name, which Enum.Parse reads back.
				levels.Add(level.Name + "," + level.Points.ToString(CultureInfo.InvariantCulture) + "," + level.levelAward + ","
					+ level.LevelPlayTime.ToString("R", CultureInfo.InvariantCulture));
			}
			players.Add(player.Name + "|" + player.houseWaterUpgradeCount.ToString(CultureInfo.InvariantCulture) + "|" + trophys
				+ "|" + string.Join(";", levels.ToArray()));
		}
		PlayerPrefs.SetString("Players", string.Join("/", players.ToArray()));
		PlayerPrefs.SetString("ActivePlayer", activePlayer.Name);
		PlayerPrefs.Save();
		WasReCreated = false;
	}
}
