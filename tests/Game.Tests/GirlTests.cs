/*
 * Runs the girl list, the fitting room and their popups as a signed-in player, then checks the
 * screen text and the girl state the server kept on the account. GirlList and FittingRoom sign in
 * with an optional prepare step that edits the seeded account before the client loads it. Both
 * then wait for the main screen to name Ara before opening their screen. A cell is picked by
 * index, written as "#n" after the handler name. Most steps end with "frames n" so the server's
 * reply is drawn before the screen is read.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Xunit;
using static GameServer.Msg;

/// <summary>
/// The girl screens (GIRLMAIN, FITTING_ROOM and their popups) as a new user uses them from the main
/// screen, against the stand-in server and its seed (girl 20101 Ara is the main girl, 20102 Bora is owned,
/// 20103 Chae and 20104 Dami are locked, 20105 to 20111 unknown).
/// </summary>
public class GirlTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public GirlTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>
	/// Formats n with group separators the way the top bar prints credit, so 10100 is matched as
	/// 10,100.
	/// </summary>
	private static string Coins(int n) => "Fuel_Credit_Gold_Panel/creditLabel: " + n.ToString("N0");

	/// <summary>
	/// The girl as the server keeps her on the account, not as the client shows her.
	/// </summary>
	private MyGirlInfo Girl(string id, int girlid) => fixture.World.Accounts[id].Girl(girlid);

	/// <summary>Signed in, on the girl list with the main girl picked.</summary>
	private PlayerRun GirlList(string id, Action<GameServer.Account> prepare = null)
	{
		// prepare edits the seeded account before the client loads it; null leaves the seed as it
		// is.
		PlayerRun player = fixture.SignIn(id, prepare);
		// Once the main screen shows her, its buttons are set
		player.Until("gInfoNameLabel: Ara");
		player.Do("call SSMain.OnClickDateButton");
		player.Until("sub-scene GIRLMAIN", "nameLabel: Ara");
		return player;
	}

	/// <summary>Signed in, in the fitting room of the main girl.</summary>
	private PlayerRun FittingRoom(string id, Action<GameServer.Account> prepare = null)
	{
		PlayerRun player = fixture.SignIn(id, prepare);
		player.Until("gInfoNameLabel: Ara");
		// Entered from the main girl's detail, so the fitting room opens on Ara.
		player.Do("call SSMain.OnClickGirlDetail");
		player.Until("sub-scene FITTING_ROOM", "profileWindow/nameLabel: Ara");
		return player;
	}

	[Fact]
	public void ListsOwnedLockedAndUnknownGirlsOnTwoPages()
	{
		using (PlayerRun player = GirlList("girls-list")) {
			// #2 is the third cell, the locked Chae; her job and the condition of meeting Ara
			// show.
			string screen = player.Do("call GirlMainCell.OnClick #2", "frames 20");
			Assert.Contains("nameLabel: Chae", screen);
			Assert.Contains("lockGirlInfo/lockGirlJobLabel: Student", screen);
			Assert.Contains("GirlUnlockConditionCell(Clone)/textLabel: Meet [FFCCFF]Ara[-] first", screen);
			Assert.Contains("popup UnknownGirlPopup", player.Do("call SSGirlMain.OnClickLockGirlDetail", "frames 10"));
			// #4 is an unknown girl; her detail uses its own handler but opens the same popup.
			player.Do("call UnknownGirlPopup.OnClickClose", "call GirlMainCell.OnClick #4", "frames 20");
			Assert.Contains("popup UnknownGirlPopup", player.Do("call SSGirlMain.OnClickUnknownDetail", "frames 10"));
			player.Do("call UnknownGirlPopup.OnClickClose");
			// The next page takes the selection away; its cell shows the eleventh girl.
			Assert.DoesNotContain("nameLabel:", player.Do("call SSGirlMain.OnClickRight", "frames 50"));
			// On the second page, #10 is the eleventh girl.
			Assert.Contains("nameLabel: Kara", player.Do("call GirlMainCell.OnClick #10", "frames 20"));
			Assert.DoesNotContain("nameLabel:", player.Do("call SSGirlMain.OnClickLeft", "frames 50"));
		}
	}

	[Fact]
	public void MakesAnOwnedGirlTheMainGirlAndNotALockedOne()
	{
		using (PlayerRun player = GirlList("girls-main")) {
			// Pressing main on the locked Chae leaves MainGirl at 20101. The owned Bora (#1) then
			// becomes main, and the main screen shows her after Back.
			player.Do("call GirlMainCell.OnClick #2", "frames 20", "call SSGirlMain.OnPressMainGirl", "frames 50");
			Assert.Equal(20101, fixture.World.Accounts["girls-main"].User.MainGirl);
			player.Do("call GirlMainCell.OnClick #1", "frames 20", "call SSGirlMain.OnPressMainGirl", "frames 50");
			Assert.Equal(20102, fixture.World.Accounts["girls-main"].User.MainGirl);
			player.Do("call SSGirlMain.OnClickBack");
			Assert.Contains("gInfoNameLabel: Bora", player.Until("sub-scene MAIN", "gInfoNameLabel"));
		}
	}

	[Fact]
	public void TakesTheFamiliarityRewardOnceUntilItsTime()
	{
		using (PlayerRun player = GirlList("girls-reward")) {
			// The first tap takes 100 credit and starts the cooldown. The second tap, inside the
			// cooldown, takes nothing, so credit stays 10,100 and the timer reads under an hour.
			player.Do("call SSGirlMain.OnClickReward", "frames 50");
			string screen = player.Do("call SSGirlMain.OnClickReward", "frames 50");
			Assert.Contains(Coins(10100), screen);
			Assert.Contains("rewardCooltimeObject/rewardTimeLabel: 0:59:", screen);
			Assert.Equal(10100, fixture.World.Accounts["girls-reward"].User.Coin);
		}
	}

	[Fact]
	public void StartsADateFromTheGirlList()
	{
		using (PlayerRun player = GirlList("girls-date")) {
			player.Do("call SSGirlMain.OnClickDateStart");
			// The date map opens (and asks the server for the date at once).
			Stopwatch clock = Stopwatch.StartNew();
			// Polls two frames at a time, up to 20 seconds, because the date map has no fixed load
			// time in frames.
			while (!player.Do("frames 2").Contains("sub-scene DATE_MAP"))
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "no date map");
		}
	}

	[Fact]
	public void AGirlCoolingDownOffersToEndTheWait()
	{
		// The prepare step puts Ara's date cooldown an hour past the world's clock.
		using (PlayerRun player = GirlList("girls-cooling", a => a.Put(With(a.Girl(20101), "DateCoolTime", GameServer.World.Now + 3600)))) {
			Assert.Contains("dateCooltimeObject/dateCooltimeLabel: 0:59:", player.Do("frames 60"));
			// With just under an hour left, four quarter hours have started, so ending the wait
			// costs 4 × 2 = 8 cash.
			string screen = player.Do("call SSGirlMain.OnClickDateCooltime", "frames 10");
			Assert.Contains("popup DateCooltimePopup", screen);
			// 2 cash for each started quarter hour
			Assert.Contains("DateCooltimePopup(Clone)/cashLabel: 8", screen);
		}
	}

	[Fact]
	public void DressesAndUndressesTheGirl()
	{
		using (PlayerRun player = FittingRoom("girls-dress")) {
			// The inventory tab selects the party dress first. Equipping puts it in dress slot 2;
			// unequipping sets the slot back to -1.
			string screen = player.Do("call SSFittingRoom.OnPressInventoryTab", "frames 10");
			Assert.Contains("itemNameLabel: Party dress", screen);
			Assert.Contains("equipButton/caption: equip", screen);
			Assert.Contains("unequipButton/caption: unequip", player.Do("call SSFittingRoom.OnClickEquip", "frames 50"));
			Assert.Equal(2, Girl("girls-dress", 20101).DressSlot);
			Assert.Contains("equipButton/caption: equip", player.Do("call SSFittingRoom.OnClickUnequip", "frames 50"));
			Assert.Equal(-1, Girl("girls-dress", 20101).DressSlot);
		}
	}

	[Fact]
	public void SellsACostume()
	{
		using (PlayerRun player = FittingRoom("girls-sell")) {
			// Cell #2 is the costume with ItemId 4. Selling it goes through a confirm, adds 100
			// credit and removes the item from the account.
			player.Do("call SSFittingRoom.OnPressInventoryTab", "call FittingRoomInvenSlot.OnClickCell #2", "frames 10");
			Assert.Contains("popup CommonPopup", player.Do("call SSFittingRoom.OnClickSell", "frames 10"));
			Assert.Contains(Coins(10100), player.Do("call CommonPopup.OnClickOk", "frames 50"));
			Assert.DoesNotContain(fixture.World.Accounts["girls-sell"].GirlItems, gi => gi.ItemId == 4);
		}
	}

	[Fact]
	public void ShowsAndHidesTheSpecialDressAndThePortrait()
	{
		using (PlayerRun player = FittingRoom("girls-special")) {
			// Cell #1 is a special dress. Equipping it sets special slot 3 and makes it visible;
			// the show button then turns visibility off on the server.
			player.Do("call SSFittingRoom.OnPressInventoryTab", "call FittingRoomInvenSlot.OnClickCell #1", "call SSFittingRoom.OnClickEquip", "frames 50");
			Assert.Equal(3, Girl("girls-special", 20101).SpecialDressSlot);
			Assert.True(Girl("girls-special", 20101).SpecialDressVisibleCheck);
			player.Do("call SSFittingRoom.OnClickShowSpecialDress", "frames 50");
			Assert.False(Girl("girls-special", 20101).SpecialDressVisibleCheck);
			// Portrait mode hides both the top bar and the item list; turning it off brings the
			// list back with the race suit showing.
			string screen = player.Do("call SSFittingRoom.OnClickPortraitOn", "frames 20");
			Assert.DoesNotContain("Fuel_Credit_Gold_Panel/creditLabel", screen);
			Assert.DoesNotContain("itemNameLabel", screen);
			Assert.Contains("itemNameLabel: Race suit", player.Do("call SSFittingRoom.OnClickPortraitOff", "frames 20"));
		}
	}

	[Fact]
	public void TakesAMemoryRewardOnce()
	{
		using (PlayerRun player = GirlList("girls-memory")) {
			string screen = player.Do("call SSGirlMain.OnClickAchievement", "frames 30");
			Assert.Contains("popup MemoryPopup", screen);
			Assert.Contains("MemoryPopupEventCell(Clone)/name: Hello", screen);
			// The cells go by state: the taken one, then the one whose reward waits.
			player.Do("call MemoryPopupEventCell.OnClickGetButton #1", "frames 50");
			Assert.Contains(Coins(10300), player.Do("call MemoryPopupEventCell.OnClickGetButton #1", "frames 50"));
			Assert.Equal(10300, fixture.World.Accounts["girls-memory"].User.Coin);
		}
	}

	[Fact]
	public void ShowsTheCostumesSheWasGiven()
	{
		using (PlayerRun player = GirlList("girls-gifts")) {
			// The gift tab counts the costumes given: one of one.
			string screen = player.Do("call SSGirlMain.OnClickAchievement", "frames 30", "call MemoryPopup.OnClickGift", "frames 10");
			Assert.Contains("giftTabScript/clothesAccCountLabel: [f5bb41](1/1)", screen);
			// #0 is the party dress cell; tapping its icon opens the description popup.
			screen = player.Do("call MemoryGiftCell.OnClickIcon #0", "frames 10");
			Assert.Contains("popup GiftItemDescPopup", screen);
			Assert.Contains("GiftItemDescPopup(Clone)/PanelChild/ContentsObject/name: Party dress", screen);
			// The achievement tab takes the gift tab and its description away.
			screen = player.Do("call MemoryPopup.OnClickAchieve", "frames 10");
			Assert.DoesNotContain("giftTabScript/", screen);
			Assert.DoesNotContain("GiftItemDescPopup", screen);
		}
	}

	[Fact]
	public void TakesAnAchievementRewardOnce()
	{
		using (PlayerRun player = fixture.SignIn("girls-achievement")) {
			string screen = player.Do("call SSMain.OnClickMyAch", "frames 20");
			Assert.Contains("AchievementCell(Clone)/NameLabel: First win", screen);
			Assert.Contains("AchievementCell(Clone)/RewardButton/RewardValueLabel: x500", screen);
			player.Do("call AchievementCell.OnClickGetReward #0", "frames 50");
			// Two taps on the first achievement's reward: 500 credit only once, taking credit to
			// 10,500.
			screen = player.Do("call AchievementCell.OnClickGetReward #0", "frames 50");
			Assert.Contains(Coins(10500), screen);
			// Its reward button gives way to sharing.
			Assert.DoesNotContain("RewardValueLabel: x500", screen);
		}
	}

	[Fact]
	public void RefusesAnExpansionWhoseConditionsAreNotMet()
	{
		using (PlayerRun player = GirlList("girls-expand-no")) {
			string screen = player.Do("call SSGirlMain.OnClickGirlExpansion", "frames 30");
			// Ara's expansion needs three conditions and none are met, so the expansion is refused
			// and her rarity stays 1.
			Assert.Contains("GirlExpansionCell(Clone)/gaugeLabel: 0/3", screen);
			Assert.Contains("messageLabel: Her conditions are not met yet", player.Do("call GirlExpansionPopup.OnClickExpansion", "frames 10"));
			Assert.Equal(1, Girl("girls-expand-no", 20101).Rarity);
			// Bora has no expansion in the table.
			player.Do("call OneButtonCommonPopup.OnClickOk", "call GirlExpansionPopup.OnClickClose", "call GirlMainCell.OnClick #1", "frames 20");
			// Do with no command reads the screen after Bora's selection.
			Assert.Contains("expansionLockButton/caption: expansion locked", player.Do());
			Assert.Contains("messageLabel: Coming in a later update", player.Do("call SSGirlMain.OnClickGirlExpansionLock", "frames 5"));
		}
	}

	[Fact]
	public void ExpandsTheGirlsLimitWhenHerConditionsAreMet()
	{
		// Familiarity level 4, happy, her swimsuit given
		using (PlayerRun player = FittingRoom("girls-expand", a => {
			// Familiarity 600 and the happy emotion, together with the added item of type 80505,
			// are what the expansion asks for.
			a.Put(With(a.Girl(20101), "Familiarity", 600, "Emotion", (int)EnumEmotion.HAPPY));
			a.GirlItems.Add(New<GirlItemInfo>("ItemId", 9L, "ItemType", 80505, "StackNum", 1));
		})) {
			// Clear, followed by its confirm, fills the gauge to 3 of 3.
			player.Do("call SSFittingRoom.OnClickGirlExpansion", "frames 30", "call GirlExpansionCell.OnClickClear", "frames 10");
			Assert.Contains("gaugeLabel: 3/3", player.Do("call MoneyUseConfirmPopup.OnClickOk", "frames 50"));
			player.Do("call GirlExpansionPopup.OnClickExpansion");
			string screen = player.Until("expansionMaxButton/caption: expansion max");
			// After the expansion, credit is 5,000 and cash is 15, down from the seed's 10,000 and
			// 20, and her rarity rises to 2.
			Assert.Contains(Coins(5000), screen);
			Assert.Equal(2, Girl("girls-expand", 20101).Rarity);
			Assert.Equal(15, fixture.World.Accounts["girls-expand"].User.Cash);
			// At rarity 2 the button turns into the max button, which only shows a message.
			Assert.Contains("messageLabel: Her limit is expanded as far as it goes", player.Do("call SSFittingRoom.OnClickGirlExpansionMax", "frames 5"));
		}
	}

	[Fact]
	public void GivesHerRosesFromTheInventory()
	{
		// Ara's limit expanded: the girl list of the gift shows her
		using (PlayerRun player = fixture.SignIn("girls-rose", a => a.Put(With(a.Girl(20101), "Rarity", 2)))) {
			player.Do("call SSMain.OnClickItemButton");
			player.Until("sub-scene INVENTORY");
			// #3 is the rose stack; using it lists the girls who can take a gift.
			Assert.Contains("itemNameLabel: Rose", player.Do("call InvenItem.OnClick #3"));
			Assert.Contains("GiftGirlCell(Clone)/girlNameLabel: Ara", player.Do("call SSInventory.OnClickUseItem", "frames 20"));
			// Both of the stack
			player.Do("call GiftGirlCell.OnClickSelect", "call StackGiftPopup.OnPressCountUp", "call StackGiftPopup.OnRelease", "call StackGiftPopup.OnClickOk");
			player.Until("popup ExGiftToGirlPopup", "giftNameLabel: Rose", "textLabel: A rose, for me? I love it!");
			Assert.Equal(20, Girl("girls-rose", 20101).Familiarity);
			Assert.DoesNotContain(fixture.World.Accounts["girls-rose"].Items, x => x.Itemtype == 67001);
			// Next ends her line of speech and closes the gift popup.
			Assert.DoesNotContain("popup ExGiftToGirlPopup", player.Do("call ScriptManager.OnClickNext", "frames 100"));
		}
	}
}
