/*
 * Builds a whole level's object tree at run time from one call to Build(levelNumber). Build resets
 * the static lists, makes the shared waypoint materials, lays out the road graph, and then calls
 * one Make helper per building, plus the HUD, the decorations and the prefabs. The helpers leave
 * their results in static fields that later steps read: the houses get the tanks and plants, the
 * movers get the tunnel, and the destroy button gets the mines. Small helpers (Go, Part, Wp, Link,
 * Icon and the like) create every object, material and waypoint, and each waypoint is recorded in
 * one list that ends up in the WPContainer. Last, a level script is found by name through
 * reflection, its public fields are filled from the static fields, and the root is activated.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Level_<N>: the one town all levels share, built as a scene file would hold it. Roads are waypoints a hundred
// units apart (the game's scale: workers run 150 units a second); every building sits on its own waypoint beside a
// road, with the icons and children its scripts look up. The road block and the hole sit on two cross streets and
// the thug (only in levels 7 and 35, the levels that have one) on a spur, so every building stays reachable; the
// bridge leads to an island where the wagon waits.
// The base is made first and the level object second, so that Baza, then LevelManager, Statistics and the level's
// script start before the rest (the order a Unity project gives them); WPContainer.AllWaypoints is filled in as the
// editor saves it. Prefabs are children of an inactive holder, so that their copies come out active.
public static class LevelScene
{
	/// <summary>
	/// One entry per level, indexed by level - 1, so 55 levels are covered. The entry picks the
	/// level script's name prefix and whether the shore wreck is built. For example, level 13 reads
	/// index 12, "Sea", and looks for SeaLevel13. A level number outside 1..55 throws
	/// IndexOutOfRangeException at the first lookup.
	/// </summary>
	static readonly string[] Lands = {
		"Province", "Province", "Province", "Province", "Province", "Province", "Province", "Province", "Desert", "Desert",
		"Province", "Desert", "Sea", "Sea", "Sea", "Sea", "Sea", "Sea", "Sea", "Province",
		"Province", "Province", "Province", "Province", "Province", "Desert", "Province", "Desert", "Desert", "Desert",
		"Desert", "Sea", "Sea", "Sea", "Desert", "Sea", "Desert", "Province", "Province", "Desert",
		"Desert", "Desert", "Desert", "Desert", "Province", "Province", "Province", "Province", "Province", "Province",
		"Province", "Province", "Province", "Province", "Province" };

	/// <summary>
	/// Set first thing in Build. MakeHouse, MakeThug's caller, MakeDecorations and SetLevelFields
	/// read it afterwards.
	/// </summary>
	static int level;
	/// <summary>
	/// Inactive top-level holder. Every object meant to be copied (workers, couriers, miner icons,
	/// gift, explosion, info panel parts, traces) is parented here rather than under the level
	/// root.
	/// </summary>
	static GameObject prefabs;
	/// <summary>
	/// The "waypoints" object under the level root. Road waypoints, buildings and the base hang
	/// under it, and it carries the WPContainer and the WayShowingSystem.
	/// </summary>
	static GameObject town;
	static LevelManager manager;
	/// <summary>
	/// Every Waypoint2 made through AddWp is appended here in creation order. The list is copied
	/// into the WPContainer once all waypoints exist.
	/// </summary>
	static List<Waypoint2> waypoints;
	/// <summary>
	/// Shared by every waypoint. They must be created before the first AddWp call, which is why
	/// Build makes them before anything else.
	/// </summary>
	static Material blueWP, redWP, boxWP, staticBoxWP;
	/// <summary>
	/// Kept in creation order, because SetLevelFields hands houses out by index from these lists.
	/// </summary>
	static List<House> simpleHouses, brokenHouses, unbuiltHouses;
	static List<Mine> mines;
	static List<WaterTank> waterTanks;
	static List<University> universities;
	/// <summary>
	/// Road waypoints by name: "m0".."m10", "n0".."n10", "sandStart", "thugExit" and "island". Each
	/// Make call looks its street up here, so Roads has to run before any building.
	/// </summary>
	static Dictionary<string, Waypoint2> road;
	static PowerPlant powerPlant;
	static WaterPowerPlant waterPowerPlant;
	static WindmillStateSwitcher windmill;
	static Market market;
	static Watermill watermill;
	static Workshop workshop;
	/// <summary>
	/// Assigned only by MakeThug, which Build calls only for levels 7 and 35.
	/// </summary>
	static Thug thug;
	static TunnelLvl22 tunnel;
	/// <summary>
	/// Waypoints of the road block, the hole and the bridge, kept so SetLevelFields can give them
	/// to fields named after them.
	/// </summary>
	static Waypoint2 block, dirt, bridge;
	static SimpleObjectMover wagon, sandwalker;
	static DynamiteIcon dynamite;
	static DestroyButton destroyButton;
	static GameObject foodButton;
	static Blinker blinker;

	/// <summary>
	/// Single entry point. Fields are reset, the graph and buildings are made in dependency order,
	/// and the level script is wired before the root becomes active. Each call creates a fresh set
	/// of objects; nothing made by an earlier call is removed here.
	/// </summary>
	public static void Build(int levelNumber)
	{
		// The collections are recreated on every call, so lists from a previous build are not
		// reused.
		level = levelNumber;
		waypoints = new List<Waypoint2>();
		simpleHouses = new List<House>();
		brokenHouses = new List<House>();
		unbuiltHouses = new List<House>();
		mines = new List<Mine>();
		waterTanks = new List<WaterTank>();
		universities = new List<University>();
		road = new Dictionary<string, Waypoint2>();
		// Waypoint materials come first because AddWp, reached through every Wp call below,
		// assigns them.
		blueWP = Mat("wpBlue");
		redWP = Mat("wpRed");
		boxWP = Mat("wpBonusBox");
		staticBoxWP = Mat("wpStaticBonusBox");

		GameObject bazaGO = new GameObject("baza");
		GameObject root = new GameObject("level");
		root.active = false;
		manager = root.AddComponent<LevelManager>();
		town = Go("waypoints", root, 0, 0, 0);
		town.AddComponent<WPContainer>();
		town.AddComponent<WayShowingSystem>();
		// The base object was created before the level root but now moves under the town. It
		// therefore shares the root's inactive state until activation.
		bazaGO.transform.parent = town.transform;
		prefabs = new GameObject("prefabs");
		prefabs.active = false;

		// SetManager and Roads must come first: every later Make call reads the manager or a road
		// waypoint.
		SetManager();
		Roads();
		// The base sits beside m4, which is also where the wagon and the sandwalker are sent in
		// MakeMovers.
		MakeBaza(bazaGO, road["m4"]);
		MakeMarket(road["m6"], 100, -80);
		MakeWorkshop(road["m5"], 0, -80);
		// Each building's x matches its street waypoint's x (m1 is at -400). z = -80 puts it south
		// of the main street, 80 north of it, and 220 or 380 south or north of the north street at
		// z = 300.
		simpleHouses.Add(MakeHouse("house1", road["m1"], -400, -80, House.HouseStates.simple));
		simpleHouses.Add(MakeHouse("house2", road["m3"], -200, -80, House.HouseStates.simple));
		simpleHouses.Add(MakeHouse("house3", road["m10"], 500, -80, House.HouseStates.simple));
		brokenHouses.Add(MakeHouse("brokenHouse1", road["m2"], -300, -80, House.HouseStates.broken));
		brokenHouses.Add(MakeHouse("brokenHouse2", road["m7"], 200, -80, House.HouseStates.broken));
		brokenHouses.Add(MakeHouse("brokenHouse3", road["m6"], 100, 80, House.HouseStates.broken));
		brokenHouses.Add(MakeHouse("brokenHouse4", road["n2"], -300, 220, House.HouseStates.broken));
		unbuiltHouses.Add(MakeHouse("unbuiltHouse1", road["m2"], -300, 80, House.HouseStates.unbuilt));
		unbuiltHouses.Add(MakeHouse("unbuiltHouse2", road["m5"], 0, 80, House.HouseStates.unbuilt));
		unbuiltHouses.Add(MakeHouse("unbuiltHouse3", road["n6"], 100, 220, House.HouseStates.unbuilt));
		waterTanks.Add(MakeWaterTank("waterTank1", road["m0"], -500, -80));
		waterTanks.Add(MakeWaterTank("waterTank2", road["n9"], 400, 220));
		windmill = MakeWindmill(road["m8"], 300, 80);
		powerPlant = MakePowerPlant<PowerPlant>("powerPlant", road["m1"], -400, 80);
		// Only the coal power plant is given the windmill. The water power plant keeps the empty
		// list made in MakePowerPlant.
		powerPlant.windmills.Add(windmill);
		waterPowerPlant = MakePowerPlant<WaterPowerPlant>("waterPowerPlant", road["m9"], 400, 80);
		waterPowerPlant.cageObj = new List<GameObject> { Part("waterPowerPlant/cage", waterPowerPlant.gameObject, 430, 80, 0) };
		// Runs after all ten houses, both tanks and both plants exist, so every house gets the
		// same two tanks and both plants.
		foreach (House house in AllHouses())
		{
			house.waterTanks.AddRange(waterTanks);
			house.powerPlants.Add(powerPlant);
			house.powerPlants.Add(waterPowerPlant);
		}
		// Three mines. MakeDestroyButton reads exactly indexes 0 to 2 of this list, and
		// SetLevelFields hands them out in this order.
		mines.Add(MakeMine<Mine>("mine1", road["m8"], 300, -80));
		mines.Add(MakeMine<Mine>("mine2", road["n8"], 300, 220));
		mines.Add(MakeMine<Mine>("mine3", road["n1"], -400, 380));
		// For a "Sea" level such as 13, the wreck is built at n10 on the north side. It is a Mine
		// subtype but is not added to the mines list, so neither the destroy button nor
		// SetLevelFields ever hand it out.
		if (Lands[level - 1] == "Sea")
		{
			// the wreck on the shore: whole from the start, mined until its ore runs out
			BrokenShip ship = MakeMine<BrokenShip>("ship", road["n10"], 500, 380);
			// Marked as built, with 100 ore. Its sprite and materials are taken from the state
			// switcher that MakeMine made for it, so both refer to the same objects.
			ship.isBuild = true;
			ship.totalOre = 100;
			ship.spriteObj = ship.mss.spriteObj;
			ship.materials = ship.mss.materials;
		}
		MakeWatermill(road["n4"], -100, 220);
		// The order of this list matters: index 0 is the university, 1 the build site and 2 the
		// beach. SetLevelFields reads indexes 1 and 2 directly by field name.
		universities.Add(MakeUniversity<University>("university", road["n1"], -400, 220));
		universities.Add(MakeUniversity<BuildSiteOf3dObject>("buildSite", road["n2"], -300, 380));
		universities.Add(MakeUniversity<BeachLvl31>("beach", road["n4"], -100, 380));
		// The tunnel is kept apart from the universities list. It must exist before MakeMovers,
		// which gives it to the sandwalker.
		tunnel = MakeUniversity<TunnelLvl22>("tunnel", road["n0"], -500, 380);
		// The block and the hole each sit halfway between a main-street waypoint (z 0) and the
		// north-street waypoint above it (z 300). Crossing at x 200 or x -200 therefore means
		// passing through them.
		MakeBlock(road["m7"], road["n7"], 200, 150);
		MakeDirt(road["m3"], road["n3"], -200, 150);
		MakeBridge(road["n5"]);
		if (level == 7 || level == 35)
			MakeThug(road["m9"], 400, -70);
		MakeBonusBox(road["m0"], -500, 80);
		MakeMovers();
		// Must follow the mines, since the button stores the first three.
		MakeDestroyButton(road["n8"], 300, 380);
		MakeHud(root);
		MakeDecorations(root);
		// Runs after the town's WayShowingSystem exists and fills in its trace prefabs.
		MakePrefabs();

		// A copy taken after the last waypoint is created. MakeHud, MakeDecorations and
		// MakePrefabs make no waypoints, so the container holds the whole graph.
		town.GetComponent<WPContainer>().AllWaypoints = new List<Waypoint2>(waypoints);
		root.AddComponent<Statistics>();
		SetStatistics(root.GetComponent<Statistics>());
		// The class name is the land, "Level" and a two-digit number. Level 7 gives
		// "ProvinceLevel07" and level 31 gives "SeaLevel32"-style names only for their own index,
		// so level 32 reads index 31, "Sea". The lookup is in the assembly that defines
		// AbstractLevel. A null result leaves the level without a script.
		Type script = typeof(AbstractLevel).Assembly.GetType(Lands[level - 1] + "Level" + level.ToString("00"));
		if (script != null)
		{
			// Fields are filled right after AddComponent while the root is still inactive, so the
			// script has them before it wakes. The cast throws if the found type is not an
			// AbstractLevel.
			SetLevelFields((AbstractLevel)root.AddComponent(script));
		}
		// Activating the root last wakes every component added under it in one go.
		root.active = true;
	}

	// LevelManager's values without a default in code, the prefabs and the interface parts are set in Prefabs and Hud
	static void SetManager()
	{
		// The manager's level number comes from Build. The flat costs, distances and delays below
		// are the same for every level except the targets overridden for level 35.
		manager.levelNumber = level;
		manager.blockCleanCost = 50;
		manager.distOfTouch = 20; // the game's own value (Level01, WSS1ClickLevel): a courier on a bicycle covers 20 a frame
		manager.distToZaval = 40;
		manager.gameMessageDelay = 3;
		manager.levelTargetOre = 1000;
		manager.levelTargetGold = 2000;
		if (level == 35)
		{
			// level 35's targets only price its airport (a workshop), paid from the town's first money
			manager.levelTargetOre = 200;
			manager.levelTargetGold = 500;
		}
		// At most one bonus box at a time, with 90 as the pause between bonus helps.
		manager.maxBonusBoxes = 1;
		manager.timeBetweenBonusHelps = 90;
		// New, empty AudioClip objects fill the music and sound fields; no audio data is loaded
		// here.
		manager.MainMusicAudioClip = new AudioClip();
		manager.MainSoundAudioClip = new AudioClip();
		// Arrows start as an empty list; nothing in this builder adds to it.
		manager.arrows = new List<Arrow>();
	}

	// Main street (m0..m10, z = 0) and north street (n0..n10, z = 300), joined at both ends; the block and the hole
	// sit on two cross streets between them. The wagon's island lies beyond the bridge north of n5.
	static void Roads()
	{
		// Eleven waypoints per street, 100 apart from x = -500 to 500. For example, i = 4 gives m4
		// at (-100, 0), directly above the base at (-100, -80).
		for (int i = 0; i <= 10; i++)
		{
			road["m" + i] = Wp("m" + i, town, -500 + 100 * i, 0);
			road["n" + i] = Wp("n" + i, town, -500 + 100 * i, 300);
			// Each waypoint is linked to its western neighbour, so each street is a chain
			// m0–m1–…–m10.
			if (i > 0)
			{
				Link(road["m" + (i - 1)], road["m" + i]);
				Link(road["n" + (i - 1)], road["n" + i]);
			}
		}
		// Link returns its second argument. The inner call joins m0 to the new w1 at (-500, 150),
		// and the outer call joins n0 to w1. The two streets become a loop through w1 and e1.
		Link(road["n0"], Link(road["m0"], Wp("w1", town, -500, 150)));
		Link(road["n10"], Link(road["m10"], Wp("e1", town, 500, 150)));
		// The sandwalker's start, one step west of n0, at the same spot MakeMovers places it.
		road["sandStart"] = Link(road["n0"], Wp("sandStart", town, -600, 300));
		// The point east of m10 that the thug walks towards when he leaves.
		road["thugExit"] = Link(road["m10"], Wp("thugExit", town, 600, 0));
		// Left unlinked here. MakeBridge joins it to the bridge waypoint, so the island is
		// reachable only across the bridge.
		road["island"] = Wp("island", town, 0, 540);
	}

	static void MakeBaza(GameObject go, Waypoint2 street)
	{
		// The base uses its own object as its waypoint instead of a new child, positioned 80 south
		// of m4.
		go.transform.position = new Vector3(-100, 0, -80);
		Waypoint2 wp = AddWp(go);
		wp.isBaza = true;
		Link(street, wp);
		Baza baza = go.AddComponent<Baza>();
		baza.textColor = Color.white;
		Highlight<BazaHighlight>(go);
		// Radius 35, the same click sphere that Building gives every other building.
		Col(go, 35);
		Part("baza/sprite", go, -100, -90, 0);
		foreach (string name in new[] { "hireWorker", "hireCourier" })
		{
			// Two hire icons at x -130 (worker) and -70 (courier), flanking the base at -100. The
			// ternaries pick each icon's position and character from the loop's name.
			HireCharacterIcon hire = Icon<HireCharacterIcon>(name, go, name == "hireWorker" ? -130 : -70, -40);
			hire.character = name == "hireWorker" ? HireCharacterIcon.Characters.worker : HireCharacterIcon.Characters.courier;
			hire.lightMat = Mat(name + "Light");
			hire.scale = 1.2f;
			// Reads x back from the icon, whose position Icon has just set, so the bar and the
			// info spot line up under their own icon.
			hire.progressBar = Part(name + "/progress", hire.gameObject, hire.transform.position.x, -30, 8);
			hire.infoPanPos = Spot(name + "/info", hire.gameObject, hire.transform.position.x, -10);
		}
		// A charge icon 50 below the base, with the greyed material used when it cannot be used.
		BazaUtilityChargeIcon charge = Icon<BazaUtilityChargeIcon>("baza/charge", go, -100, -130);
		charge.inaccessibleMat = Mat("chargeDark");
	}

	static void MakeMarket(Waypoint2 street, float x, float z)
	{
		// The market's waypoint at m6 (x 100), on the south side.
		GameObject go = Building("market", street, x, z);
		market = go.AddComponent<Market>();
		market.fontMat = Mat("marketFont");
		market.propGOStartPos = Go("market/offers", go, x, z - 60, 0);
		Highlight<DefHighlight>(go);
		foreach (string name in new[] { "goldToOreSPIcon", "oreToGoldSPIcon" })
		{
			// The two trade icons sit 30 either side of the market. For example, x 100 gives 70
			// for gold-to-ore and 130 for ore-to-gold.
			float ix = name == "goldToOreSPIcon" ? x - 30 : x + 30;
			AzisIcon azis = Icon<AzisIcon>(name, go, ix, z + 40);
			// Each trade icon is its own highlight sprite and can be selected.
			azis.highlightSprite = azis.gameObject;
			azis.canBeSelected = true;
			azis.attractingMat = Mat(name + "Attracting");
			azis.iconMat = Mat(name);
			azis.iconDarkMat = Mat(name + "Dark");
			azis.matScale = Mat("scale");
			azis.matAlpha = Mat("alpha");
			azis.matAppear = Mat("appear");
			azis.progressBar = Part(name + "/progress", azis.gameObject, ix, z + 55, 8);
			// A proposal plate under each icon, starting with its renderer and its collider off.
			// Its two text children sit 8 left (gold) and 8 right (ore) of the icon's x.
			GameObject plate = Part("plate", azis.gameObject, ix, z - 60, 8);
			plate.renderer.enabled = false;
			Col(plate, 10).enabled = false;
			plate.AddComponent<ProposalButton>();
			foreach (string value in new[] { "goldValue", "oreValue" })
			{
				GameObject text = Go(value, plate, ix + (value == "goldValue" ? -8 : 8), z - 60, 8);
				text.AddComponent<MeshRenderer>().material = Mat(value);
				text.AddComponent<TextMesh>();
			}
		}
		GameObject attention = Part("market/attention", go, x, z + 25, 8);
		attention.AddComponent<AttetionAzisIcon>();
		Part("market/attention/mark", attention, x, z + 27, 8);
		MarketClickDeliveryIcon food = Icon<MarketClickDeliveryIcon>("market/food", go, x + 40, z);
		food.transparent = Mat("transparent");
		// Kept so that SetLevelFields can give it to a GameObject field named "deliveryButton".
		foodButton = food.gameObject;
		Part("market/food/attention", foodButton, x + 40, z + 15, 8).AddComponent<AttentionClickDeliveryIcon>();
		dynamite = Icon<DynamiteIcon>("dynamite", go, x - 40, z);
		dynamite.dynamiteGoldPrice = 300;
		dynamite.infoPanPos = Spot("dynamite/info", dynamite.gameObject, x - 40, z + 20);
		// The dynamite icon starts inactive. SetLevelFields gives it to any DynamiteIcon field of
		// the level script.
		dynamite.gameObject.active = false;
	}

	static void MakeWorkshop(Waypoint2 street, float x, float z)
	{
		GameObject go = Building("workshop", street, x, z);
		workshop = go.AddComponent<Workshop>();
		Highlight<DefHighlight>(go);
		// The workshop's pay icon and its info spot, 35 and 55 above the building.
		WorkroomIcon pay = Icon<WorkroomIcon>("workshop/pay", go, x, z + 35);
		pay.infoPanPos = Spot("workshop/pay/info", pay.gameObject, x, z + 55);
	}

	// a house, its build zone with the places where the workers stand, its sprite and its icons
	static House MakeHouse(string name, Waypoint2 street, float x, float z, House.HouseStates state)
	{
		// -1 when the building lies south of its street, +1 when north. The zone, positions and
		// sprite are mirrored with it. For example, house1 at z -80 beside m1 (z 0) gets -1: its
		// zone is at -120 and its sprite at -70.
		float side = z < street.transform.position.z ? -1 : 1;
		GameObject go = Building(name, street, x, z);
		// Broken houses mark their waypoint as a broken building, unbuilt ones as a build area,
		// and simple ones as a house.
		go.GetComponent<Waypoint2>().status = state == House.HouseStates.broken ? Waypoint2.WPStatuses.isBrokenBuilding
			: state == House.HouseStates.unbuilt ? Waypoint2.WPStatuses.isBuildArea : Waypoint2.WPStatuses.isHouse;
		House house = go.AddComponent<House>();
		house.status = state;
		// Each house gets its own deliveries manager pointing back at it.
		DeliveriesManager deliveries = go.AddComponent<DeliveriesManager>();
		deliveries.houseObj = house;
		HouseHighlight highlight = Highlight<HouseHighlight>(go);
		highlight.blueHighlight = Mat("blueHighlight");
		highlight.yellowHighlight = Mat("yellowHighlight");

		// The zone waypoint is linked only to the house's own waypoint, so workers reach it
		// through the house.
		Waypoint2 zone = Link(go.GetComponent<Waypoint2>(), Wp(name + "/zone", go, x, z + 40 * side));
		HouseStateSwitcher switcher = zone.gameObject.AddComponent<HouseStateSwitcher>();
		house.stateSwitcher = switcher;
		switcher.house = house;
		switcher.houseObj = go;
		switcher.houseWP = go.GetComponent<Waypoint2>();
		switcher.thisWP = zone;
		switcher.currentState = state;
		// Three worker positions around the zone, returned as their GameObjects.
		switcher.positions = Positions(name, zone, x, z + 40 * side, 3);
		switcher.spriteObj = Part(name + "/sprite", go, x, z - 10 * side, 0);
		switcher.dustStorm = Dust(name + "/dust", go, x, z);
		switcher.houseBrokenMat = Mat("houseBroken");
		switcher.houseMat = Mat("house");
		switcher.houseBuildAreaMat = Mat("houseBuildArea");
		switcher.houseWaterUpgradedMat = Mat("houseWaterUpgraded");
		switcher.houseElUpgradedMat = Mat("houseElUpgraded");
		switcher.houseFullUpgradedMat = Mat("houseFullUpgraded");
		// Broken and unbuilt houses also get their own component, added disabled and given the
		// same switcher. Simple houses get neither.
		if (state == House.HouseStates.broken)
		{
			BrokenDomik old = go.AddComponent<BrokenDomik>();
			old.stateSwitcher = switcher;
			old.enabled = false;
		}
		else if (state == House.HouseStates.unbuilt)
		{
			HouseBuildArea old = go.AddComponent<HouseBuildArea>();
			old.stateSwitcher = switcher;
			old.enabled = false;
		}

		// The upper row, at z + 30, holds repair, water, power and food at x -30, -10, 10 and 30.
		// The lower row, at z - 30, holds mail, mail receiver, money and the mail attention mark.
		BrokenHouseIcon repair = Icon<BrokenHouseIcon>(name + "/repair", go, x - 30, z + 30);
		Marks(repair);
		repair.buildMat = Mat("build");
		repair.buildDarkMat = Mat("buildDark");
		repair.repairMat = Mat("repair");
		repair.repairDarkMat = Mat("repairDark");
		repair.infoPanPos = Spot(name + "/repair/info", repair.gameObject, x - 30, z + 50);
		// Level 9 gets WaterUpgradeIcon9lvl. The variable is typed as WaterUpgradeIcon, so the
		// rest of the setup is the same for both.
		WaterUpgradeIcon water = level == 9 ? Icon<WaterUpgradeIcon9lvl>(name + "/water", go, x - 10, z + 30) : Icon<WaterUpgradeIcon>(name + "/water", go, x - 10, z + 30);
		Marks(water);
		water.transparentMat = Mat("waterTransparent");
		// Both upgrade icons use half transparency.
		water.explainTransparency = 0.5f;
		water.infoPanPos = Spot(name + "/water/info", water.gameObject, x - 10, z + 50);
		ElUpgradeIcon el = Icon<ElUpgradeIcon>(name + "/el", go, x + 10, z + 30);
		Marks(el);
		el.transparentMat = Mat("elTransparent");
		el.explainTransparency = 0.5f;
		el.infoPanPos = Spot(name + "/el/info", el.gameObject, x + 10, z + 50);
		ClickDeliveryIcon food = Icon<ClickDeliveryIcon>(name + "/food", go, x + 30, z + 30);
		food.infoPanPos = Spot(name + "/food/info", food.gameObject, x + 30, z + 50);
		food.pathDeliveryMat = Mat("pathDelivery");
		food.shinyMat = Mat("foodShiny");
		food.muddyMat = Mat("foodMuddy");
		MailDeliveryIcon mail = Icon<MailDeliveryIcon>(name + "/mail", go, x - 30, z - 30);
		mail.transparent = Mat("transparent");
		mail.infoPanPos = Spot(name + "/mail/info", mail.gameObject, x - 30, z - 50);
		MailRecieverIcon mailTo = Icon<MailRecieverIcon>(name + "/mailTo", go, x - 10, z - 30);
		mailTo.okIcon = Part(name + "/mailTo/ok", mailTo.gameObject, x - 10, z - 40, 8);
		MoneyIcon money = Icon<MoneyIcon>(name + "/money", go, x + 10, z - 30);
		// The money icon pulses up to 1.2 times its size in 0.6-long cycles, with its bar, tick
		// mark and info spot stacked below it.
		money.maxScale = 1.2f;
		money.pulseCycleTime = 0.6f;
		money.transparentMat = Mat("transparent");
		money.moneyIconMat = Mat("money");
		money.moneyIconDarkMat = Mat("moneyDark");
		money.progressBar = Part(name + "/money/progress", money.gameObject, x + 10, z - 40, 8);
		money.okIcon = Part(name + "/money/ok", money.gameObject, x + 10, z - 45, 8);
		money.infoPanPos = Spot(name + "/money/info", money.gameObject, x + 10, z - 50);
		Part(name + "/mailAttention", go, x + 30, z - 30, 8).AddComponent<HouseMailDeliveryAttractor>();
		return house;
	}

	static WaterTank MakeWaterTank(string name, Waypoint2 street, float x, float z)
	{
		GameObject go = Building(name, street, x, z);
		// A tank starts as an unbuilt build area whose target state is ready.
		go.GetComponent<Waypoint2>().status = Waypoint2.WPStatuses.isBuildArea;
		WaterTank tank = go.AddComponent<WaterTank>();
		tank.status = WaterTank.WaterTankStatuses.unbuilt;
		tank.targetStatus = WaterTank.WaterTankStatuses.ready;
		tank.spriteObj = SpritePart(name + "/sprite", go, x, z);
		tank.waterTankMat = Mat("waterTank");
		tank.waterTankWSMMat = Mat("waterTankWSM");
		tank.waterTankBuildAreaMat = Mat("waterTankBuildArea");
		tank.waterTankBuildAreaWSMMat = Mat("waterTankBuildAreaWSM");
		// Starts empty, while `positions` gets two linked worker waypoints.
		tank.unusedPositions = new List<GameObject>();
		tank.positions = Positions(name, go.GetComponent<Waypoint2>(), x, z, 2);
		tank.dustStorm = Dust(name + "/dust", go, x, z);
		Highlight<DefHighlight>(go);
		BrokenWaterTankIcon icon = Icon<BrokenWaterTankIcon>(name + "/build", go, x, z + 35);
		Marks(icon);
		icon.infoPanPos = Spot(name + "/build/info", icon.gameObject, x, z + 55);
		return tank;
	}

	/// <summary>
	/// T is PowerPlant or a subtype such as WaterPowerPlant. Both share this setup, including the
	/// same material names.
	/// </summary>
	static T MakePowerPlant<T>(string name, Waypoint2 street, float x, float z) where T : PowerPlant
	{
		GameObject go = Building(name, street, x, z);
		go.GetComponent<Waypoint2>().status = Waypoint2.WPStatuses.isBuildArea;
		T plant = go.AddComponent<T>();
		plant.spriteObj = SpritePart(name + "/sprite", go, x, z);
		plant.powerPlantMat = Mat("powerPlant");
		plant.powerPlantWSMMat = Mat("powerPlantWSM");
		plant.powerPlantBuildAreaMat = Mat("powerPlantBuildArea");
		plant.powerPlantBuildAreaWSMMat = Mat("powerPlantBuildAreaWSM");
		plant.positions = Positions(name, go.GetComponent<Waypoint2>(), x, z, 2);
		plant.dustStorm = Dust(name + "/dust", go, x, z);
		// A fresh empty list per plant. Build adds the windmill to the coal plant only after this
		// call returns.
		plant.windmills = new List<WindmillStateSwitcher>();
		Highlight<DefHighlight>(go);
		BulidPowerPlantIcon icon = Icon<BulidPowerPlantIcon>(name + "/build", go, x, z + 35);
		Marks(icon);
		icon.buildMat = Mat("build");
		icon.buildDarkMat = Mat("buildDark");
		icon.infoPanPos = Spot(name + "/build/info", icon.gameObject, x, z + 55);
		return plant;
	}

	static WindmillStateSwitcher MakeWindmill(Waypoint2 street, float x, float z)
	{
		GameObject go = Building("windmill", street, x, z);
		// The two worker waypoints are linked into the windmill's waypoint. The returned list is
		// not stored.
		Positions("windmill", go.GetComponent<Waypoint2>(), x, z, 2);
		WindmillStateSwitcher switcher = go.AddComponent<WindmillStateSwitcher>();
		switcher.spriteObj = Part("windmill/sprite", go, x, z, 0);
		switcher.dustStorm = Dust("windmill/dust", go, x, z);
		switcher.parts = new List<GameObject>();
		// Three parts, 10 apart, centred on the windmill's x and 10 north of it.
		for (int i = 0; i < 3; i++)
		{
			switcher.parts.Add(Part("windmill/part" + i, go, x - 10 + 10 * i, z + 10, 8));
		}
		Highlight<DefHighlight>(go);
		WindmillRepairIcon icon = Icon<WindmillRepairIcon>("windmill/repair", go, x, z + 35);
		Marks(icon);
		icon.buildMat = Mat("build");
		icon.buildDarkMat = Mat("buildDark");
		icon.infoPanPos = Spot("windmill/repair/info", icon.gameObject, x, z + 55);
		return switcher;
	}

	// a broken mine: its state switcher (a waypoint that links itself to the mine's street) with the workers' places,
	// the repair icon, the ore bag icon, the chunk icon, the miner icons (drawn by the mine) and its progress bar
	static T MakeMine<T>(string name, Waypoint2 street, float x, float z) where T : Mine
	{
		// The same side rule as in MakeHouse. For example, mine3 at z 380 beside n1 (z 300) gets
		// +1, so its switcher waypoint is at 420.
		float side = z < street.transform.position.z ? -1 : 1;
		GameObject go = Building(name, street, x, z);
		go.GetComponent<Waypoint2>().isMine = true;
		T mine = go.AddComponent<T>();
		// Up to three workers, with 15 as the base working time and 30 as the worker wait.
		mine.maxWorkers = 3;
		mine.baseWorkingTime = 15;
		mine.useWorkerTime = true;
		mine.waitWorkerTime = 30;
		mine.EmptyMineIconLifetime = 3;
		// Working smoke, broken smoke and light are separate particle systems at the mine's
		// position.
		mine.smokeWorking = Go(name + "/smoke", go, x, z, 0).AddComponent<ParticleSystem>();
		mine.smokeBroken = Go(name + "/brokenSmoke", go, x, z, 0).AddComponent<ParticleSystem>();
		mine.lightEmitter = Go(name + "/light", go, x, z, 0).AddComponent<ParticleSystem>();
		WorkerPlaces(mine, name, x, z, side);
		Highlight<DefHighlight>(go);

		// Created as a child of the mine with no link here, unlike the house zone. Only its three
		// positions are linked to it.
		Waypoint2 switcherWP = Wp(name + "/switcher", go, x, z + 40 * side);
		switcherWP.status = Waypoint2.WPStatuses.isBrokenBuilding;
		Positions(name, switcherWP, x, z + 40 * side, 3);
		MineStateSwitcher switcher = switcherWP.gameObject.AddComponent<MineStateSwitcher>();
		mine.mss = switcher;
		// The mine's sprite belongs to the switcher. For a wreck, Build copies these references
		// onto the ship itself.
		switcher.spriteObj = SpritePart(name + "/sprite", go, x, z);
		switcher.dustStorm = Dust(name + "/dust", go, x, z);
		switcher.materials = new List<Material>();
		switcher.materialsWSM = new List<Material>();
		// Four materials of each kind, named mine0..mine3 and mineWSM0..mineWSM3.
		for (int i = 0; i < 4; i++)
		{
			switcher.materials.Add(Mat("mine" + i));
			switcher.materialsWSM.Add(Mat("mineWSM" + i));
		}

		// The repair icon and the ore bag sit 20 left and right above the mine. The ore chunk icon
		// sits 35 east at the mine's own z.
		MineRepairIcon repair = Icon<MineRepairIcon>(name + "/repair", go, x - 20, z + 35);
		Marks(repair);
		repair.infoPanPos = Spot(name + "/repair/info", repair.gameObject, x - 20, z + 55);
		MineIcon bag = Icon<MineIcon>(name + "/bag", go, x + 20, z + 35);
		bag.transparentMat = Mat("transparent");
		bag.moneyIconMat = Mat("oreBag");
		bag.moneyIconDarkMat = Mat("oreBagDark");
		bag.progressBar = Part(name + "/bag/progress", bag.gameObject, x + 20, z + 45, 8);
		bag.okIcon = Part(name + "/bag/ok", bag.gameObject, x + 20, z + 50, 8);
		bag.infoPanPos = Spot(name + "/bag/info", bag.gameObject, x + 20, z + 55);
		bag.maxScale = 1.2f;
		bag.pulseCycleTime = 0.6f;
		OreChunkIcon chunk = Icon<OreChunkIcon>(name + "/chunk", go, x + 35, z);
		// One material per bag size, bag1 to bag4.
		chunk.bag1 = Mat("bag1");
		chunk.bag2 = Mat("bag2");
		chunk.bag3 = Mat("bag3");
		chunk.bag4 = Mat("bag4");
		chunk.valuesInfoPanTransform = Spot(name + "/chunk/info", chunk.gameObject, x + 35, z + 20);
		return mine;
	}

	static void MakeWatermill(Waypoint2 street, float x, float z)
	{
		GameObject go = Building("watermill", street, x, z);
		watermill = go.AddComponent<Watermill>();
		watermill.ThisWP = go.GetComponent<Waypoint2>();
		watermill.currentState = Watermill.States.IsBroken;
		Highlight<DefHighlight>(go);
		// The watermill's switcher waypoint is 40 south of it and linked to it. For the watermill
		// at z 220 beside n4 that is z 180, between the building and the north street.
		Waypoint2 switcherWP = Link(go.GetComponent<Waypoint2>(), Wp("watermill/switcher", go, x, z - 40));
		switcherWP.status = Waypoint2.WPStatuses.isBrokenBuilding;
		WatermillStatusSwitcher switcher = switcherWP.gameObject.AddComponent<WatermillStatusSwitcher>();
		switcher.thisWP = switcherWP;
		switcher.Positions = Positions("watermill", switcherWP, x, z - 40, 3);
		watermill.switcher = switcher;
		watermill.Watermillsprite = SpritePart("watermill/sprite", go, x, z);
		// A wheel 20 east of the mill, with four blank 64×64 frames at fps 10. It starts inactive.
		GameObject wheel = Part("watermill/wheel", go, x + 20, z, 0);
		WatermillWheel turning = wheel.AddComponent<WatermillWheel>();
		turning.fps = 10;
		turning.frames = new Texture[] { Tex(64, 64), Tex(64, 64), Tex(64, 64), Tex(64, 64) };
		wheel.active = false;
		watermill.WatermillWheel = wheel;
		watermill.dustStorm = Dust("watermill/dust", go, x, z);
		// Eight materials: fixed, broken, upgraded and build-area, each in a plain and a WSM
		// variant.
		watermill.fixed_watermill = Mat("watermillFixed");
		watermill.broken_watermill = Mat("watermillBroken");
		watermill.upgraded_watermill = Mat("watermillUpgraded");
		watermill.BuildArea_watermill = Mat("watermillBuildArea");
		watermill.fixedWSM_watermill = Mat("watermillFixedWSM");
		watermill.brokenWSM_watermill = Mat("watermillBrokenWSM");
		watermill.upgradedWSM_watermill = Mat("watermillUpgradedWSM");
		watermill.BuildAreaWSM_watermill = Mat("watermillBuildAreaWSM");
		WatermillIcon icon = Icon<WatermillIcon>("watermill/repair", go, x, z + 35);
		Marks(icon);
		icon.infoPanPos = Spot("watermill/repair/info", icon.gameObject, x, z + 55);
	}

	// a staged building: its places for the workers, miner icons, progress bar and stages
	static T MakeUniversity<T>(string name, Waypoint2 street, float x, float z) where T : University
	{
		// Same side rule as the houses. The beach at z 380 beside n4 gets +1, the university at z
		// 220 beside n1 gets -1.
		float side = z < street.transform.position.z ? -1 : 1;
		GameObject go = Building(name, street, x, z);
		go.GetComponent<Waypoint2>().status = Waypoint2.WPStatuses.isBuildArea;
		T building = go.AddComponent<T>();
		building.buildPos = new List<Waypoint2>();
		// The three linked worker waypoints become the building's build positions, stored as
		// Waypoint2 rather than GameObject.
		foreach (GameObject pos in Positions(name, go.GetComponent<Waypoint2>(), x, z, 3))
		{
			building.buildPos.Add(pos.GetComponent<Waypoint2>());
		}
		// Every staged building here costs 1000 gold and 500 ore, with 60 as its base working
		// time.
		building.totalGoldPrice = 1000;
		building.totalOrePrice = 500;
		building.baseWorkingTime = 60;
		building.workerStayPosTime = 0;
		// Only the beach is labelled "Beach". The university, the build site and the tunnel are
		// all labelled "University".
		building.objectName = name == "beach" ? "Beach" : "University";
		building.infoPanPos = Spot(name + "/info", go, x, z + 50);
		building.spriteObject = Part(name + "/sprite", go, x, z, 0);
		building.materials = new List<Material>();
		// Five stage materials named after the building, such as university0..university4.
		for (int i = 0; i < 5; i++)
		{
			building.materials.Add(Mat(name + i));
		}
		WorkerPlaces(building, name, x, z, side);
		Highlight<DefHighlight>(go);
		// The `as` checks give subtype-only parts: three stage objects for the build site, four
		// hidden items and a two-worker start for the beach, and a second sprite for the tunnel.
		BuildSiteOf3dObject site = building as BuildSiteOf3dObject;
		if (site != null)
		{
			for (int i = 0; i < 3; i++)
			{
				site.states.Add(Part(name + "/stage" + i, go, x, z + 5 * i, 0));
			}
		}
		BeachLvl31 beach = building as BeachLvl31;
		if (beach != null)
		{
			beach.minWorkersToStart = 2;
			beach.BeachItems = new List<GameObject>();
			for (int i = 0; i < 4; i++)
			{
				GameObject item = Part(name + "/item" + i, go, x - 15 + 10 * i, z, 0);
				item.renderer.enabled = false;
				beach.BeachItems.Add(item);
			}
		}
		TunnelLvl22 tunnelBuilding = building as TunnelLvl22;
		if (tunnelBuilding != null)
		{
			tunnelBuilding.SpriteObj2 = Part(name + "/sprite2", go, x + 20, z, 0);
			tunnelBuilding.sprite2Material = Mat("tunnelBuilt");
		}
		// An exact type test, so only the plain university gets the scaffold and the airship,
		// never one of its subtypes.
		if (typeof(T) == typeof(University))
		{
			UniversityScaffold scaffold = Go(name + "/scaffold", go, x, z, 0).AddComponent<UniversityScaffold>();
			scaffold.university = building;
			scaffold.presentOfTimeShowing = 30;
			scaffold.presentOfTimeHiding = 30;
			// Four scaffold pieces, 10 apart and hidden at first.
			for (int i = 0; i < 4; i++)
			{
				GameObject item = Part(name + "/scaffold" + i, scaffold.gameObject, x - 15 + 10 * i, z - 5, 0);
				item.renderer.enabled = false;
				scaffold.objectsOfScaffold.Add(item);
			}
			Part(name + "/airship", go, x, z + 20, 0).AddComponent<UniversitysAirShip>();
		}
		return building;
	}

	// the miner icon prefab of a building (named after it, so that its drawn icons have names of their own) and its progress bar
	static void WorkerPlaces(AbstractWorkerAssignableBuilding building, string name, float x, float z, float side)
	{
		// The prefab sits in the inactive prefabs holder at the origin. Its name, such as
		// "mine1/miner", is also the name of its own material.
		GameObject icon = Part(name + "/miner", prefabs, 0, 0, 8);
		Col(icon, 10);
		MinerIcon miner = icon.AddComponent<MinerIcon>();
		miner.minerMat = Mat("miner");
		miner.noMinerMat = Mat("noMiner");
		miner.fireMinerMat = Mat("fireMiner");
		miner.minerInWayMat = Mat("minerInWay");
		building.minerIcon = icon;
		// The icon row's offset mirrors with the side. For mine1 south of the main street (side
		// -1) the z offset is +30, towards the street, and each further icon moves 20 along x.
		building.iconsPosition = new Vector3(-20, 20, -30 * side);
		building.iconsStep = new Vector3(20, 0, 0);
		// The progress bar sits 20 towards the street. For mine1 at z -80 that is z -60, with its
		// full and empty parts at the same spot.
		GameObject bar = Go(name + "/progress", building.gameObject, x, z - 20 * side, 0);
		ProgressBar progress = bar.AddComponent<ProgressBar>();
		progress.full = Part(name + "/progress/full", bar, x, z - 20 * side, 0);
		progress.empty = Part(name + "/progress/empty", bar, x, z - 20 * side, 0);
		progress.attentionMat = Mat("progressAttention");
		progress.zPosEmpty = -10;
		progress.zPosFull = 10;
	}

	// the road block: the stone, the dust, the breaking stone, its cleaning icon and the ore bag left behind
	static void MakeBlock(Waypoint2 south, Waypoint2 north, float x, float z)
	{
		// The block's waypoint is linked first to m7 by Building, then to n7. The cross street is
		// therefore m7 – block – n7, with no direct m7–n7 link.
		GameObject go = Building("block1", south, x, z);
		block = go.GetComponent<Waypoint2>();
		Link(north, block);
		block.isBlock = true;
		Block stone = go.AddComponent<Block>();
		stone.stone = Part("block1/stone", go, x, z, 0);
		stone.infoPanPos = Spot("block1/info", go, x, z + 50);
		block.dust = Dust("block1/dust", go, x, z);
		Highlight<DefHighlight>(go);
		Red(go);
		GameObject breaking = Go("block1/breaking", go, x, z, 8);
		breaking.AddComponent<Animation>();
		breaking.AddComponent<BreakingStone>().speed = 1;
		Part("polySurface5", breaking, x, z - 5, 8);
		CleanBlockIcon clean = Icon<CleanBlockIcon>("block1/clean", go, x, z + 30);
		Marks(clean);
		// The cleaning icon reuses the stone's info spot rather than making its own.
		clean.infoPanPos = stone.infoPanPos;
		ZavalOreChunkIcon ore = Icon<ZavalOreChunkIcon>("block1/ore", go, x + 30, z);
		ore.valuesInfoPanTransform = Spot("block1/ore/info", ore.gameObject, x + 30, z + 20);
		// The block waypoint keeps the ore bag icon that is left behind once it is cleared.
		block.oreChunkBag = ore;
	}

	static void MakeDirt(Waypoint2 south, Waypoint2 north, float x, float z)
	{
		GameObject go = Building("dirt1", south, x, z);
		dirt = go.GetComponent<Waypoint2>();
		// Same cross-street pattern as the block: m3 – hole – n3.
		Link(north, dirt);
		dirt.isDirt = true;
		// The hole is flagged as a block as well as dirt.
		dirt.isBlock = true;
		dirt.dust = Dust("dirt1/dust", go, x, z);
		Dirt hole = go.AddComponent<Dirt>();
		hole.spriteObj = Part("dirt1/sprite", go, x, z, 0);
		hole.materials = new List<Material>();
		hole.materialsWSM = new List<Material>();
		// Four stage materials of each kind, dirt0..dirt3 and dirtWSM0..dirtWSM3.
		for (int i = 0; i < 4; i++)
		{
			hole.materials.Add(Mat("dirt" + i));
			hole.materialsWSM.Add(Mat("dirtWSM" + i));
		}
		Highlight<DefHighlight>(go);
		Red(go);
		CleanBlockIcon clean = Icon<CleanBlockIcon>("dirt1/clean", go, x, z + 30);
		Marks(clean);
		clean.infoPanPos = Spot("dirt1/clean/info", clean.gameObject, x, z + 50);
	}

	// the broken bridge beside n5; the bridge's own waypoint (impassable until repaired) links n5 with the island
	static void MakeBridge(Waypoint2 street)
	{
		// The building's clickable waypoint is at (60, 380), beside the path. The passable bridge
		// waypoint is created separately at (0, 420), straight north of n5.
		GameObject go = Building("brokenBridge", street, 60, 380);
		BrokenBridge broken = go.AddComponent<BrokenBridge>();
		broken.status = BrokenBridge.BrokenBridgeStatuses.broken;
		broken.positions = Positions("brokenBridge", go.GetComponent<Waypoint2>(), 60, 380, 3);
		broken.dustStorm = Dust("brokenBridge/dust", go, 0, 420);
		broken.highlight = Highlight<DefHighlight>(go);
		for (int i = 0; i < 2; i++)
		{
			broken.spriteObjs.Add(Part("brokenBridge/part" + i, go, -10 + 20 * i, 420, 0));
		}
		for (int i = 0; i < 6; i++)
		{
			broken.bridgeMats.Add(Mat("bridge" + i));
		}
		// The path is n5 – bridge – island (0, 540). The flag on the next lines keeps the bridge
		// waypoint impassable until the bridge is repaired.
		bridge = Link(street, Wp("bridge", go, 0, 420));
		Link(road["island"], bridge);
		bridge.isImpassable = true;
		Red(bridge.gameObject);
		// The bridge waypoint's own object is the one the broken bridge shows when repaired.
		broken.repairedBridgeGO = bridge.gameObject;
		BrokenBrigeIcon icon = Icon<BrokenBrigeIcon>("brokenBridge/repair", go, 60, 415);
		Marks(icon);
		icon.infoPanPos = Spot("brokenBridge/repair/info", icon.gameObject, 60, 435);
	}

	// the thug stands on a spur beside the main street (he blocks it until paid off) and robs couriers passing m9
	static void MakeThug(Waypoint2 street, float x, float z)
	{
		// Linked to m9 alone, so his waypoint is a dead end off the street. Marking it as a block
		// does not cut the main street.
		GameObject go = Building("thug", street, x, z);
		go.GetComponent<Waypoint2>().isBlock = true;
		thug = go.AddComponent<Thug>();
		// The thug reacts within 75, three quarters of the 100 between street waypoints.
		thug.reactingDist = 75;
		thug.thug = Part("thug/man", go, x, z - 10, 0);
		thug.thug.AddComponent<Animation>();
		thug.thug.AddComponent<SimpleObjectMover>();
		thug.big_bag = Part("thug/bigBag", go, x - 5, z - 20, 0);
		thug.small_bag = Part("thug/smallBag", go, x + 5, z - 20, 0);
		// He walks off towards thugExit, east of m10.
		thug.directionToGoAway = road["thugExit"].transform;
		Highlight<DefHighlight>(go);
		Red(go);
		ThugIcon pay = Icon<ThugIcon>("thug/pay", go, x, z - 40);
		Marks(pay);
		pay.infoPanPos = Spot("thug/pay/info", pay.gameObject, x, z - 60);
	}

	static void MakeBonusBox(Waypoint2 street, float x, float z)
	{
		// A static bonus box on layer 0, north of m0, linked only to m0.
		Waypoint2 wp = Link(street, Wp("box1", town, x, z, 0));
		wp.gameObject.AddComponent<BonusBox>().isStatic = true;
		Part("box1/sprite", wp.gameObject, x, z, 0);
		Icon<GiftIcon>("box1/gift", wp.gameObject, x, z + 30);
	}

	// the wagon waits on the island for the way to the base (level 4); the sandwalker sets out when the tunnel is built
	static void MakeMovers()
	{
		// The wagon is parented to the level root and starts on the island at (0, 540). It, like
		// the sandwalker, is sent to m4, the base's street waypoint.
		GameObject cart = Part("wagon", manager.gameObject, 0, 540, 0);
		wagon = cart.AddComponent<SimpleObjectMover>();
		wagon.destinationWP = road["m4"];
		Part("wagon/wheel", cart, 10, 540, 0).AddComponent<WagonWheel>();
		// The sandwalker starts at sandStart's position (-600, 300). The tunnel is its trigger, so
		// MakeMovers must run after the tunnel is built.
		GameObject walker = Part("sandwalker", manager.gameObject, -600, 300, 8);
		walker.AddComponent<Animation>();
		sandwalker = walker.AddComponent<SimpleObjectMover>();
		sandwalker.destinationWP = road["m4"];
		TravelingSandwalker travel = walker.AddComponent<TravelingSandwalker>();
		travel.movingTriggerBilding = tunnel;
	}

	// level 50's button that blows up the three mines: beside a rock waypoint north of n8, hidden until the level shows it
	static void MakeDestroyButton(Waypoint2 street, float x, float z)
	{
		// The rock waypoint is linked to n8 alone, 80 north of it.
		Waypoint2 rock = Link(street, Wp("rock", town, x, z));
		GameObject go = Part("destroyButton", rock.gameObject, x, z + 20, 0);
		Col(go, 20);
		destroyButton = go.AddComponent<DestroyButton>();
		destroyButton.sprite = Go("destroyButton/sprite", go, x, z + 20, 0);
		// Eleven button materials and eleven explosion spots, 10 apart. For x 300 the spots run
		// from 250 to 350.
		Material[] parts = new Material[11];
		destroyButton.explPositions = new Transform[11];
		for (int i = 0; i < 11; i++)
		{
			parts[i] = Mat("destroyButton" + i);
			destroyButton.explPositions[i] = Spot("destroyButton/expl" + i, go, x - 50 + 10 * i, z + 30);
		}
		destroyButton.sprite.AddComponent<MeshRenderer>().materials = parts;
		// The explosion is a prefab in the inactive holder, with a Detonator on it.
		destroyButton.expl = Go("explosion", prefabs, 0, 0, 0);
		destroyButton.expl.AddComponent<Detonator>();
		destroyButton.transparent = Mat("transparent");
		destroyButton.transparent.mainTexture = Tex(64, 64);
		// Needs all three entries of the mines list and throws if fewer were built.
		destroyButton.mines = new GameObject[] { mines[0].gameObject, mines[1].gameObject, mines[2].gameObject };
		destroyButton.infoPanPos = Spot("destroyButton/info", go, x, z + 50);
		go.active = false;
	}

	// the HUD: counters, the menu button, the corners, the medals, the time bar, the dialog, the cursor and the blinker
	static void MakeHud(GameObject root)
	{
		GameObject holder = Go("camer-pos-system", root, 0, 0, 0);
		GameObject camera = Go("camera", holder, 0, 0, 0);
		// Copies the position and rotation of the scene's main camera, so a camera found by
		// Camera.main must already exist.
		camera.transform.position = holder.transform.position = Camera.main.transform.position;
		camera.transform.rotation = Camera.main.transform.rotation;
		Dialog dialog = camera.AddComponent<Dialog>();
		dialog.checkedMat = Mat("missionChecked");
		dialog.uncheckedMat = Mat("missionUnchecked");
		dialog.dialogStyle = Style(20);
		dialog.missionStyle = Style(16);
		dialog.messageStyle = Style(20);
		// The mission dialog is both on the manager and, below, on the time bar.
		manager.dialog = dialog;

		GameObject hud = Go("Interface", root, 0, 0, 0);
		Interface inter = hud.AddComponent<Interface>();
		inter.distance = 100;
		inter.InGameMenuVars = new Interface.InGameMenu();
		inter.InGameMenuVars.BackMenuTexture = Tex(300, 400);
		inter.InGameMenuVars.SettingsMenuTexture = Tex(400, 400);
		inter.InGameMenuVars.PopupTextire = Tex(300, 200);
		inter.InGameMenuVars.labelsStyle = Style(22);
		inter.InGameMenuVars.ButtonTextStyle = Style(20);
		inter.InGameMenuVars.ButtonVars = new Interface.InGameMenu.Button();
		inter.InGameMenuVars.SettingsVars = new Interface.InGameMenu.Settings();
		inter.InGameMenuVars.SettingsVars.CheckBoxStyle = new GUIStyle();
		inter.InGameMenuVars.SettingsVars.SliderTexture = Tex(20, 25);
		inter.InGameMenuVars.SettingsVars.CheckBoxTexure = Tex(25, 25);
		inter.InGameMenuVars.PopupVars = new Interface.InGameMenu.Popup();
		// The four settings labels are 46 apart vertically, from -135 to 3, matching the four IDs
		// on the next line in order.
		inter.InGameMenuVars.settingsLabelsOffsets = new[] { new Vector2(-150, -135), new Vector2(-150, -89), new Vector2(-150, -43), new Vector2(-150, 3) };
		inter.InGameMenuVars.settingsLabelsID = new[] { "Sound", "Music", "FullScreen", "Cursor" };
		inter.InGameMenuVars.settingsLabelsSize = new Vector2(200, 40);
		GameObject menuCollider = Part("inGameMenuCollider", hud, 0, 0, 8);
		Col(menuCollider, 300);
		inter.InGameMenuVars.InGameMenuCollider = menuCollider;
		foreach (string corner in new[] { "left-top", "right-top", "right-bottom" })
		{
			Part(corner, hud, 0, 0, 0).renderer.material.mainTexture = Tex(256, 128);
		}
		GameObject bar = Part("menuBar", hud, 400, -350, 0);
		GameObject menu = Part("Menu", bar, 400, -350, 0);
		menu.transform.localScale = new Vector3(100, 1, 30);
		// A sphere collider scales with the largest axis of its object, so radius 0.5 on a menu
		// scaled to 100 gives a click radius of about 50.
		Col(menu, 0.5f);
		menu.AddComponent<ButtonBehaviour>().ButtonTag = ButtonBehaviour.eButtonTag.Empty;
		foreach (string coin in new[] { "gold_coin", "silver_coin", "bronze_coin" })
		{
			Part(coin, hud, 0, 0, 0);
		}
		// Four counters 100 apart along the top, from x -450 to -150, at local y 350.
		manager.goldValueTextMesh = Counter("goldCounter", hud, -450);
		manager.oreValueTextMesh = Counter("oreCounter", hud, -350);
		manager.workersAvailableTextMesh = Counter("workersCounter", hud, -250);
		manager.couriersAvailableTextMesh = Counter("couriersCounter", hud, -150);
		TimeBar timeBar = Part("timeBar", hud, 450, 350, 0).AddComponent<TimeBar>();
		timeBar.RedBar = Tex(64, 16);
		timeBar.dialog = dialog;

		blinker = hud.AddComponent<Blinker>();
		// The blinker shows and fades for 30 percent of its time each.
		blinker.precentOfTimeShowing = 30;
		blinker.precentOfTimeDissapearing = 30;
		// Each blink sits at its counter's x, 10 below it. Gold and ore are the ones
		// SetLevelFields can hand to the level script.
		blinker.gold = Blink("gold", hud, -450);
		blinker.ore = Blink("ore", hud, -350);
		blinker.workers = Blink("workers", hud, -250);
		blinker.couriers = Blink("couriers", hud, -150);
		manager.interfaceBlinker = blinker;

		Cursor cursor = hud.AddComponent<Cursor>();
		cursor.defaultIcon = Tex(32, 32);
		cursor.mailIcon = Tex(32, 32);
		cursor.goods = Tex(32, 32);
		cursor.money = Tex(32, 32);
		cursor.mine = Tex(32, 32);
		manager.cursor = cursor;
	}

	static void MakeDecorations(GameObject root)
	{
		GameObject go = Go("Decorations", root, 0, 0, 0);
		Decorations decorations = go.AddComponent<Decorations>();
		decorations.BirdVars = new Decorations.Bird();
		decorations.RainVars = new Decorations.Rain();
		decorations.LightningVars = new Decorations.Lightning();
		// Three firework emitters 200 apart, from x -200 to 200, with emission off at first.
		decorations.FireworkEmmiter = new ParticleEmitter[3];
		for (int i = 0; i < 3; i++)
		{
			decorations.FireworkEmmiter[i] = Go("firework" + i, go, -200 + 200 * i, 100, 0).AddComponent<ParticleEmitter>();
			decorations.FireworkEmmiter[i].emit = false;
		}
		GameObject rain = Part("Rain", root, 0, 150, 8);
		// A rain plane of 1200 by 800 centred at z 150, halfway between the two streets.
		rain.transform.localScale = new Vector3(1200, 1, 800);
		decorations.RainVars.RainGameObject = rain;
		decorations.RainVars.rainParticleSystem = Go("rainDrops", rain, 0, 150, 0).AddComponent<ParticleEmitter>();
		decorations.RainVars.BlackoutAlpha = 0.3f;
		decorations.RainVars.RainAudio = new AudioClip();
		decorations.LightningVars.LightningGameObject = Part("lightning", rain, 0, 150, 8);
		// The lightning timing values; it shows twice each time.
		decorations.LightningVars.LightningRandomTime = 10;
		decorations.LightningVars.LightningLifeTime = 0.3f;
		decorations.LightningVars.BlackoutAlphaVariation = 0.2f;
		decorations.LightningVars.LightningShowTimes = 2;
		// the stormy levels whose scripts put the lightning onto the built lightning rod
		decorations.ShowRain = level == 38 || level == 39 || level == 40 || level == 42;

		GameObject ground = Go("ground", root, 0, 150, 0);
		ground.AddComponent<BackPane>();
		// A ground plane with a large collider that starts disabled.
		Col(ground, 700).enabled = false;
		BonusBoxGenerator generator = Go("bonusBoxes", root, 0, 0, 0).AddComponent<BonusBoxGenerator>();
		// The gift prefab lives in the inactive holder, so copies of it come out active.
		generator.giftIcon = Part("gift", prefabs, 0, 30, 8);
		Col(generator.giftIcon, 10);
		generator.giftIcon.AddComponent<GiftIcon>();
	}

	// the worker, the couriers (on foot, on a bicycle, with a box), the info panel with its parts, the money waver and the traces
	static void MakePrefabs()
	{
		GameObject worker = Go("worker", prefabs, 0, 0, 0);
		// Gravity is off on the worker, as on each courier body.
		worker.AddComponent<Rigidbody>().useGravity = false;
		Worker w = worker.AddComponent<Worker>();
		w.landWorker = Part("worker/model", worker, 0, 0, 0);
		w.landWorker.AddComponent<Animation>();
		w.WorkerRepairSounds = new Worker.Sounds();
		// Empty sound arrays, so the repair sounds exist but hold no samples.
		w.WorkerRepairSounds.HouseRepair = new BaseAudioSystem.SoundSamples[0];
		w.WorkerRepairSounds.HoleRepair = new BaseAudioSystem.SoundSamples[0];
		w.WorkerRepairSounds.ZavalRepair = new BaseAudioSystem.SoundSamples[0];
		GameObject dust = Dust("worker/dust", worker, 0, 0);
		dust.AddComponent<WorkerDustSwitcher>();
		manager.worker = worker;

		// A single money waver prefab, lasting 1.5 and fading over its second half, is shared by
		// all three couriers.
		GameObject waver = Part("moneyWaver", prefabs, 0, 0, 0);
		MoneyWaver money = waver.AddComponent<MoneyWaver>();
		money.lifetime = 1.5f;
		money.precentOfTimeDisappearing = 50;
		// The three courier prefabs differ only in name and material names. MakeCourier builds
		// them all the same way.
		manager.courier = MakeCourier("courier", waver);
		manager.courierBicycle = MakeCourier("courierBicycle", waver);
		manager.courierBox = MakeCourier("courierBox", waver);

		// The info panel prefab nests three prefabs. The panel holds a line prefab, the line holds
		// a resource prefab, and the label and action texts are separate prefabs in the holder.
		GameObject pan = Go("infoPan", prefabs, 0, 0, 0);
		InfoPan info = pan.AddComponent<InfoPan>();
		info.backGO = Part("infoPan/back", pan, 0, 0, 0);
		info.backGO.AddComponent<SampleSprite>();
		info.linePos = Spot("infoPan/linePos", pan, 0, 0);
		info.longBorder = Mat("infoPanLongBorder");
		info.shortBorder = Mat("infoPanShortBorder");
		info.lineUniMat = Mat("infoPanBack");
		info.labelGO = TextPart("infoPanLabel", prefabs);
		GameObject line = Go("infoPanLine", prefabs, 0, 0, 0);
		InfoPanLine infoLine = line.AddComponent<InfoPanLine>();
		infoLine.actionLabelPrefab = TextPart("infoPanAction", prefabs);
		infoLine.resourceOffset = 5;
		GameObject resource = Go("infoPanResource", prefabs, 0, 0, 0);
		InfoPanResource res = resource.AddComponent<InfoPanResource>();
		res.resourceGO = Part("infoPanResource/icon", resource, 0, 0, 0);
		res.resourceGO.AddComponent<SampleSprite>();
		res.valueGO = TextPart("infoPanResource/value", resource);
		res.waterMat = Mat("resWater");
		res.electroMat = Mat("resElectro");
		res.moneyMat = Mat("resMoney");
		res.oreMat = Mat("resOre");
		res.courierMat = Mat("resCourier");
		res.workerMat = Mat("resWorker");
		// Positive values are shown white, negative red and neutral grey.
		res.positiveNumberCol = Color.white;
		res.negativeNumberCol = Color.red;
		res.neutralNumberCol = Color.gray;
		infoLine.resourcePrefab = resource;
		info.lineGO = line;
		manager.infoPanGO = pan;

		WayShowingSystem ways = town.GetComponent<WayShowingSystem>();
		// The way display places traces 25 apart, shows 8 at once and moves at 250.
		ways.distBetweenPoints = 25;
		ways.numberOFTracesShownAtOnce = 8;
		ways.speed = 250;
		// Left and right trace prefabs in four colours: plain, red, yellow and green.
		ways.leftSimpleTrace = Part("traceLeft", prefabs, 0, 0, 0);
		ways.rightSimpleTrace = Part("traceRight", prefabs, 0, 0, 0);
		ways.leftRedTrace = Part("traceRedLeft", prefabs, 0, 0, 0);
		ways.rightRedTrace = Part("traceRedRight", prefabs, 0, 0, 0);
		ways.leftYellowTrace = Part("traceYellowLeft", prefabs, 0, 0, 0);
		ways.rightYellowTrace = Part("traceYellowRight", prefabs, 0, 0, 0);
		ways.leftGreenTrace = Part("traceGreenLeft", prefabs, 0, 0, 0);
		ways.rightGreenTrace = Part("traceGreenRight", prefabs, 0, 0, 0);
	}

	// a courier prefab: its animation object (child 0) with the cargo parts Courier and CourierAnimCargo switch
	static GameObject MakeCourier(string name, GameObject moneyWaver)
	{
		GameObject go = Go(name, prefabs, 0, 0, 0);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		go.AddComponent<Animation>();
		// The model is the first object parented under the courier, which is what keeps it child
		// 0.
		GameObject model = Go(name + "/model", go, 0, 0, 0);
		model.AddComponent<Animation>();
		// The six cargo parts are children of the model, so they move with its animation.
		CourierAnimCargo cargo = model.AddComponent<CourierAnimCargo>();
		cargo.bag = Part(name + "/bag", model, 0, 0, 0);
		cargo.medium_bag = Part(name + "/mediumBag", model, 0, 0, 0);
		cargo.small_bag = Part(name + "/smallBag", model, 0, 0, 0);
		cargo.goods = Part(name + "/goods", model, 0, 0, 0);
		cargo.package = Part(name + "/package", model, 0, 0, 0);
		cargo.gift = Part(name + "/gift", model, 0, 0, 0);
		Courier courier = go.AddComponent<Courier>();
		courier.animationObj = model;
		courier.moneyWaver = moneyWaver;
		return go;
	}

	static void SetStatistics(Statistics stats)
	{
		// The results screen's textures and styles, with 60 as the horizontal padding between its
		// buttons.
		stats.bgImage = Tex(512, 1024);
		stats.goldCoin = Tex(128, 128);
		stats.silverCoin = Tex(128, 128);
		stats.bronzeCoin = Tex(128, 128);
		stats.textStyle = Style(24);
		stats.labelStyle = Style(30);
		stats.buttonContinueStyle = Style(24);
		// Each button style gets a 150×50 background for its normal state.
		stats.buttonContinueStyle.normal.background = Tex(150, 50);
		stats.buttonRestartStyle = Style(24);
		stats.buttonRestartStyle.normal.background = Tex(150, 50);
		stats.buttonsHPadding = 60;
	}

	// the level script's public fields from the town: each field of a town type gets its own object of that type,
	// waypoints and houses by what their names say (level 2's houses are the three to build, level 8's tutorial house is a broken one)
	static void SetLevelFields(AbstractLevel script)
	{
		script.darkMenuButtonTexture = Tex(128, 64);
		// Level 2 sends fields that simply say "house" to the unbuilt houses. Every other level
		// sends them to the simple houses.
		List<House> plain = level == 2 ? unbuiltHouses : simpleHouses;
		// Separate counters for each pool. Fields draw objects from a pool in the order GetFields
		// returns them.
		int plainUsed = 0, brokenUsed = 0, unbuiltUsed = 0, minesUsed = 0, tanksUsed = 0, universitiesUsed = 0;
		// DeclaredOnly limits this to public instance fields declared on the level's own class, so
		// fields it inherits are left as they are.
		foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			// Names are matched in lower case by substring, in the order of the checks below. For
			// example, "brokenBridge" becomes "brokenbridge" and matches "bridge" before "broken",
			// so it gets the bridge waypoint.
			string name = field.Name.ToLowerInvariant();
			Type type = field.FieldType;
			object value = null;
			if (type == typeof(Waypoint2) || type == typeof(House))
			{
				House house = null;
				if (name.Contains("block")) value = block;
				else if (name.Contains("dirt")) value = dirt;
				else if (name.Contains("bridge")) value = bridge;
				else if (name.Contains("broken") || name == "turtorialhouse") house = brokenHouses[brokenUsed++];
				else if (name.Contains("unbuilt")) house = unbuiltHouses[unbuiltUsed++];
				else if (name.Contains("house")) house = plain[plainUsed++ % plain.Count];
				// A House field gets the house itself, a Waypoint2 field gets the house's
				// waypoint. A name that matches no word leaves value null, and the field keeps its
				// value.
				if (house != null) value = type == typeof(House) ? (object)house : house.GetComponent<Waypoint2>();
			}
			else if (type == typeof(Mine)) value = mines[minesUsed++];
			else if (type == typeof(Market)) value = market;
			else if (type == typeof(Thug)) value = thug;
			else if (type == typeof(Watermill)) value = watermill;
			else if (type == typeof(Workshop)) value = workshop;
			else if (type == typeof(WaterTank)) value = waterTanks[tanksUsed++];
			else if (type == typeof(List<WaterTank>)) value = new List<WaterTank>(waterTanks);
			else if (type == typeof(PowerPlant)) value = powerPlant;
			else if (type == typeof(WaterPowerPlant)) value = waterPowerPlant;
			else if (type == typeof(List<PowerPlant>)) value = new List<PowerPlant> { powerPlant, waterPowerPlant };
			else if (type == typeof(WindmillStateSwitcher)) value = windmill;
			else if (type == typeof(TunnelLvl22)) value = tunnel;
			else if (type == typeof(University))
			{
				// The beach and the build site are picked by field name. Other University fields
				// take indexes from 0 upward, so they can repeat an object already given by name.
				if (name == "beach") value = universities[2];
				else if (name == "sandwalker") value = universities[1];
				else value = universities[universitiesUsed++];
			}
			else if (type == typeof(SimpleObjectMover)) value = name == "wagon" ? wagon : sandwalker;
			else if (type == typeof(InterfaceHighlight)) value = name.Contains("ore") ? blinker.ore : blinker.gold;
			else if (type == typeof(GameObject) && name == "deliverybutton") value = foodButton;
			else if (type == typeof(DynamiteIcon)) value = dynamite;
			else if (type == typeof(DestroyButton)) value = destroyButton;
			else if (type == typeof(float) && name == "timebeforedeliverytutor") value = 10f;
			else if (type == typeof(float) && name == "clickdeliverytimebefore") value = manager.clickDeliveryTimeBefore;
			// Only a null value is skipped, so a field is left unchanged only when nothing above
			// matched it.
			if (value != null)
			{
				field.SetValue(script, value);
			}
		}
	}

	static IEnumerable<House> AllHouses()
	{
		// A fresh list in this order: three simple, four broken, three unbuilt, ten houses in all.
		List<House> all = new List<House>(simpleHouses);
		all.AddRange(brokenHouses);
		all.AddRange(unbuiltHouses);
		return all;
	}

	// --- parts

	static GameObject Go(string name, GameObject parent, float x, float z, int layer)
	{
		GameObject go = new GameObject(name);
		// Parented before the position is set, so x and z are world coordinates at height 0,
		// whatever the parent's position.
		go.transform.parent = parent.transform;
		go.layer = layer;
		go.transform.position = new Vector3(x, 0, z);
		return go;
	}

	static GameObject Part(string name, GameObject parent, float x, float z, int layer)
	{
		GameObject go = Go(name, parent, x, z, layer);
		// Each part's material has the part's own name. For example, "house1/sprite" gets a
		// material named "house1/sprite".
		go.AddComponent<MeshRenderer>().material = Mat(name);
		return go;
	}

	static GameObject SpritePart(string name, GameObject parent, float x, float z)
	{
		GameObject go = Part(name, parent, x, z, 0);
		// A part that can swap its material, used for the sprites whose state changes.
		go.AddComponent<MatSwitcher>();
		return go;
	}

	static Transform Spot(string name, GameObject parent, float x, float z)
	{
		// An empty anchor object that takes its parent's layer instead of a fixed one.
		return Go(name, parent, x, z, parent.layer).transform;
	}

	static GameObject Dust(string name, GameObject parent, float x, float z)
	{
		GameObject go = Go(name, parent, x, z, 0);
		ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
		// The dust emitter is added disabled, so nothing is emitted until a building script turns
		// it on.
		emitter.enabled = false;
		return go;
	}

	static GameObject TextPart(string name, GameObject parent)
	{
		GameObject go = Part(name, parent, 0, 0, 0);
		go.AddComponent<TextMesh>();
		return go;
	}

	static TextMesh Counter(string name, GameObject hud, float x)
	{
		GameObject go = TextPart(name, hud);
		// Overrides the world position from Go with a local one, with y 350, relative to the HUD.
		go.transform.localPosition = new Vector3(x, 350, 0);
		return go.GetComponent<TextMesh>();
	}

	static InterfaceHighlight Blink(string name, GameObject hud, float x)
	{
		InterfaceHighlight blink = Go(name + "Blink", hud, 0, 0, 0).AddComponent<InterfaceHighlight>();
		blink.highlightSprite = Part(name + "Blink/sprite", blink.gameObject, 0, 0, 8);
		// A HUD child at local y 340, just under the counter with the same x.
		blink.transform.localPosition = new Vector3(x, 340, 0);
		return blink;
	}

	static SphereCollider Col(GameObject go, float radius)
	{
		SphereCollider collider = go.AddComponent<SphereCollider>();
		collider.radius = radius;
		return collider;
	}

	static Material Mat(string name)
	{
		// Each call makes a new material, so two calls with the same name give two separate
		// objects.
		Material material = new Material();
		material.name = name;
		return material;
	}

	static Texture2D Tex(int width, int height)
	{
		// A DXT1 texture of the given size without mipmaps.
		return new Texture2D(width, height, TextureFormat.DXT1, false);
	}

	static GUIStyle Style(int fontSize)
	{
		// Centred, word-wrapped text at the given font size.
		GUIStyle style = new GUIStyle();
		style.fontSize = fontSize;
		style.alignment = TextAnchor.MiddleCenter;
		style.wordWrap = true;
		return style;
	}

	// a waypoint with its sphere (hidden on the road; the buildings' own are seen and clicked)
	static Waypoint2 Wp(string name, GameObject parent, float x, float z, int layer = 8)
	{
		// Road waypoints default to layer 8. Buildings and the bonus box pass layer 0.
		return AddWp(Go(name, parent, x, z, layer));
	}

	static Waypoint2 AddWp(GameObject go)
	{
		// The waypoint's sphere is the object itself, drawn with the shared blue material. Every
		// waypoint holds the same four materials.
		Waypoint2 wp = go.AddComponent<Waypoint2>();
		go.AddComponent<MeshRenderer>().material = blueWP;
		wp.wpSphere = go;
		wp.blueWPMat = blueWP;
		wp.redWPMat = redWP;
		wp.bonusBoxWPMAt = boxWP;
		wp.staticBonusBoxWPMat = staticBoxWP;
		// Registering here is what puts the waypoint into the WPContainer list at the end of
		// Build.
		waypoints.Add(wp);
		return wp;
	}

	// links two waypoints both ways and gives the second
	static Waypoint2 Link(Waypoint2 a, Waypoint2 b)
	{
		// There is no check for an existing link, so linking the same pair twice lists each
		// waypoint twice in the other's neighbours.
		a.neighbors.Add(b);
		b.neighbors.Add(a);
		return b;
	}

	// a clickable building on its waypoint beside the street (the street first among its neighbours)
	static GameObject Building(string name, Waypoint2 street, float x, float z)
	{
		Waypoint2 wp = Wp(name, town, x, z, 0);
		Link(street, wp);
		// Layer 0 with a click sphere of radius 35 on the building's waypoint.
		Col(wp.gameObject, 35);
		return wp.gameObject;
	}

	// the places where the workers stand, around a building's waypoint and linked to it
	static List<GameObject> Positions(string name, Waypoint2 at, float x, float z, int count)
	{
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < count; i++)
		{
			// Three positions are placed at x - 30, x and x + 30, with the middle one 30 further
			// along z. For example, house1's zone at (-400, -120) gives (-430, -120), (-400, -90)
			// and (-370, -120). Each is named pos1, pos2, pos3, parented to the anchor and linked
			// only to it.
			Waypoint2 pos = Link(at, Wp(name + "/pos" + (i + 1), at.gameObject, x - 30 + 30 * i, z + (i == 1 ? 30 : 0)));
			pos.gameObject.AddComponent<BrokenBuildingPosition>();
			list.Add(pos.gameObject);
		}
		return list;
	}

	static T Highlight<T>(GameObject go) where T : DefHighlight
	{
		T highlight = go.AddComponent<T>();
		// Selectable, with a highlight sprite on layer 8 at the building's own x and z.
		highlight.canBeSelected = true;
		Vector3 p = go.transform.position;
		highlight.highlightSprite = Part(go.name + "/highlight", go, p.x, p.z, 8);
		highlight.matScale = Mat("highlightScale");
		highlight.matAlpha = Mat("highlightAlpha");
		highlight.matAppear = Mat("highlightAppear");
		return highlight;
	}

	static void Red(GameObject go)
	{
		Vector3 p = go.transform.position;
		// A red highlight sprite for the blocking objects: the block, the hole, the thug and the
		// bridge.
		go.AddComponent<RedHighlight>().highlightSprite = Part(go.name + "/red", go, p.x, p.z, 8);
	}

	// an icon above its building: hidden at first, clicked on its sphere
	static T Icon<T>(string name, GameObject parent, float x, float z) where T : Component
	{
		GameObject go = Part(name, parent, x, z, 8);
		// Part places the icon at height 0, so the position is set again to lift it to height 20
		// above its building.
		go.transform.position = new Vector3(x, 20, z);
		Col(go, 10);
		return go.AddComponent<T>();
	}

	static void Marks(AbstractHouseIcon icon)
	{
		// Reads the icon's own position, so the tick mark goes 10 above and the progress bar 10
		// below wherever Icon placed it.
		Vector3 p = icon.transform.position;
		icon.okIcon = Part(icon.name + "/ok", icon.gameObject, p.x, p.z + 10, 8);
		icon.progressBar = Part(icon.name + "/progress", icon.gameObject, p.x, p.z - 10, 8);
		// The greyed material is named after the icon's object. For example, "house1/repair" gets
		// "house1/repairDark".
		icon.inaccessibleMat = Mat(icon.name + "Dark");
	}
}
