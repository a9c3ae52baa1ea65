using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// The production buildings in a level of the start's town: the mine (repair, miners, ore chunks), the staged
// buildings and the workshop, each run by clicks as the player does, and the limits they rest on.
public class ProductionTests
{
	static Baza baza;
	static LevelManager manager;

	// level 47's script only counts its missions (the airport is the town's "university"); dialog 0 is stepped through
	static void Town(int level = 47, bool debug = false)
	{
		Game.Start("Level_" + level, debug);
		EngineHost.Wait(1);
		while (EngineHost.PressButton("Next")) { }
		Assert.True(EngineHost.PressButton("Close"));
		baza = Game.Get<Baza>();
		manager = Game.Get<LevelManager>();
	}

	// the red panel a refused order shows
	static InfoPan Refusal()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(InfoPan)).Cast<InfoPan>().Single(p => p.negative);
	}

	static MinerIcon Icon(string name)
	{
		return Game.Find(name).GetComponent<MinerIcon>();
	}

	// hires the third worker the repair needs and has the mine repaired
	static Mine RepairedMine()
	{
		Mine mine = Game.Find("mine1").GetComponent<Mine>();
		Game.Click("baza");
		Game.Click("hireWorker");
		WaitFor(() => baza.workersAvailable == manager.workersToRepairMine, 15);
		int gold = baza.goldValue, ore = baza.oreValue;
		Game.Click("mine1");
		Game.Click("mine1/repair");
		Assert.True(mine.mss.OrderedConstruction);
		Assert.Equal(gold - manager.mineRepairingGold, baza.goldValue);
		Assert.Equal(ore - manager.mineRepairingOre, baza.oreValue);
		WaitFor(() => mine.isBuild, manager.mineRepairingTime + 15);
		Assert.Equal(mine.mss.materials[mine.mss.materials.Count - 1].name, mine.mss.spriteObj.renderer.material.name);
		WaitFor(() => baza.workersAvailable == manager.workersToRepairMine, 15);
		Game.Click("mine1");
		return mine;
	}

	[Fact]
	public void MineIsRepairedAndItsMinersDigOreThatACourierBrings()
	{
		Town();
		Mine mine = RepairedMine();
		Game.Click("mine1/miner0");
		Game.Click("mine1/miner1");
		Assert.Equal(MinerIcon.MinerIconStatus.orderedMiner, Icon("mine1/miner1").status);
		Assert.Equal(1, baza.workersAvailable);
		WaitFor(() => mine.workersWorking == 2, 10);
		Assert.Equal(MinerIcon.MinerIconStatus.miner, Icon("mine1/miner1").status);
		Assert.Equal(Mine.Status.production, mine.status);
		// two miners fill the bag in half the mine's working time
		WaitFor(() => mine.oreChunksStoring == 1, mine.baseWorkingTime / 2 + 1);
		Assert.Equal(Mine.Status.waiting, mine.status);

		// the mouse passes over the chunk (its panel shows while hovered), then clicks it
		Assert.Null(EngineHost.Drag(Game.Find("mine1"), Game.Find("mine1/chunk")));
		int ore = baza.oreValue;
		Game.Click("mine1/chunk");
		Assert.Equal(0, baza.couriersAvailable);
		WaitFor(() => baza.oreValue == ore + mine.oreAmount, 20);
		Assert.Equal(1, baza.couriersAvailable);

		Game.Click("mine1");
		Game.Click("mine1/miner0");
		Assert.Equal(1, mine.workersWorking);
		Assert.Equal(MinerIcon.MinerIconStatus.noMiner, Icon("mine1/miner0").status);
		WaitFor(() => baza.workersAvailable == 2, 10);
		Game.NoErrors();
	}

	[Fact]
	public void MineRefusesARepairWithoutItsTeamAndMinersWhenFullAndSendsThemHomeWhenLeftFull()
	{
		Town();
		Game.Click("mine1");
		Game.Click("mine1/repair");
		Assert.False(Game.Find("mine1").GetComponent<Mine>().mss.OrderedConstruction);
		Assert.Equal(manager.workersToRepairMine, Refusal().workers);
		Assert.Equal(2, baza.workersAvailable);
		EngineHost.Wait(2);

		Mine mine = RepairedMine();
		Game.Click("mine1/miner0");
		WaitFor(() => mine.oreChunksStoring == 1, mine.baseWorkingTime + 5);
		Game.Click("mine1");
		Game.Click("mine1/miner1");
		Assert.Contains("The mine is full. Send a courier for the ore.", EngineHost.GuiCaptions);
		Assert.Equal(MinerIcon.MinerIconStatus.noMiner, Icon("mine1/miner1").status);
		Assert.Equal(2, baza.workersAvailable);

		// the full bag left for waitWorkerTime sends the miner home
		WaitFor(() => mine.workersWorking == 0, mine.waitWorkerTime + 2);
		WaitFor(() => baza.workersAvailable == 3, 10);

		// the bag, then the base, sends the courier for the chunk
		int ore = baza.oreValue;
		Game.Click("mine1/bag");
		Game.Click("baza");
		WaitFor(() => baza.oreValue == ore + mine.oreAmount, 20);
		Assert.Equal(0, mine.oreChunksStoring);
		Game.NoErrors();
	}

	// the sea levels' wreck: a mine whole from the start, mined until its ore runs out, then the miners go home
	[Fact]
	public void ShipIsMinedUntilItsOreRunsOut()
	{
		Town(19);
		BrokenShip ship = Game.Find("ship").GetComponent<BrokenShip>();
		int ore = baza.oreValue;
		Game.Click("ship");
		Game.Click("ship/miner0");
		Game.Click("ship/miner1");
		WaitFor(() => ship.oreChunksStoring == 1, 30);
		Game.Click("ship/chunk");
		WaitFor(() => ship.remainingOre == 0, 30);
		WaitFor(() => ship.workersWorking == 0, 2 * ship.firingDelay + 1);
		WaitFor(() => baza.couriersAvailable == 1, 10);
		Game.Click("ship/chunk");
		WaitFor(() => baza.oreValue == ore + ship.totalOre, 20);
		Assert.Empty(ship.GetComponentsInChildren<MinerIcon>());
		Assert.Null(ship.GetComponent<DefHighlight>());
		Assert.Equal(ship.materials[0].name, ship.spriteObj.renderer.material.name);
		WaitFor(() => baza.workersAvailable == 2, 10);
		Game.NoErrors();
	}

	[Fact]
	public void StagedBuildingIsPaidByStagesAndBuilt()
	{
		Town();
		University airport = Game.Find("university").GetComponent<University>();
		Game.Click("university");
		Game.Click("university/miner0");
		Game.Click("university/miner1");
		// the first stage is paid with the order
		Assert.Equal(manager.goldStartValue - airport.minGoldPrice, baza.goldValue);
		Assert.Equal(manager.oreStartValue - airport.minOrePrice, baza.oreValue);
		WaitFor(() => airport.workersWorking == 2, 15);
		Assert.Equal(University.Status.production, airport.status);
		WaitFor(() => baza.goldValue == manager.goldStartValue - 2 * airport.minGoldPrice, airport.baseWorkingTime / 2);
		Assert.Equal(manager.oreStartValue - 2 * airport.minOrePrice, baza.oreValue);
		Assert.Equal(airport.materials[1].name, airport.spriteObject.renderer.material.name);

		WaitFor(() => airport.isBuild, airport.baseWorkingTime / 2);
		Assert.Equal(manager.goldStartValue - airport.totalGoldPrice, baza.goldValue);
		Assert.Equal(manager.oreStartValue - airport.totalOrePrice, baza.oreValue);
		Assert.Equal(airport.materials[airport.materials.Count - 1].name, airport.spriteObject.renderer.material.name);
		EngineHost.RunFrame();
		Assert.Empty(airport.GetComponentsInChildren<MinerIcon>());
		Assert.True(Game.Find("university/airship").renderer.enabled);
		Assert.Null(EngineHost.Find("university/scaffold"));
		Assert.True(manager.dialog.missions[0].IsDone);
		WaitFor(() => baza.workersAvailable == 2, 15);
		Game.NoErrors();
	}

	[Fact]
	public void StagedBuildingRefusesWorkersWithoutAStagesMoneyAndSendsThemHomeWhenItRunsOut()
	{
		Town();
		University airport = Game.Find("university").GetComponent<University>();
		baza.goldValue = airport.minGoldPrice - 1;
		Game.Click("university");
		Game.Click("university/miner0");
		Assert.Equal(airport.minGoldPrice, Refusal().gold);
		Assert.Equal(MinerIcon.MinerIconStatus.noMiner, Icon("university/miner0").status);
		Assert.Equal(2, baza.workersAvailable);
		EngineHost.Wait(2.5f);

		// money for the first stage only
		baza.goldValue = airport.minGoldPrice * 3 / 2;
		Game.Click("university");
		Game.Click("university/miner0");
		WaitFor(() => airport.workersWorking == 1, 15);
		WaitFor(() => airport.workersWorking == 0, airport.baseWorkingTime / airport.NumberBuildingStages + 2);
		Assert.Equal(airport.minGoldPrice, Refusal().gold);
		Assert.False(airport.isBuild);
		Assert.Equal(University.Status.empty, airport.status);
		Assert.Equal(MinerIcon.MinerIconStatus.noMiner, Icon("university/miner0").status);
		WaitFor(() => baza.workersAvailable == 2, 15);
		Game.NoErrors();
	}

	// the level's end sends the builders home (StopProcessImmediately): the building stops and is paid no more
	[Fact]
	public void LevelEndStopsTheStagedBuilding()
	{
		Town(47, true);
		University airport = Game.Find("university").GetComponent<University>();
		Game.Click("university");
		Game.Click("university/miner0");
		Game.Click("university/miner1");
		WaitFor(() => airport.workersWorking == 2, 15);
		EngineHost.PressKey(KeyCode.LeftControl, KeyCode.W);
		int gold = baza.goldValue;
		EngineHost.Wait(airport.baseWorkingTime / 2);
		Assert.Equal(LevelManager.GameMode.levelCompleted, manager.curMode);
		Assert.False(airport.isBuild);
		Assert.Equal(0, airport.workersWorking);
		Assert.Equal(gold, baza.goldValue);
		Game.NoErrors();
	}

	// the staged buildings of the levels: the site shows its next stage object, the beach starts with its second worker
	// and sets out its items, the tunnel changes its second sprite when done
	[Theory]
	[InlineData("buildSite")]
	[InlineData("beach")]
	[InlineData("tunnel")]
	public void StagedBuildingsOfTheLevelsShowTheirStages(string name)
	{
		Town();
		University building = Game.Find(name).GetComponent<University>();
		Game.Click(name);
		Game.Click(name + "/miner0");
		WaitFor(() => building.workersWorking == 1, 15);
		if (building is BeachLvl31)
		{
			EngineHost.Wait(2);
			Assert.NotEqual(University.Status.production, building.status);
		}
		Game.Click(name);
		Game.Click(name + "/miner1");
		WaitFor(() => building.workersWorking == 2, 15);
		Assert.Equal(University.Status.production, building.status);
		BuildSiteOf3dObject site = building as BuildSiteOf3dObject;
		if (site != null)
		{
			WaitFor(() => site.states[1].active, building.baseWorkingTime / 2);
			Assert.False(site.states[0].active);
		}
		BeachLvl31 beach = building as BeachLvl31;
		if (beach != null)
			WaitFor(() => beach.BeachItems[1].renderer.enabled, building.baseWorkingTime / 2);
		TunnelLvl22 tunnel = building as TunnelLvl22;
		if (tunnel != null)
		{
			WaitFor(() => tunnel.isBuild, building.baseWorkingTime / 2 + 2);
			Assert.Equal("tunnelBuilt", tunnel.SpriteObj2.renderer.material.name);
		}
		Game.NoErrors();
	}

	// the beach needs two builders: with three at work, one sent home leaves the other two building
	[Fact]
	public void BeachGoesOnWhenOneOfThreeBuildersIsSentHome()
	{
		Town();
		BeachLvl31 beach = Game.Find("beach").GetComponent<BeachLvl31>();
		Game.Click("baza");
		Game.Click("hireWorker");
		WaitFor(() => baza.workersAvailable == 3, 15);
		for (int i = 0; i < 3; i++)
		{
			Game.Click("beach");
			Game.Click("beach/miner" + i);
		}
		WaitFor(() => beach.workersWorking == 3, 15);
		Game.Click("beach");
		Game.Click("beach/miner0");
		EngineHost.RunFrame();
		Assert.Equal(2, beach.workersWorking);
		Assert.Equal(University.Status.production, beach.status);
		Game.NoErrors();
	}

	// level 35: its airport is a workshop, paid for with the town's first money
	[Fact]
	public void WorkshopIsPaidByACourier()
	{
		Town(35);
		Workshop workshop = Game.Get<Workshop>();
		Game.Click("workshop");
		Game.Click("workshop/pay");
		Assert.True(workshop.ordered);
		Assert.Equal(manager.goldStartValue - manager.levelTargetGold, baza.goldValue);
		Assert.Equal(manager.oreStartValue - manager.levelTargetOre, baza.oreValue);
		Assert.Equal(0, baza.couriersAvailable);
		Assert.False(EngineHost.IsClickable(Game.Find("workshop/pay")));
		WaitFor(() => workshop.payed && manager.dialog.missions[2].IsDone, 20);
		WaitFor(() => baza.couriersAvailable == 1, 10);
		Game.NoErrors();
	}

	// level 10: the workshop costs the level's targets, more than the town starts with
	[Fact]
	public void WorkshopRefusesWhileGoldAndOreAreShort()
	{
		Town(10);
		Workshop workshop = Game.Get<Workshop>();
		Game.Click("workshop");
		Game.Click("workshop/pay");
		Assert.False(workshop.ordered);
		Assert.Equal(manager.levelTargetGold, Refusal().gold);
		Assert.Equal(manager.levelTargetOre, Refusal().ore);
		Assert.Equal(manager.goldStartValue, baza.goldValue);
		Assert.Equal(1, baza.couriersAvailable);
		Game.NoErrors();
	}
}
