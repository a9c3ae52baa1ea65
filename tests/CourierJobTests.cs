/*
 * Each test loads a level scene through Level, which also closes the opening dialogs and caches
 * the scene's Baza and LevelManager in static fields for the helpers. The tests then act as the
 * player through Game.Click and the Drag helper, let game time pass with WaitFor, RunFrame or Wait
 * until a condition holds, and check gold, ore, couriers, delivery statuses and mission flags.
 * ChooseOffer and Refusal find market plates and refusal panels among the scene's objects, and
 * most tests finish with Game.NoErrors.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;
using Need = DeliveriesManager.DeliveriesManagerStatuses;

// The couriers' jobs in a level of the start's town: food, mail, utility charges, market deals, bonus boxes,
// the thug and level 50's dynamite, each ordered by clicks and drags as the player does, and the orders refused.
public class CourierJobTests
{
	/// <summary>
	/// These are set by Level; each test calls Level first, since otherwise they would be null or
	/// still hold the previous test's objects.
	/// </summary>
	static Baza baza;
	static LevelManager manager;

	// level N with its first dialog read through
	static void Level(int number)
	{
		Game.Start("Level_" + number);
		CloseDialogs();
		baza = Game.Get<Baza>();
		manager = Game.Get<LevelManager>();
	}

	static bool CouriersBack()
	{
		return baza.couriersOutside.Count == 0;
	}

	static void Drag(string from, string to)
	{
		// Both ends are found by path; the drag's result must be null for the test to continue.
		Assert.Null(EngineHost.Drag(Game.Find(from), Game.Find(to)));
	}

	static bool Shows(string text)
	{
		// This matches any part of a caption and skips null captions, so a counter such as "1 of
		// 5" can be checked without the rest of the text.
		return EngineHost.GuiCaptions.Any(c => c != null && c.Contains(text));
	}

	// the market's offer plate that carries this deal
	static void ChooseOffer(string icon, int gold, int ore)
	{
		Game.Click("market");
		Game.Click(icon);
		// Choosing the icon must leave exactly three clickable plates.
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(ProposalButton)).Count(p => EngineHost.IsClickable(((ProposalButton)p).gameObject)));
		// Single fails the test unless exactly one clickable plate has this gold and ore.
		ProposalButton plate = UnityEngine.Object.FindObjectsOfType(typeof(ProposalButton)).Cast<ProposalButton>()
			.Single(p => EngineHost.IsClickable(p.gameObject) && p.proposal.gold == gold && p.proposal.ore == ore);
		Assert.Null(EngineHost.Click(plate.gameObject));
	}

	// the panel of a refused order: what is lacking
	static InfoPan Refusal()
	{
		// This is null when no refusal panel is open; more than one panel fails the test.
		return UnityEngine.Object.FindObjectsOfType(typeof(InfoPan)).Cast<InfoPan>().SingleOrDefault(p => p.negative);
	}

	[Fact]
	public void FoodFromTheMarketServesAHouseAndBringsGold()
	{
		Level(7);
		DeliveriesManager house = Of<DeliveriesManager>("house1");
		WaitFor(() => house.status == Need.haveNeedOnce, 20, "house needs food");
		// One more frame lets the market's food attention icon show (layer 0) before it is
		// checked.
		EngineHost.RunFrame();
		Assert.Equal(0, Game.Find("market/food/attention").layer);
		Game.Click("market");
		Drag("market/food", "house1/food");
		// The level's only courier is now out; it counts as available again after it returns.
		Assert.Equal(0, baza.couriersAvailable);
		Assert.NotNull(house.ServingCourier);
		EngineHost.RunFrame();
		Assert.Equal(Need.servedNeedOnce, house.status);
		WaitFor(CouriersBack, 20, "courier back");
		Assert.Equal(1, baza.couriersAvailable);
		// 1000 is the starting gold these tests assume; the food delivery's rate is added when the
		// courier is back.
		Assert.Equal(1000 + manager.defaultDeliveryOnceRate, baza.goldValue);
		Assert.Equal(Need.defaultStatus, house.status);
		Assert.Equal(1, house.foodDeliveryAmount);
		Assert.True(Shows("Deliver food: 1 of 5"));
		Game.NoErrors();
	}

	// a house whose deliveries were not handed their house in the scene finds it and comes to need food
	[Fact]
	public void DeliveriesFindTheirHouseThemselves()
	{
		Level(1);
		DeliveriesManager house = Of<DeliveriesManager>("house1");
		// houseObj is cleared before any frame runs, so the deliveries have to find their House on
		// their own.
		house.houseObj = null;
		WaitFor(() => house.status == Need.haveNeedOnce, 20, "house needs food");
		Assert.Equal(Of<House>("house1"), house.houseObj);
		Game.NoErrors();
	}

	[Fact]
	public void TwoFreeHousesArePairedForMailAndTheLetterIsCarried()
	{
		Level(5);
		Game.Click("baza");
		// A second courier lets both food deliveries go out together.
		Game.Click("hireCourier");
		DeliveriesManager house1 = Of<DeliveriesManager>("house1"), house2 = Of<DeliveriesManager>("house2");
		// both houses' first need is food; with it served they are free for mail
		WaitFor(() => house1.status == Need.haveNeedOnce && house2.status == Need.haveNeedOnce, 20, "houses need food");
		foreach (string house in new[] { "house1", "house2" })
		{
			Game.Click("market");
			Drag("market/food", house + "/food");
		}
		// The timeout allows for the mail cooldown plus 20, since pairing waits for it.
		WaitFor(() => house1.recieverDM == house2 || house2.recieverDM == house1, manager.mailDeliveryLocalCooldown + 20, "houses paired");
		// Either house may have become the sender; the other one is its receiver.
		DeliveriesManager sender = house1.recieverDM == house2 ? house1 : house2, receiver = sender.recieverDM;
		Assert.Equal(Need.haveMail, sender.status);
		Assert.Equal(Need.needMail, receiver.status);
		Assert.Equal(0, Game.Find(sender.name + "/mailAttention").layer);
		// Gold is read only after the food couriers return, so the mail rate is the only change
		// measured.
		WaitFor(CouriersBack, 20, "couriers back");
		int gold = baza.goldValue;
		Game.Click(sender.name);
		Drag(sender.name + "/mail", receiver.name + "/mailTo");
		Assert.Single(baza.couriersOutside);
		WaitFor(CouriersBack, 20, "courier back");
		Assert.Equal(gold + manager.defaultdeliveryMailRate, baza.goldValue);
		Assert.Equal(Need.defaultStatus, sender.status);
		Assert.Equal(Need.defaultStatus, receiver.status);
		Assert.True(manager.dialog.missions[1].IsDone);
		Game.NoErrors();
	}

	[Fact]
	public void TutorialMailGoesFromTheRepairedHouseToItsReceiver()
	{
		Level(1);
		Game.Click("baza");
		Game.Click("hireWorker");
		Game.Click("brokenHouse3");
		Game.Click("brokenHouse3/repair");
		DeliveriesManager sender = Of<DeliveriesManager>("brokenHouse3"), receiver = Of<DeliveriesManager>("house1");
		WaitFor(() => sender.status == Need.haveMail, 40, "tutorial pairs the houses");
		Assert.Equal(receiver, sender.recieverDM);
		Assert.Equal(Need.needMail, receiver.status);
		// Dialogs that came up during the wait are closed before the mail is dragged.
		CloseDialogs();
		Game.Click("brokenHouse3");
		int gold = baza.goldValue;
		Drag("brokenHouse3/mail", "house1/mailTo");
		Assert.Single(baza.couriersOutside);
		Assert.True(receiver.MailCourierSend);
		WaitFor(CouriersBack, 20, "courier back");
		Assert.Equal(gold + manager.defaultdeliveryMailRate, baza.goldValue);
		// the sender's food need, that came while it was broken, shows at once
		Assert.NotEqual(Need.haveMail, sender.status);
		Assert.Null(sender.recieverDM);
		Assert.Equal(Need.defaultStatus, receiver.status);
		Assert.Equal(1, receiver.letterDeliveryAmount);
		Assert.True(manager.dialog.missions[2].IsDone);
		Game.NoErrors();
	}

	// the tutorial's sender is a house that waits for a letter itself: that pair is undone, its sender freed
	[Fact]
	public void TutorialMailFromAHouseWaitingForALetter()
	{
		Level(1);
		DeliveriesManager house1 = Of<DeliveriesManager>("house1"), house2 = Of<DeliveriesManager>("house2"), house3 = Of<DeliveriesManager>("house3");
		Assert.True(baza.OrganizeMailDeliveryForTutorial(house1, house2));
		Assert.True(baza.OrganizeMailDeliveryForTutorial(house2, house3));
		Assert.Equal(Need.defaultStatus, house1.status);
		Assert.Null(house1.recieverDM);
		Assert.Equal(Need.haveMail, house2.status);
		Assert.Equal(house3, house2.recieverDM);
		Assert.Equal(house2, house3.senderDM);
		Assert.Equal(Need.needMail, house3.status);
	}

	[Fact]
	public void ReadyUtilityChargeDraggedToTheBaseIsBroughtDoubleForAFullyUpgradedHouse()
	{
		Level(5);
		House house = Of<House>("house1");
		// A fully upgraded house pays its charge twice, as the gold check below expects.
		house.SetStatus(House.HouseStates.fullyUpgraded);
		// The money icon is not clickable until the charge is ready.
		Assert.False(EngineHost.IsClickable(Game.Find("house1/money")));
		WaitFor(() => house.utilityChargeReady, manager.utilityChargeTime + 1, "charge ready");
		Drag("house1/money", "baza");
		Assert.Equal(0, baza.couriersAvailable);
		Assert.True(house.utilityChargeCourierSend);
		WaitFor(CouriersBack, 20, "courier back");
		Assert.Equal(1000 + 2 * manager.utilityCharge, baza.goldValue);
		Assert.False(house.utilityChargeReady);
		Assert.False(house.utilityChargeCourierSend);
		Game.NoErrors();
	}

	// a charge about to spoil blinks by turning its icon; sent for, the icon faces the player again
	[Fact]
	public void ABlinkingChargeIconTurnsBackWhenItsCourierIsSent()
	{
		Level(5);
		House house = Of<House>("house1");
		Transform icon = Game.Find("house1/money").transform;
		house.SetStatus(House.HouseStates.fullyUpgraded);
		// localRotation.y is a quaternion component, the sine of half the angle about y, so a
		// value above 0.5 means the icon is turned more than 60 degrees. The timeout is the charge
		// time plus its lifetime.
		WaitFor(() => house.utilityChargeReady && Math.Abs(icon.localRotation.y) > 0.5f, manager.utilityChargeTime + manager.utilityChargeLifeTime, "icon turned");
		Drag("house1/money", "baza");
		EngineHost.RunFrame();
		Assert.True(house.utilityChargeCourierSend);
		Assert.Equal(Quaternion.identity, icon.localRotation);
		Game.NoErrors();
	}

	[Fact]
	public void SoldOreIsPaidAtOnceAndItsGoldBroughtByACourier()
	{
		Level(2);
		int chosen = 0;
		// This sums the ore of every proposal chosen through Baza's event, to check that the deal
		// is reported once.
		baza.OnProposalChosenEvent += (sender, proposal) => chosen += proposal.ore;
		Market market = Game.Get<Market>();
		baza.oreValue = 1000;
		// The deal sells 1000 ore for 500 gold: ore drops to 0 at once, while gold goes from 1000
		// to 1500 only when the courier returns.
		ChooseOffer("oreToGoldSPIcon", 500, 1000);
		Assert.Equal(0, baza.oreValue);
		Assert.Equal(1000, chosen);
		Assert.Equal(0, baza.couriersAvailable);
		Assert.Equal(Market.MarketStatus.waitingCourierStatus, market.status);
		Assert.True(manager.dialog.missions[1].IsDone);
		WaitFor(() => market.status == Market.MarketStatus.waitingStatus, 10, "courier at the market");
		WaitFor(CouriersBack, 10, "courier back");
		Assert.Equal(1500, baza.goldValue);
		// the market waits before it offers again
		Game.Click("market");
		Assert.False(EngineHost.IsClickable(Game.Find("oreToGoldSPIcon")));
		WaitFor(() => market.status == Market.MarketStatus.defaultStatus, market.spTimout, "market offers again");
		Game.NoErrors();
	}

	[Fact]
	public void BonusBoxGoldIsBroughtAndTheBoxIsGone()
	{
		Level(4);
		Game.Click("box1/gift");
		Assert.Equal(0, baza.couriersAvailable);
		Assert.False(EngineHost.IsClickable(Game.Find("box1/gift")));
		WaitFor(CouriersBack, 20, "courier back");
		Assert.Equal(1000 + manager.bonusBoxStaticGoldAmount, baza.goldValue);
		Assert.Null(Game.Get<BonusBox>());
		Assert.Null(EngineHost.Find("box1/gift"));
		Assert.True(manager.dialog.missions[2].IsDone);
		Game.NoErrors();
	}

	// level 7's thug, his mission hidden, robs a courier that brings money past him: his mission shows and the level says
	// so while the game runs on; he is not paid off without his gold; paid off, he goes, the mission is done and told
	[Fact]
	public void ThugRobsACourierWithMoneyThenIsPaidOffAndLeaves()
	{
		Level(7);
		Thug thug = Game.Get<Thug>();
		DeliveriesManager house = Of<DeliveriesManager>("house3");
		// Layer 8 means the thug's mission is hidden; it turns to 0 once he robs.
		Assert.Equal(8, manager.dialog.missions[2].gameObject.layer);
		WaitFor(() => house.status == Need.haveNeedOnce, 20, "house needs food");
		Game.Click("market");
		Drag("market/food", "house3/food");
		WaitFor(() => thug.IsGeting, 20, "thug robs the courier");
		EngineHost.RunFrames(2);
		Assert.True(manager.dialog.IsDialogPlaying);
		Assert.Equal(LevelManager.GameMode.def, manager.curMode);
		// The first line element of the second dialog's XML must be shown.
		Assert.True(Shows(manager.dialog.dialogs[1].SelectNodes("line")[0].InnerText));
		Assert.Equal(0, manager.dialog.missions[2].gameObject.layer);
		Assert.False(manager.dialog.missions[2].IsDone);
		WaitFor(CouriersBack, 20, "courier back");
		// Gold stays at 1000, because the robbed delivery brings nothing.
		Assert.Equal(1000, baza.goldValue);

		// At one gold short of the penalty, paying is refused: gold is unchanged and the thug
		// still blocks his waypoint.
		baza.goldValue = manager.banditPenaltySize - 1;
		Game.Click("thug");
		Game.Click("thug/pay");
		Assert.Equal(manager.banditPenaltySize - 1, baza.goldValue);
		Assert.True(thug.GetComponent<Waypoint2>().isBlock);
		baza.goldValue = 1000;
		Game.Click("thug");
		Game.Click("thug/pay");
		Assert.Equal(1000 - manager.banditPenaltySize, baza.goldValue);
		Assert.False(thug.GetComponent<Waypoint2>().isBlock);
		WaitFor(() => thug.GoingAway && manager.dialog.missions[2].IsDone, 20, "thug paid off");
		EngineHost.RunFrame();
		Assert.True(Shows(manager.dialog.dialogs[2].SelectNodes("line")[0].InnerText));
		// thug == null relies on Unity's null check for a destroyed object.
		WaitFor(() => thug == null && CouriersBack(), 30, "thug gone, courier back");
		Assert.Equal(1000 - manager.banditPenaltySize, baza.goldValue);
		Game.NoErrors();
	}

	// a thug set up without a direction to leave by starts all the same
	[Fact]
	public void AThugWithoutALeaveDirectionStarts()
	{
		Level(7);
		// This is a copy of the thug under the same parent, with no leave direction; the test
		// passes if a frame runs without errors.
		GameObject second = (GameObject)UnityEngine.Object.Instantiate(Game.Find("thug"));
		second.transform.parent = Game.Find("thug").transform.parent;
		second.GetComponent<Thug>().directionToGoAway = null;
		EngineHost.RunFrame();
		Game.NoErrors();
	}

	[Fact]
	public void DynamiteIsCarriedToTheMinesAndTheButtonBlowsThemUp()
	{
		Level(50);
		ProvinceLevel50 level = Game.Get<ProvinceLevel50>();
		baza.oreValue = 1000;
		baza.goldValue = 1000;
		// Nine workers are set here; the waits below check that all nine are back.
		baza.workersAvailable = 9;
		WaitFor(() => level.icon.gameObject.active, 1, "dynamite on sale");
		CloseDialogs();
		// mine1 built before the dynamite: the courier makes it a ruin again, and its builders are not kept for the rebuild
		Game.Click("mine1");
		Game.Click("mine1/repair");
		WaitFor(() => Of<Mine>("mine1").isBuild && baza.workersAvailable == 9, manager.mineRepairingTime + 20, "mine1 built");
		Game.Click("market");
		Game.Click("dynamite");
		// Gold after the mine1 repair and the dynamite purchase is 1000 minus both prices.
		Assert.Equal(1000 - manager.mineRepairingGold - level.icon.dynamiteGoldPrice, baza.goldValue);
		Assert.True(level.dynamiteBuyed);
		DynamiteCourier courier = Game.Get<DynamiteCourier>();
		Assert.NotNull(courier);
		// The courier object is destroyed once it is back, so Unity's null check ends the wait.
		WaitFor(() => courier == null, 40, "dynamite courier back");
		Assert.False(Of<Mine>("mine1").isBuild);
		foreach (string mine in new[] { "mine1", "mine2", "mine3" })
		{
			Game.Click(mine);
			Game.Click(mine + "/repair");
		}
		WaitFor(() => manager.dialog.missions[1].IsDone && baza.workersAvailable == 9, 60, "mines rebuilt with the dynamite in them");
		Assert.True(level.button.gameObject.active);
		CloseDialogs();
		Game.Click("destroyButton");
		WaitFor(() => level.button.Pressed && manager.dialog.missions[2].IsDone, 30, "rock blown up");
		// mine3 is blown up first; mine1's collider must switch off within a further wait of 5.
		Assert.False(Of<Mine>("mine3").collider.enabled);
		WaitFor(() => !Of<Mine>("mine1").collider.enabled, 5, "last mine blown up");
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType(typeof(Detonator)));
		Game.NoErrors();
	}

	[Fact]
	public void OrdersWithoutGoldOrCourierAreRefusedAndNothingIsPaid()
	{
		Level(5);
		// With 50 gold, the deal priced at 100 gold for 50 ore is refused, and the panel shows
		// gold 100 and couriers 0.
		baza.goldValue = 50;
		ChooseOffer("goldToOreSPIcon", 100, 50);
		Assert.Equal(100, Refusal().gold);
		Assert.Equal(0, Refusal().couriers);
		// Ore stays at the level's 500 and no courier leaves, so nothing was paid or delivered.
		Assert.Equal(500, baza.oreValue);
		Assert.Empty(baza.couriersOutside);
		Assert.True(Shows("Make deals at the market: 0 of 3"));

		// the only courier goes to sell ore: the deal counts, and orders wanting a courier get none
		baza.goldValue = 1000;
		EngineHost.Wait(3);
		ChooseOffer("oreToGoldSPIcon", 50, 100);
		// Selling 100 ore takes it at once, from 500 to 400.
		Assert.Equal(400, baza.oreValue);
		EngineHost.RunFrame();
		Assert.True(Shows("Make deals at the market: 1 of 3"));
		// With the only courier out, the gift click is refused: the gift stays clickable and gold
		// stays at 1000.
		Game.Click("box1/gift");
		Assert.True(EngineHost.IsClickable(Game.Find("box1/gift")));
		Assert.Equal(1000, baza.goldValue);
		Assert.Single(baza.couriersOutside);
		Game.NoErrors();
	}

	[Fact]
	public void OnceTheWorkshopIsPaidCouriersRideAndStillBringTheirGold()
	{
		Level(6);
		// Target gold and ore are set so that the workshop can be paid.
		baza.goldValue = manager.levelTargetGold;
		baza.oreValue = manager.levelTargetOre;
		Game.Click("workshop");
		Game.Click("workshop/pay");
		WaitFor(() => manager.isCourierRiding && CouriersBack(), 30, "workshop paid, courier back");
		Game.Click("box1/gift");
		// After the workshop is paid, couriers go out as clones of the bicycle prefab.
		Assert.NotNull(Game.Find("courierBicycle(Clone)"));
		WaitFor(CouriersBack, 15, "bicycle courier back");
		// The check expects the workshop payment to have left 0 gold, so the box's gold is all
		// there is.
		Assert.Equal(manager.bonusBoxStaticGoldAmount, baza.goldValue);
		Game.NoErrors();
	}
}
