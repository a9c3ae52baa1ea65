/*
 * Level 1's workers are driven through clicks, as a player would give orders. The jobs covered are
 * hiring, clearing a road block and a hole, repairing and building houses, the water and
 * electricity upgrades, the windmill, the watermill and the bridge. Level resets the scene and
 * fills the two static fields that every test then reads. Order, AllBack and Refusal are the steps
 * the tests share. Each test checks the prices against the start's 1000 gold and 500 ore, waits on
 * the building's status with WaitFor, and ends with Game.NoErrors.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// The workers' jobs in a level of the start's town: hire, clear a block and a hole, repair and build houses,
// upgrades, utilities and the bridge, each ordered by clicks as the player does, and the orders the game refuses.
public class WorkerJobTests
{
	/// <summary>
	/// shared by all tests and set anew by Level, so every test must call Level before it touches
	/// the base or the manager
	/// </summary>
	static Baza baza;
	static LevelManager manager;

	// level 1 with its first dialog read through, as a new player sees it; the town is built anew with the
	// building times of a quick level (so that the tests run few frames) and the given start values
	static void Level(int gold = 0, int workers = 0)
	{
		Game.Start("Level_1");
		EngineHost.LoadScene("Level_1");
		manager = Game.Get<LevelManager>();
		// the times are set after the scene loads but before any frame runs, so they are already
		// in place for the level's first frames
		manager.houseRepairTime = manager.houseBuildTime = manager.houseWaterUpgradeTime = manager.houseElUpgradeTime = 3;
		manager.houseFullUpgradeTime = manager.waterTankBuildTime = manager.powerPlantBuildTime = manager.windmillRepairingTime = 3;
		manager.timeToRepairWatermill = manager.timeToRepairBridge = 3;
		// zero keeps the level's own value, so a start with no gold or no workers cannot be asked
		// for here
		if (gold > 0) manager.goldStartValue = gold;
		if (workers > 0) manager.startWorkersCount = workers;
		// two frames let the level start before its dialog is closed and the base is looked up
		EngineHost.RunFrames(2);
		CloseDialogs();
		baza = Game.Get<Baza>();
	}

	// selects the building, then clicks its icon
	static void Order(string building, string icon)
	{
		Game.Click(building);
		Game.Click(icon);
	}

	/// <summary>
	/// true once no worker is outside the base, whichever jobs they ended
	/// </summary>
	static bool AllBack()
	{
		return baza.workersOutside.Count == 0;
	}

	// the panel of a refused order: what is lacking, shown by the icon
	static InfoPan Refusal()
	{
		// SingleOrDefault gives null when no negative panel is up and throws when two are, which
		// is why tests that are refused twice wait a few seconds between the orders
		return UnityEngine.Object.FindObjectsOfType(typeof(InfoPan)).Cast<InfoPan>().SingleOrDefault(p => p.negative);
	}

	[Fact]
	public void HireWorkerPaysAndMakesTheIconsWait()
	{
		Level();
		Game.Click("baza");
		Game.Click("hireWorker");
		// the worker price comes off the 1000 start gold, and the two start workers become three
		Assert.Equal(1000 - manager.workerPrice, baza.goldValue);
		Assert.Equal(3, baza.workersAvailable);
		Assert.Equal(Baza.BazaStatus.waitingStatus, baza.status);
		// while the icons wait no courier can be hired
		Assert.NotNull(EngineHost.Click(Game.Find("hireCourier")));
		// the courier count stays at the start's one, so the click bought nothing
		Assert.Equal(1, baza.couriersAvailable);
		// the wait allows the base's own timeout plus two seconds of slack
		WaitFor(() => baza.status == Baza.BazaStatus.defaultStatus, manager.bazaBuyCharWaitingTimeout + 2, "icons wait");
		Game.Click("baza");
		Game.Click("hireCourier");
		Assert.Equal(1000 - manager.workerPrice - manager.courierPrice, baza.goldValue);
		Assert.Equal(2, baza.couriersAvailable);
		Game.NoErrors();
	}

	[Fact]
	public void HireWithTooLittleGoldShowsWhatIsLacking()
	{
		Level(gold: 40);
		foreach (string icon in new[] { "hireWorker", "hireCourier" })
		{
			Game.Click("baza");
			Game.Click(icon);
			InfoPan pan = Refusal();
			Assert.NotNull(pan);
			// the lacking gold shown equals the price of the icon clicked, the worker's or the
			// courier's
			Assert.Equal(icon == "hireWorker" ? manager.workerPrice : manager.courierPrice, pan.gold);
			EngineHost.Wait(3);
		}
		// both refusals left the 40 gold, the 2 workers and the 1 courier as they were
		Assert.Equal(40, baza.goldValue);
		Assert.Equal(2, baza.workersAvailable);
		Assert.Equal(1, baza.couriersAvailable);
		Assert.Equal(Baza.BazaStatus.defaultStatus, baza.status);
		Game.NoErrors();
	}

	[Fact]
	public void ClearedRoadBlockLeavesOreThatACourierBrings()
	{
		Level();
		Waypoint2 block = Of<Waypoint2>("block1");
		Order("block1", "block1/clean");
		Assert.Equal(1000 - manager.blockCleanCost, baza.goldValue);
		// clearing takes one of the two start workers
		Assert.Equal(1, baza.workersAvailable);
		WaitFor(() => block.status == Waypoint2.WPStatuses.cleaning, 10, "worker cleans");
		WaitFor(() => !block.isBlock, manager.blockCleanTime + 1, "block gone");
		Assert.False(EngineHost.IsClickable(Game.Find("block1")));
		// the block's ore pile only becomes clickable once the block is gone
		Assert.True(EngineHost.IsClickable(Game.Find("block1/ore")));
		Game.Click("block1/ore");
		// the click sends out the single courier; it is counted again once it is back
		Assert.Equal(0, baza.couriersAvailable);
		WaitFor(() => baza.couriersAvailable == 1, 30, "courier back");
		// the courier's trip adds the block's ore profit to the 500 start ore
		Assert.Equal(500 + manager.blockOreProfit, baza.oreValue);
		WaitFor(AllBack, 20, "worker back");
		Assert.Equal(2, baza.workersAvailable);
		Game.NoErrors();
	}

	[Fact]
	public void CleanedHoleGoes()
	{
		Level();
		Waypoint2 hole = Of<Waypoint2>("dirt1");
		// the sprite is read now because the Dirt component is removed once the hole is cleaned,
		// after which it cannot be reached through it
		GameObject sprite = Of<Dirt>("dirt1").spriteObj;
		Order("dirt1", "dirt1/clean");
		Assert.Equal(1000 - manager.holeCleanCost, baza.goldValue);
		Assert.Equal(500 - manager.holeCleanOreCost, baza.oreValue);
		WaitFor(() => !hole.isDirt, 20 + manager.holeCleanTime, "hole cleaned");
		// one more frame lets the component's removal take effect before the null check
		EngineHost.RunFrame();
		Assert.Null(hole.GetComponent<Dirt>());
		Assert.False(hole.isBlock);
		Assert.Equal("dirt3", sprite.renderer.material.name);
		WaitFor(AllBack, 20, "worker back");
		Game.NoErrors();
	}

	// a hole is ordered at its own price, also where a block would cost more than the gold at hand
	[Fact]
	public void AHoleIsPaidAtItsOwnPrice()
	{
		Level();
		// one gold above what is at hand, so an order priced like a block would be refused and no
		// worker would go out
		manager.blockCleanCost = baza.goldValue + 1;
		Order("dirt1", "dirt1/clean");
		Assert.Equal(1000 - manager.holeCleanCost, baza.goldValue);
		Assert.Single(baza.workersOutside);
		Game.NoErrors();
	}

	[Fact]
	public void AWorkerStillOutsideTakesTheNextJob()
	{
		// a single worker, so the second order can only be taken by the one still outside
		Level(workers: 1);
		Waypoint2 block = Of<Waypoint2>("block1"), hole = Of<Waypoint2>("dirt1");
		Order("block1", "block1/clean");
		WaitFor(() => !block.isBlock, 20, "block gone");
		// the block is gone, but the worker has not come back, so none is available
		Assert.Equal(0, baza.workersAvailable);
		Order("dirt1", "dirt1/clean");
		Assert.Equal(1000 - manager.blockCleanCost - manager.holeCleanCost, baza.goldValue);
		// still one worker outside: the same worker went on to the hole instead of a second one
		// leaving
		Assert.Single(baza.workersOutside);
		WaitFor(() => !hole.isDirt, 20, "hole cleaned");
		WaitFor(AllBack, 20, "worker back");
		Assert.Equal(1, baza.workersAvailable);
		Game.NoErrors();
	}

	[Fact]
	public void RepairedHouseBecomesSimple()
	{
		Level(workers: 3);
		House house = Of<House>("brokenHouse1");
		Order("brokenHouse1", "brokenHouse1/repair");
		Assert.Equal(1000 - manager.houseRepairGoldPrice, baza.goldValue);
		Assert.Equal(500 - manager.houseRepairOrePrice, baza.oreValue);
		Assert.True(house.stateSwitcher.orderedConstruction);
		// the workers leave the base one by one
		Assert.True(baza.workersOutside.Count(w => w.GetComponent<Worker>().enabled) <= 1);
		EngineHost.Wait(3 * manager.timeBetweenCharactersGoOut);
		// after three of the intervals between departures all three walk, on layer 0
		Assert.Equal(3, baza.workersOutside.Count(w => w.GetComponent<Worker>().enabled && w.layer == 0));
		WaitFor(() => house.stateSwitcher.IsConstructing, 20, "workers build");
		// the house counts exactly the workers its repair needs
		Assert.Equal(manager.houseRepairWorkers, house.stateSwitcher.workers.Count);
		WaitFor(() => house.status == House.HouseStates.simple, manager.houseRepairTime + 1, "house repaired");
		Assert.Equal("house", house.stateSwitcher.spriteObj.renderer.material.name);
		Assert.Equal(Waypoint2.WPStatuses.isHouse, house.GetComponent<Waypoint2>().status);
		WaitFor(AllBack, 30, "workers back");
		Assert.Equal(3, baza.workersAvailable);
		// the house asks for goods again
		Assert.Equal(DeliveriesManager.DeliveriesManagerStatuses.haveNeedOnce, house.GetComponent<DeliveriesManager>().status);
		Game.NoErrors();
	}

	[Fact]
	public void BuiltHouseBecomesSimple()
	{
		Level(workers: 3);
		House house = Of<House>("unbuiltHouse1");
		Order("unbuiltHouse1", "unbuiltHouse1/repair");
		Assert.Equal(1000 - manager.houseBuildGoldPrice, baza.goldValue);
		Assert.Equal(500 - manager.houseBuildOrePrice, baza.oreValue);
		WaitFor(() => house.status == House.HouseStates.simple, manager.houseBuildTime + 20, "house built");
		Assert.Equal("house", house.stateSwitcher.spriteObj.renderer.material.name);
		Game.NoErrors();
	}

	[Fact]
	public void UpgradesNeedABuiltWaterTankAndAReadyPowerPlant()
	{
		// 5000 gold and six workers cover the tank, the plant and three upgrades
		Level(gold: 5000, workers: 6);
		House house = Of<House>("house1"), other = Of<House>("house2");
		WaterTank tank = Of<WaterTank>("waterTank1");
		PowerPlant plant = Of<PowerPlant>("waterPowerPlant");
		// without a built water tank or a ready power plant the upgrade icons are not there to click
		Game.Click("house1");
		// with neither the tank nor the plant ready, clicks on the upgrade icons do not go through
		Assert.NotNull(EngineHost.Click(Game.Find("house1/water")));
		Assert.NotNull(EngineHost.Click(Game.Find("house1/el")));

		Order("waterTank1", "waterTank1/build");
		Assert.Equal(5000 - manager.waterTankBuildGoldPrice, baza.goldValue);
		Assert.Equal(500 - manager.waterTankBuildOrePrice, baza.oreValue);
		WaitFor(() => tank.status == WaterTank.WaterTankStatuses.ready, manager.waterTankBuildTime + 20, "tank built");
		Assert.Equal("waterTank", tank.spriteObj.renderer.material.name);
		Order("waterPowerPlant", "waterPowerPlant/build");
		WaitFor(() => plant.status == PowerPlant.PowerPlantStatuses.ready, manager.powerPlantBuildTime + 20, "plant built");
		WaitFor(AllBack, 30, "workers back");

		// ore is reset to 500 so the ore checks below count only the upgrades
		baza.oreValue = 500;
		// the player's count before the upgrade, for the check once it ends
		int upgrades = BasePlayer.Instance.ActivePlayer.houseWaterUpgradeCount;
		Order("house1", "house1/water");
		// gold adds up all four orders taken from 5000: tank, plant and the water upgrade
		Assert.Equal(5000 - manager.waterTankBuildGoldPrice - manager.powerPlantBuildGoldPrice - manager.houseWaterUpgradeGoldPrice, baza.goldValue);
		Assert.Equal(500 - manager.houseWaterUpgradeOrePrice, baza.oreValue);
		Order("house2", "house2/el");
		// the two upgrades' ore prices are both taken from the reset 500 before either ends
		Assert.Equal(500 - manager.houseWaterUpgradeOrePrice - manager.houseElUpgradeOrePrice, baza.oreValue);
		WaitFor(() => house.status == House.HouseStates.waterUpgraded, manager.houseWaterUpgradeTime + 20, "water upgrade");
		Assert.Equal(upgrades + 1, BasePlayer.Instance.ActivePlayer.houseWaterUpgradeCount);
		Assert.Equal("houseWaterUpgraded", house.stateSwitcher.spriteObj.renderer.material.name);
		WaitFor(() => other.status == House.HouseStates.elUpgraded, manager.houseElUpgradeTime + 20, "el upgrade");
		Assert.Equal("houseElUpgraded", other.stateSwitcher.spriteObj.renderer.material.name);
		WaitFor(AllBack, 30, "workers back");
		// a house that already has water gets full upgrade status from the electricity order
		Order("house1", "house1/el");
		WaitFor(() => house.status == House.HouseStates.fullyUpgraded, manager.houseElUpgradeTime + 20, "full upgrade");
		Assert.Equal("houseFullUpgraded", house.stateSwitcher.spriteObj.renderer.material.name);
		Game.NoErrors();
	}

	[Fact]
	public void PowerPlantOnWindIsReadyOnlyWithItsWindmillRepaired()
	{
		Level(gold: 5000, workers: 3);
		PowerPlant plant = Of<PowerPlant>("powerPlant");
		WindmillStateSwitcher windmill = Of<WindmillStateSwitcher>("windmill");
		Order("powerPlant", "powerPlant/build");
		Assert.Equal(5000 - manager.powerPlantBuildGoldPrice, baza.goldValue);
		// the wait ends on any status past unbuilt; the frame after it shows which one the plant
		// took
		WaitFor(() => plant.status != PowerPlant.PowerPlantStatuses.unbuilt, manager.powerPlantBuildTime + 20, "plant built");
		EngineHost.RunFrame();
		// built, but without its windmill the plant only waits
		Assert.Equal(PowerPlant.PowerPlantStatuses.waiting, plant.status);
		WaitFor(AllBack, 30, "workers back");

		Order("windmill", "windmill/repair");
		Assert.Equal(5000 - manager.powerPlantBuildGoldPrice - manager.windmillRepairingGold, baza.goldValue);
		Assert.Equal(500 - manager.powerPlantBuildOrePrice - manager.windmillRepairingOre, baza.oreValue);
		WaitFor(() => windmill.isBuild, manager.windmillRepairingTime + 20, "windmill repaired");
		// the repaired windmill's parts sit on layer 0 and its sprite on layer 8
		Assert.True(windmill.parts.All(p => p.layer == 0));
		Assert.Equal(8, windmill.spriteObj.layer);
		EngineHost.RunFrame();
		// one frame after the windmill is repaired the plant turns ready
		Assert.Equal(PowerPlant.PowerPlantStatuses.ready, plant.status);
		WaitFor(AllBack, 30, "workers back");
		Game.NoErrors();
	}

	[Fact]
	public void RepairedWatermillTurnsItsWheel()
	{
		Level(gold: 5000, workers: 3);
		Watermill watermill = Of<Watermill>("watermill");
		Order("watermill", "watermill/repair");
		Assert.Equal(5000 - manager.watermillRepairGoldPrice, baza.goldValue);
		Assert.Equal(500 - manager.watermillRepairOrePrice, baza.oreValue);
		// an order that went through shows no panel of what is lacking
		Assert.Null(Refusal());
		WaitFor(() => watermill.currentState == Watermill.States.IsFixed, manager.timeToRepairWatermill + 20, "watermill repaired");
		Assert.True(watermill.WatermillWheel.active);
		// the wheel's texture is kept so that a change of frame can be seen after a fifth of a
		// second
		Texture frame = watermill.WatermillWheel.renderer.material.mainTexture;
		EngineHost.Wait(0.2f);
		Assert.NotSame(frame, watermill.WatermillWheel.renderer.material.mainTexture);
		WaitFor(AllBack, 30, "workers back");
		// a later upgrade of the repaired watermill ends too
		baza.oreValue = manager.watermillUpgradeOrePrice;
		manager.timeToUpgradeWatermill = 3;
		// the upgrade is started on the switcher directly, without clicks
		watermill.switcher.upgrade();
		WaitFor(() => watermill.currentState == Watermill.States.IsUpgraded, manager.timeToUpgradeWatermill + 20, "watermill upgraded");
		WaitFor(AllBack, 30, "workers back");
		Game.NoErrors();
	}

	[Fact]
	public void ElectricityIconStaysDarkWhileItsWayIsBlocked()
	{
		Level(gold: 5000, workers: 3);
		Order("waterPowerPlant", "waterPowerPlant/build");
		WaitFor(() => Of<PowerPlant>("waterPowerPlant").status == PowerPlant.PowerPlantStatuses.ready, manager.powerPlantBuildTime + 20, "plant built");
		WaitFor(AllBack, 30, "workers back");
		baza.oreValue = 500;
		// without the ends of the town and the street from m3 to m4 the way to house1 passes the road block
		Waypoint2.removeNeighbor(Of<Waypoint2>("m3"), Of<Waypoint2>("m4"));
		Waypoint2.removeNeighbor(Of<Waypoint2>("m4"), Of<Waypoint2>("m3"));
		// the loop runs over a copy because the links are removed from the same list while it runs
		foreach (Waypoint2 end in new[] { Of<Waypoint2>("w1"), Of<Waypoint2>("e1") })
			foreach (Waypoint2 street in end.neighbors.ToList())
			{
				Waypoint2.removeNeighbor(end, street);
				Waypoint2.removeNeighbor(street, end);
			}
		Game.Click("house1");
		EngineHost.Wait(2);
		GameObject el = Game.Find("house1/el");
		// the icon is shown, on layer 0, but with its dark material
		Assert.Equal(0, el.layer);
		Assert.Equal("house1/elDark", el.renderer.material.name);
		Game.NoErrors();
	}

	[Fact]
	public void RepairedBridgeOpensTheWayBeyondIt()
	{
		Level(workers: 3);
		Waypoint2 bridge = Of<Waypoint2>("bridge"), island = Of<Waypoint2>("island");
		Waypoint2 home = baza.GetComponent<Waypoint2>();
		// before the repair the only impassable waypoint on the way from the base to the island is
		// the bridge
		Assert.Equal(new[] { bridge }, CommonActs.CheckWayIsPassable(CommonActs.makeWay(home, island)));
		Order("brokenBridge", "brokenBridge/repair");
		Assert.Equal(1000 - manager.brigeRepairGoldPrice, baza.goldValue);
		Assert.Equal(500 - manager.brigeRepairOrePrice, baza.oreValue);
		WaitFor(() => !bridge.isImpassable, manager.timeToRepairBridge + 20, "bridge repaired");
		Assert.Equal(RepairedBridge.RepairedBridgeStatuses.defStatus, bridge.GetComponent<RepairedBridge>().status);
		// after the repair the same way has no impassable waypoint
		Assert.Empty(CommonActs.CheckWayIsPassable(CommonActs.makeWay(home, island)));
		WaitFor(AllBack, 30, "workers back");
		Game.NoErrors();
	}

	[Fact]
	public void BridgeOfOneSpriteIsRepairedStageByStage()
	{
		Level(workers: 3);
		BrokenBridge broken = Of<BrokenBridge>("brokenBridge");
		// the second sprite is removed, so the one left must show every stage of the repair
		broken.spriteObjs.RemoveAt(1);
		// a twelve second repair, so the check seven seconds in falls in the middle of it
		broken.constructMaxTime = 12;
		Order("brokenBridge", "brokenBridge/repair");
		WaitFor(() => broken.status == BrokenBridge.BrokenBridgeStatuses.repairing, 20, "workers repair");
		EngineHost.Wait(7);
		// seven seconds into the repair the remaining sprite shows bridge3; once the bridge is
		// repaired it shows bridge5
		Assert.Equal("bridge3", broken.spriteObjs[0].renderer.material.name);
		WaitFor(() => broken.status == BrokenBridge.BrokenBridgeStatuses.repaired, 10, "bridge repaired");
		Assert.Equal("bridge5", broken.spriteObjs[0].renderer.material.name);
		Game.NoErrors();
	}

	[Fact]
	public void OrdersWithTooFewWorkersOrTooLittleOreAreRefused()
	{
		Level();
		Order("brokenBridge", "brokenBridge/repair");
		// with the level's two workers the bridge is refused, and the panel shows the workers the
		// repair needs
		Assert.Equal(manager.workersToRepairBridge, Refusal().workers);
		Assert.Equal(BrokenBridge.BrokenBridgeStatuses.broken, Of<BrokenBridge>("brokenBridge").status);
		EngineHost.Wait(3);
		Order("brokenHouse1", "brokenHouse1/repair");
		Assert.Equal(manager.houseRepairWorkers, Refusal().workers);
		Assert.False(Of<House>("brokenHouse1").stateSwitcher.orderedConstruction);
		EngineHost.Wait(3);
		// ten ore is below a hole's ore price, so this order is refused for ore while the gold and
		// workers would suffice
		baza.oreValue = 10;
		Order("dirt1", "dirt1/clean");
		Assert.Equal(manager.holeCleanOreCost, Refusal().ore);
		Assert.False(Of<Dirt>("dirt1").orderedCleaning);
		// none of the three refused orders paid or sent anyone out
		Assert.Equal(1000, baza.goldValue);
		Assert.Equal(2, baza.workersAvailable);
		Assert.Empty(baza.workersOutside);
		Game.NoErrors();
	}

	[Fact]
	public void OrderOnABlockedWayShowsTheRedTraceAndPaysNothing()
	{
		Level(workers: 3);
		// the roads round the ends of the town are cut: the way to the north street passes the hole
		Waypoint2 w1 = Of<Waypoint2>("w1"), e1 = Of<Waypoint2>("e1");
		foreach (Waypoint2 end in new[] { w1, e1 })
			foreach (Waypoint2 street in end.neighbors.ToList())
			{
				Waypoint2.removeNeighbor(end, street);
				Waypoint2.removeNeighbor(street, end);
			}
		Order("brokenHouse4", "brokenHouse4/repair");
		TraceRenderer trace = Game.Find("waypoints").GetComponent<TraceRenderer>();
		// the trace of the blocked way is drawn, with a line saying the way is blocked
		Assert.True(trace.renderingNow);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(InfoPanLine)).Cast<InfoPanLine>(), l => l.actionLabelSTR == "The way is blocked");
		// a blocked way takes no gold and sends no worker
		Assert.Equal(1000, baza.goldValue);
		Assert.Equal(3, baza.workersAvailable);
		Assert.False(Of<House>("brokenHouse4").stateSwitcher.orderedConstruction);
		Game.NoErrors();
	}

	// an entry without a value (its number taken away) still shows its icon
	[Fact]
	public void InfoLineShowsAResourceWithoutItsValue()
	{
		Level();
		// a fresh line is made from the line prefab of the manager's info panel and put under the
		// manager
		InfoPanLine line = ((GameObject)UnityEngine.Object.Instantiate(manager.infoPanGO.GetComponent<InfoPan>().lineGO)).GetComponent<InfoPanLine>();
		line.transform.parent = manager.transform;
		line.actionLabelSTR = "need:";
		// the entry has its resource but no value set
		line.resources = new[] { new InfoPanLine.ResourcesAndValues { resource = InfoPanResource.Resources.worker } }.ToList();
		line.Init();
		EngineHost.RunFrame();
		InfoPanResource resource = line.GetComponentInChildren<InfoPanResource>();
		// compared with == so that Unity's own null check also counts a destroyed value object as
		// null
		Assert.True(resource.valueGO == null);
		Assert.Equal("resWorker", resource.resourceGO.renderer.material.name);
		Game.NoErrors();
	}
}
