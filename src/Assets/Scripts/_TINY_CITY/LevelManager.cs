/*
 * Holds a level's tuning values and runs its shared state: the current game mode, the pauses and
 * the way-select view. Start finds the base object and the Dialog, loads menu texts and dialogs,
 * and starts music. Update handles debug hotkeys, runs a one-time debug check of house services,
 * and ticks the audio system each frame. Mode changes go through curMode, whose setter ticks the
 * audio system at once. The pause methods save the prior mode and time scale and restore them on
 * the next call, and WSMSwitch swaps materials across the whole child tree while freezing time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// Values are stored as bytes; constructWay sits apart from the run-time modes and is set only
	/// in the editor by ConstructWayStart.
	/// </summary>
	public enum GameMode : byte {
		def = 0,
		waySelect = 1,
		levelCompleted = 2,
		dialogPause = 3,
		menuPause = 4,
		constructWay = 101
	}

	/// <summary>
	/// Replaced in Start by the table that CommonActs.ReadMenuElementsNames reads from
	/// dialogSourseFileName.
	/// </summary>
	public Hashtable menuTextsDictionary;
	/// <summary>
	/// Backing field for curMode; write through the property so the audio system is updated on a
	/// change.
	/// </summary>
	private GameMode _curMode;
	public float levelFinishTime;
	public AudioClip MainMusicAudioClip;
	public AudioClip MainSoundAudioClip;
	public int levelTargetOre;
	public int levelTargetGold;
	public GameObject courier;
	public GameObject courierBicycle;
	public GameObject courierBox;
	public bool isCourierRiding;
	public bool isCourierKatamaran;
	public GameObject worker;
	public int blockCleanCost;
	private GameObject bazaGO;
	public Cursor cursor;
	public float distOfTouch;
	public float distToZaval;
	public TextMesh goldValueTextMesh;
	public TextMesh oreValueTextMesh;
	public TextMesh workersAvailableTextMesh;
	public TextMesh couriersAvailableTextMesh;
	public Blinker interfaceBlinker;
	public int maxBonusBoxes;
	public float timeBetweenBonusHelps;
	public GameObject infoPanGO;
	public List<Arrow> arrows;
	public float gameMessageDelay;
	public Dialog dialog;
	public int levelNumber;
	public TextMesh framesPerSecondValue;
	private AbstractLevel _level;
	/// <summary>
	/// Toggled by Ctrl+L in debug builds; OnGUI draws the level-select grid while it is true.
	/// </summary>
	private bool show_level_changer;
	/// <summary>
	/// Set once the debug house-service check in Update has run, so that check happens only once
	/// for this component.
	/// </summary>
	private bool houseServicesChecked;
	/// <summary>
	/// Mode and time scale saved by SwitchToMenuPause. They are kept apart from the dialog-pause
	/// pair below, so a menu pause opened over a dialog pause restores the dialog pause first.
	/// </summary>
	private GameMode gameModeBeforeMenuPause;
	private GameMode prevGameMode;
	private float timeScaleBeforeMenuPause;
	private float prevTimeScale;
	/// <summary>
	/// These public values are serialized by Unity, so values set on the scene's component in the
	/// Inspector override the initializers shown here.
	/// </summary>
	public float levelGoalTime = 50.0f;
	public int barBecomesRedAtPrecent = 10;
	public float goalTimeProcent = 0.3f;
	public float MaxMainSoundAudioClipVolume = 0.8f;
	public float courierSpeed = 200.0f;
	public float courierBicycleSpeed = 400.0f;
	public float courierWithBoxSpeed = 0.5f;
	public float courierOnDirtSpeedMultiplier = 0.2f;
	public float courierSpeedWithCargoMultiplier = 0.5f;
	public int courierPrice = 50;
	public float timeInMarket = 0.3f;
	public float timeInHouse = 0.3f;
	public float giftTakingTime = 0.3f;
	public float workerSpeed = 150.0f;
	public int workerPrice = 75;
	public float workerRunAnimSpeed = 1.5f;
	public float workerBuildAnimSpeed = 1.5f;
	public float workerHitAnimSpeed = 1.5f;
	public float workerWaitTime = 3.0f;
	public int blockOreProfit = 50;
	public float blockCleanTime = 4.0f;
	public float holeCleanTime = 4.0f;
	public int holeCleanOreCost = 50;
	public int holeCleanCost = 100;
	public int startCouriersCount = 1;
	public int startWorkersCount = 2;
	public float bazaBuyCharWaitingTimeout = 5.0f;
	public int oreStartValue = 500;
	public int goldStartValue = 1000;
	public int defaultOreAmount = 50;
	public int defaultDeliveryRate = 30;
	public int defaultDeliveryOnceRate = 50;
	public int defaultDeliveryOnceTime = 10;
	public int defaultdeliveryMailRate = 50;
	public int banditPenaltySize = 500;
	public float timeBetweenCharactersGoOut = 0.2f;
	public float mineRepairingTime = 20.0f;
	public int workersToRepairMine = 3;
	public int mineRepairingOre = 100;
	public int mineRepairingGold = 100;
	public bool specPropsEnabled = true;
	public float timeBetweenSPs = 30.0f;
	public float timeSPToLive = 10.0f;
	public float timeSpecPropsForFirstTime = 15.0f;
	public float timeSpecPropsToShow = 25.0f;
	public float WSMmovMultiplier = 20.0f;
	public float houseBuildTime = 20.0f;
	public int houseBuildWorkers = 3;
	public int houseBuildOrePrice = 100;
	public int houseBuildGoldPrice = 300;
	public int houseWaterUpgradeCountMax = 30;
	public float houseRepairTime = 20.0f;
	public int houseRepairWorkers = 3;
	public int houseRepairOrePrice = 50;
	public int houseRepairGoldPrice = 100;
	public float houseFullUpgradeTime = 20.0f;
	public int houseFullUpgradeWorkers = 3;
	public int houseFullUpgradeGoldPrice = 200;
	public int houseFullUpgradeOrePrice = 100;
	public float houseWaterUpgradeTime = 20.0f;
	public int houseWaterUpgradeGoldPrice = 150;
	public int houseWaterUpgradeOrePrice = 75;
	public int houseWaterUpgradeWorkers = 3;
	public float houseElUpgradeTime = 20.0f;
	public int houseElUpgradeGoldPrice = 150;
	public int houseElUpgradeOrePrice = 75;
	public int houseElUpgradeWorkers = 3;
	public float mailDeliveryGlobalCooldown = 60.0f;
	public float mailDeliveryLocalCooldown = 15.0f;
	public int houseFoodDeliveryMaxAmount = 1;
	public int utilityCharge = 50;
	public float utilityChargeLifeTime = 10.0f;
	public float utilityChargeTime = 15.0f;
	public float timeToRepairBridge = 20.0f;
	public int workersToRepairBridge = 3;
	public int brigeRepairGoldPrice = 200;
	public int brigeRepairOrePrice = 100;
	public int workersNeededForWatermill = 3;
	public float timeToBuildWatermill = 30.0f;
	public int watermillBuildOrePrice = 1000;
	public int watermillBuildGoldPrice = 3000;
	public float timeToRepairWatermill = 30.0f;
	public int watermillRepairOrePrice = 500;
	public int watermillRepairGoldPrice = 1500;
	public float timeToUpgradeWatermill = 40.0f;
	public int watermillUpgradeOrePrice = 1000;
	public int watermillUpgradeGoldPrice = 3000;
	public float waterTankBuildTime = 10.0f;
	public int waterTankBuildOrePrice = 100;
	public int waterTankBuildGoldPrice = 380;
	public int waterTankBuildWorkers = 2;
	public float powerPlantBuildTime = 10.0f;
	public int powerPlantBuildOrePrice = 100;
	public int powerPlantBuildGoldPrice = 380;
	public int powerPlantBuildWorkers = 2;
	public int bonusBoxStaticGoldAmount = 200;
	public int bonusBoxGoldAmount = 100;
	public float clickDeliveryTimeBefore = 17.0f;
	/// <summary>
	/// Time scale used by Start and by leaving way-select; the pause methods restore whatever scale
	/// they saved instead.
	/// </summary>
	public float normalTimeScale = 1.0f;
	public float windmillRepairingTime = 20.0f;
	public int workersToRepairWindmill = 2;
	public int windmillRepairingOre = 150;
	public int windmillRepairingGold = 100;
	public string dialogSourseFileName = "dialogStructure.xml";
	public BaseLevel.LevelAward CurrentLevelAward = BaseLevel.LevelAward.gold;
	/// <summary>
	/// Filled only in debug builds. OnGUI reads it by build index, so each name labels the button
	/// that loads the scene at the same index.
	/// </summary>
	private List<string> LevelNames = new List<string>();

	public GameMode curMode {
		get {
			return _curMode;
		}
		// Only a real change triggers the audio update, so setting the same mode twice does
		// nothing.
		set {
			if (_curMode != value) {
				_curMode = value;
				BaseAudioSystem.Instance.Update();
			}
		}
	}

	public GameObject BazaGO {
		get {
			return bazaGO;
		}
	}

	/// <summary>
	/// Pauses and mutes all audio when the application loses focus, and restores full volume when
	/// it regains focus.
	/// </summary>
	private void OnApplicationFocus(bool focus) {
		if (focus) {
			AudioListener.pause = false;
			AudioListener.volume = 1.0f;
		} else {
			AudioListener.pause = true;
			AudioListener.volume = 0.0f;
		}
	}

	private void Start() {
		menuTextsDictionary = new Hashtable();
		menuTextsDictionary = CommonActs.ReadMenuElementsNames(dialogSourseFileName);
		BaseAudioSystem.Instance.Restart();
		_level = GetComponent<AbstractLevel>();
		levelFinishTime = 0.0f;

		// Names are added only in debug builds, the same builds in which Ctrl+L can open the level
		// changer that reads them.
		if (Debug.isDebugBuild) {
			LevelNames.Add("logos scene");
			LevelNames.Add("1st Video scene");
			LevelNames.Add("main menu");
			LevelNames.Add("Map");
			LevelNames.Add("Level 1 - province");
			LevelNames.Add("Level 2 - province");
			LevelNames.Add("Level 3 - province");
			LevelNames.Add("Level 4 - province");
			LevelNames.Add("Level 5 - province");
			LevelNames.Add("Level 6 - province");
			LevelNames.Add("Level 7 - province");
			LevelNames.Add("Level 8 - province");
			LevelNames.Add("Level 9 - desert");
			LevelNames.Add("Level 10 - desert");
			LevelNames.Add("Level 11 - province");
			LevelNames.Add("Level 12 - desert");
			LevelNames.Add("Level 13 - sea");
			LevelNames.Add("Level 14 - sea");
			LevelNames.Add("Level 15 - sea");
			LevelNames.Add("Level 16 - sea");
			LevelNames.Add("Level 17 - sea");
			LevelNames.Add("Level 18 - sea");
			LevelNames.Add("Level 19 - sea");
			LevelNames.Add("Level 20 - province");
			LevelNames.Add("Level 21 - province");
			LevelNames.Add("Level 22 - province");
			LevelNames.Add("Level 23 - province");
			LevelNames.Add("Level 24 - province");
			LevelNames.Add("Level 25 - province");
			LevelNames.Add("Level 26 - desert");
			LevelNames.Add("Level 27 - province");
			LevelNames.Add("Level 28 - desert");
			LevelNames.Add("Level 29 - desert");
			LevelNames.Add("Level 30 - desert");
			LevelNames.Add("Level 31 - desert");
			LevelNames.Add("Level 32 - sea");
			LevelNames.Add("Level 33 - sea");
			LevelNames.Add("Level 34 - sea");
			LevelNames.Add("Level 35 - desert");
			LevelNames.Add("Level 36 - sea");
			LevelNames.Add("Level 37 - desert");
			LevelNames.Add("Level 38 - province");
			LevelNames.Add("Level 39 - province");
			LevelNames.Add("Level 40 - desert");
			LevelNames.Add("Level 41 - desert");
			LevelNames.Add("Level 42 - desert");
			LevelNames.Add("Level 43 - desert");
			LevelNames.Add("Level 44 - desert");
			LevelNames.Add("Level 45 - province");
			LevelNames.Add("Level 46 - province");
			LevelNames.Add("Level 47 - province");
			LevelNames.Add("Level 48 - province");
			LevelNames.Add("Level 49 - province");
			LevelNames.Add("Level 50 - province");
			LevelNames.Add("Level 51 - province");
			LevelNames.Add("Level 52 - province");
			LevelNames.Add("Level 53 - province");
			LevelNames.Add("Level 54 - province");
			LevelNames.Add("Level 55 - province");
			LevelNames.Add("Ending video");
			LevelNames.Add("Trophy room");
			LevelNames.Add("Titles");
		}

		// Every level starts in default mode at normal speed, whatever time scale the previous
		// scene left behind.
		curMode = GameMode.def;
		Time.timeScale = normalTimeScale;

		// bazaGO is private, so it is searched for under this object. A missing object or Baza
		// component is only logged, and Update checks bazaGO for null before using it.
		if (bazaGO == null) {
			bazaGO = CommonActs.SearchBaseGoRecursively(gameObject);
		}
		if (bazaGO == null) {
			Debug.LogError("Cannot find baza gameObject");
		} else if (bazaGO.GetComponent<Baza>() == null) {
			Debug.LogError("bazaGO doesn't have ''Baza'' script attached");
		}

		// A Dialog must exist in the scene. If none is assigned, the first one found is used, and
		// InitDialogs is called on it with no null check.
		if (!dialog) {
			dialog = FindObjectOfType(typeof(Dialog)) as Dialog;
		}
		dialog.InitDialogs(dialogSourseFileName, levelNumber);

		BaseAudioSystem.Instance.PlayMusic(MainMusicAudioClip, true);
		BaseAudioSystem.Instance.PlaySound(MainSoundAudioClip, true, false, 0u, MaxMainSoundAudioClipVolume);
	}

	private void Update() {
		if (Debug.isDebugBuild) {
			// Both key tests run every frame. Each chord fires on the frame L or W goes down while
			// left Control is held; Ctrl+W ends the level at once through the level component.
			if (Input.GetKey(KeyCode.LeftControl) & Input.GetKeyDown(KeyCode.L)) {
				show_level_changer = !show_level_changer;
			}
			if (Input.GetKey(KeyCode.LeftControl) & Input.GetKeyDown(KeyCode.W)) {
				_level.ForceEndLevel();
			}
		}

		if (Debug.isDebugBuild) {
			Baza baza = null;
			if (bazaGO != null) {
				baza = bazaGO.GetComponent<Baza>();
			}
			// Runs once, after the base reports at least one house. Services are searched under
			// the base's parent, so the base must have a parent transform.
			if (!houseServicesChecked && baza != null && baza.Houses.Length > 0) {
				houseServicesChecked = true;

				List<WaterTank> waterTanks = new List<WaterTank>();
				waterTanks.AddRange(bazaGO.transform.parent.GetComponentsInChildren<WaterTank>());
				// The check applies only when the level has water tanks at all. Destroyed tanks
				// compare equal to null in Unity and are pruned from each house's list; the i--
				// keeps the index on the element shifted into the removed slot. The loop stops at
				// the first house left without a tank, so houses after it are not pruned.
				if (waterTanks.Count > 0) {
					bool houseWithoutWaterTank = false;
					foreach (House house in baza.Houses) {
						for (int i = 0; i < house.waterTanks.Count; i++) {
							if (house.waterTanks[i] == null) {
								house.waterTanks.RemoveAt(i);
								i--;
							}
						}
						if (house.waterTanks.Count == 0) {
							houseWithoutWaterTank = true;
							break;
						}
					}
					if (houseWithoutWaterTank) {
						dialog.ShowMessage("DEBUG.HAVE_HOUSE_WITHOUT_WATERTANK");
					}
				}

				List<PowerPlant> powerPlants = new List<PowerPlant>();
				powerPlants.AddRange(bazaGO.transform.parent.GetComponentsInChildren<PowerPlant>());
				// Same pruning and check for power plants, with its own debug message.
				if (powerPlants.Count > 0) {
					bool houseWithoutPowerPlant = false;
					foreach (House house in baza.Houses) {
						for (int i = 0; i < house.powerPlants.Count; i++) {
							if (house.powerPlants[i] == null) {
								house.powerPlants.RemoveAt(i);
								i--;
							}
						}
						if (house.powerPlants.Count == 0) {
							houseWithoutPowerPlant = true;
							break;
						}
					}
					if (houseWithoutPowerPlant) {
						dialog.ShowMessage("DEBUG.HAVE_HOUSE_WITHOUT_POWERPLANT");
					}
				}
			}
		}

		// Ticked every frame, in addition to the tick from the curMode setter.
		BaseAudioSystem.Instance.Update();
	}

	private void OnGUI() {
		if (Debug.isDebugBuild) {
			// Debug footer along the bottom 20 pixels, showing the build index, the scene name and
			// the game window size from the settings rectangle.
			BaseGameSettings.RECT windowRect = BaseGameSettings.Instance.GetGameWindowRect();
			GUI.Label(new Rect(0, Screen.height - 20, Screen.width, 20),
				"#" + Application.loadedLevel + ":" + Application.loadedLevelName + "build number 110 + screen: " +
				(windowRect.right - windowRect.left).ToString() + ":" + (windowRect.bottom - windowRect.top).ToString());
		}

		if (show_level_changer) {
			// Lays the level buttons out in columns of 12 rows, roughly centered using integer
			// division. Example: 60 scenes at 1280x720 give 5 columns, startX = 640 - (5/2)*120 =
			// 400 and startY = 360 - 6*20 = 240; scene 13 lands in row 1, column 1.
			int rowsCount = 12;
			int buttonWidth = 120;
			int buttonHeight = 20;
			int columnsCount = Mathf.CeilToInt(Application.levelCount / (float)rowsCount);
			int startX = Mathf.RoundToInt(Screen.width / 2 - columnsCount / 2 * buttonWidth);
			int startY = Mathf.RoundToInt(Screen.height / 2 - rowsCount / 2 * buttonHeight);
			for (int levelIndex = 0; levelIndex < Application.levelCount; levelIndex++) {
				int row = levelIndex % rowsCount;
				int column = Mathf.FloorToInt(levelIndex / rowsCount);
				if (GUI.Button(new Rect(startX + column * buttonWidth, startY + row * buttonHeight, buttonWidth, buttonHeight), LevelNames[levelIndex])) {
					// Loads the scene with that build index.
					Application.LoadLevel(levelIndex);
				}
			}
		}
	}

	/// <summary>
	/// Switches to constructWay only when running in the editor; in a player build the call does
	/// nothing.
	/// </summary>
	private void ConstructWayStart() {
		if (Application.isEditor) {
			curMode = GameMode.constructWay;
		}
	}

	/// <summary>
	/// Toggles only between default and way-select; in any other mode, such as a pause, the call is
	/// ignored. Way-select freezes time completely, and leaving it restores normalTimeScale, not
	/// the previous scale.
	/// </summary>
	private void WSMSwitch() {
		if (curMode == GameMode.def) {
			SwitchRecursiveToWSM(gameObject);
			Time.timeScale = 0.0f;
			curMode = GameMode.waySelect;
		} else if (curMode == GameMode.waySelect) {
			SwitchRecursiveToDef(gameObject);
			Time.timeScale = normalTimeScale;
			curMode = GameMode.def;
		}
	}

	/// <summary>
	/// Toggle: the first call stores the mode and time scale and freezes time, and the next call
	/// restores both. It works from any mode, including dialogPause.
	/// </summary>
	public void SwitchToMenuPause() {
		if (curMode != GameMode.menuPause) {
			gameModeBeforeMenuPause = curMode;
			timeScaleBeforeMenuPause = Time.timeScale;
			Time.timeScale = 0.0f;
			curMode = GameMode.menuPause;
		} else {
			Time.timeScale = timeScaleBeforeMenuPause;
			curMode = gameModeBeforeMenuPause;
		}
	}

	/// <summary>
	/// Ignored during a menu pause. Time is slowed to 0.0001 instead of stopped, so time-scaled
	/// code still advances slightly. Trace: from def at scale 1, this call saves def and 1; a menu
	/// pause then saves dialogPause and 0.0001; closing the menu restores those, and a second call
	/// here returns to def at 1.
	/// </summary>
	public void SwitchToDialogPause() {
		if (curMode == GameMode.menuPause) {
			return;
		}
		if (curMode != GameMode.dialogPause) {
			prevGameMode = curMode;
			prevTimeScale = Time.timeScale;
			Time.timeScale = 0.0001f;
			curMode = GameMode.dialogPause;
		} else {
			Time.timeScale = prevTimeScale;
			curMode = prevGameMode;
		}
	}

	/// <summary>
	/// Walks the whole tree under go. Each MatSwitcher climbs from its parent to the nearest
	/// DeliveriesManager and switches to the way-select material unless that manager's status is
	/// haveNeed or servedNeed. It also switches when no manager is found above it. go must have a
	/// parent when it carries a MatSwitcher.
	/// </summary>
	private void SwitchRecursiveToWSM(GameObject go) {
		MatSwitcher matSwitcher = go.GetComponent<MatSwitcher>();
		if (matSwitcher) {
			bool managerFound = false;
			bool canGoUp = true;
			GameObject current = go.transform.parent.gameObject;
			while (!managerFound && canGoUp) {
				DeliveriesManager deliveriesManager = current.GetComponent<DeliveriesManager>();
				if (deliveriesManager) {
					managerFound = true;
				}
				// The loop ends once a manager is found, even if its status blocks the switch.
				if (deliveriesManager && deliveriesManager.status != DeliveriesManager.DeliveriesManagerStatuses.haveNeed && deliveriesManager.status != DeliveriesManager.DeliveriesManagerStatuses.servedNeed) {
					matSwitcher.SwitchWSM();
				} else if (!current.transform.parent) {
					canGoUp = false;
				} else {
					current = current.transform.parent.gameObject;
				}
			}
			if (!managerFound) {
				matSwitcher.SwitchWSM();
			}
		}
		foreach (Transform child in go.transform) {
			SwitchRecursiveToWSM(child.gameObject);
		}
	}

	/// <summary>
	/// Reverts every MatSwitcher in the tree to its default material, with no status check.
	/// </summary>
	private void SwitchRecursiveToDef(GameObject go) {
		MatSwitcher matSwitcher = go.GetComponent<MatSwitcher>();
		if (matSwitcher) {
			matSwitcher.SwitchDefault();
		}
		foreach (Transform child in go.transform) {
			SwitchRecursiveToDef(child.gameObject);
		}
	}
}
