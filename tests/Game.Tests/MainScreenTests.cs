/*
 * Exercises the main screen's own buttons, its top bar and its popups for a signed-in player,
 * reading both the screen and the account the fixture's server keeps. Several tests change the
 * account between two runs. They end the first run, edit the account through SetUser or With on
 * Rest, then sign in again with Restart so the client loads the edited state. Tests that pass true
 * as the last sign-in argument get the notice popups and, on a first login of the day, the
 * attendance popup. A same-day Restart grants no second attendance.
 */
using System;
using System.Linq;
using Xunit;
using static GameServer.Msg;

/// <summary>
/// The main screen's own jobs (SSMain, its top bar and popups), each as a new user does them: the
/// player against the stand-in server, read from the screen, and the state the server kept.
/// </summary>
public class MainScreenTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public MainScreenTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	private GameServer.Account Account(string id) => fixture.World.Accounts[id];

	/// <summary>
	/// Signs in from the seed unchanged.
	/// </summary>
	private PlayerRun Main(string id) => fixture.SignIn(id);

	/// <summary>The player again, the same day: the notices and the new quest again, no attendance.</summary>
	private PlayerRun Again(string id) => fixture.Restart(id);

	[Fact]
	public void TopBarShowsTheProfileAndFuelItemsFillTheTank()
	{
		using (PlayerRun player = Main("profile")) {
			// The top bar of a fresh account: level 1, 0 of 100 exp, a full tank of 10 and 20
			// gold.
			string screen = player.Do();
			Assert.Contains("Fuel_Credit_Gold_Panel/levelLabel: Lv.1", screen);
			Assert.Contains("Fuel_Credit_Gold_Panel/expLabel: 0/100", screen);
			Assert.Contains("Fuel_Credit_Gold_Panel/fuelLabel: 10/10", screen);
			Assert.Contains("Fuel_Credit_Gold_Panel/goldLabel: 20", screen);

			// A full tank takes no fuel item.
			screen = player.Do("call FuelCreditGoldPanel.OnClickFuel", "frames 20", "call FuelUseCell.OnClickUse", "frames 5");
			Assert.Contains("popup FuelUsePopup", screen);
			Assert.Contains("Your tank is already full", screen);
		}
		// Three units short: a fuel can of five units (three from the seed) fills it, two over the tank
		GameServer.Account a = Account("profile");
		// Fueltime is when the tank will be full again. Setting it 3 × 300 seconds ahead leaves
		// three units missing, so the bar reads 7/10 with the next unit under five minutes away.
		a.SetUser("Fueltime", GameServer.World.Now + 3 * 300);
		// Restart so the client reads the new Fueltime.
		using (PlayerRun player = Again("profile")) {
			string screen = player.Do("call FuelCreditGoldPanel.OnClickFuel", "frames 20");
			Assert.Contains("Fuel_Credit_Gold_Panel/fuelLabel: 7/10", screen);
			Assert.Contains("Fuel_Credit_Gold_Panel/fuelTimeLabel: 4:", screen);
			Assert.Contains("FuelUseCell(Clone)/countLabel: X 3", screen);
			// One can takes the stack from 3 to 2 and adds five units to 7, giving 12/10: the tank
			// may go past its size.
			player.Do("call FuelUseCell.OnClickUse", "frames 20");
			Assert.Equal(2, a.Items.Single(i => i.Itemtype == 63001).StackNum);
			player.Until("Fuel_Credit_Gold_Panel/fuelLabel: 12/10");
		}
	}

	[Fact]
	public void MainGirlGivesHerRewardOnceACoolDown()
	{
		using (PlayerRun player = Main("girl")) {
			GameServer.Account a = Account("girl");
			string screen = player.Do("call SSMain.OnClickReward", "frames 30");
			// The reward adds 100 credit to 10,000 and starts a cooldown just under an hour.
			Assert.Equal(10100, a.User.Coin);
			Assert.Contains("gInfoRewardCooltimeLabel: 00:59", screen);
			Assert.Contains("Fuel_Credit_Gold_Panel/creditLabel: 10,100", screen);

			// In the cool-down the server gives nothing.
			player.Do("call SSMain.OnClickReward", "frames 30");
			Assert.Equal(10100, a.User.Coin);

			// The heart button and then the gauge open the familiarity popup. Closing it and
			// tapping the girl leaves no popup at all.
			screen = player.Do("call SSMain.OnClickHeartButton", "call HeartGauge.OnClick", "frames 20");
			Assert.Contains("popup FamiliarityPopup", screen);
			screen = player.Do("call FamiliarityPopup.OnClickClose", "call SSMain.OnClickMainGirl", "frames 20");
			Assert.DoesNotContain("popup", screen);
		}
	}

	[Fact]
	public void MainGirlGreetsThenShowsHerDateCoolDown()
	{
		// Bora the main girl, without a quest, cooling down after a date
		using (PlayerRun player = fixture.SignIn("greet", a => {
			a.SetUser("MainGirl", 20102);
			// Dropping Bora's quest leaves the main screen free to greet instead of offering a
			// quest.
			a.Rest = With(a.Rest, "QuestSet", New<QuestSet>("Quest", a.Rest.QuestSet.QuestList.Where(q => q.Girlid != 20102)));
			// Her date cooldown is set an hour past the world's clock.
			a.Put(With(a.Girl(20102), "DateCoolTime", GameServer.World.Now + 3600));
		})) {
			player.Until("ScriptManager/textLabel: Oh, it's you. Shall we go for a drive?", "gInfoNameLabel: Bora");
			// Next dismisses the greeting, and the date window shows what is left of the hour.
			string screen = player.Do("call ScriptManager.OnClickNext", "frames 30");
			Assert.DoesNotContain("ScriptManager/textLabel", screen);
			Assert.Contains("dateWindow/dateCooltimeObject/dateCooltimeLabel: 0:59:", screen);
		}
	}

	[Fact]
	public void MailGiftsGoToTheAccountOneOrAll()
	{
		using (PlayerRun player = Main("mail")) {
			GameServer.Account a = Account("mail");
			string screen = player.Do("call SSMain.OnClickMailButton", "frames 30");
			Assert.Contains("popup MailPopup", screen);
			// The bubble counts the seed's three mails.
			Assert.Contains("bubble[0]/bubbleLabel: 3", screen);
			Assert.Contains("titleLable: Race bonus", screen);

			// The second cell: the credits
			player.Do("call MailGiftCell.OnClickGet #1", "frames 30");
			Assert.Equal(10500, a.User.Coin);
			Assert.Equal(2, a.Mails.Count);

			// Get all takes the rest: 5 gold, giving 25, and no mail titles are left.
			screen = player.Do("call MailPopup.OnClickGet", "frames 30");
			Assert.Empty(a.Mails);
			Assert.Equal(25, a.User.Cash);
			Assert.Contains("Fuel_Credit_Gold_Panel/goldLabel: 25", screen);
			Assert.DoesNotContain("titleLable:", screen);
		}
	}

	[Fact]
	public void MailOfAnItemIsTakenWithTheGarageFull()
	{
		// A fuel can is no car (its type in the items' range): a full garage doesn't refuse it
		using (PlayerRun player = fixture.SignIn("mail-full", a => a.SetUser("GarageSize", 4))) {
			GameServer.Account a = Account("mail-full");
			player.Do("call SSMain.OnClickMailButton", "frames 30", "call MailPopup.OnClickGet", "frames 30");
			Assert.Empty(a.Mails);
			// GarageSize 4 equals the four seeded cars, yet the mail's fuel can is taken and the
			// stack goes from 3 to 4.
			Assert.Equal(4, a.Items.Single(i => i.Itemtype == 63001).StackNum);
		}
	}

	[Fact]
	public void NoticesComeFromTheServerAndStayClosedWhenAsked()
	{
		using (PlayerRun player = fixture.SignIn("notice", showTheDay: true)) {
			// The first notice offers to hide for a day. Cancel moves on to one offering to hide
			// for good; Reopen on that one, then Cancel, closes it for good.
			string screen = player.Until("popup NoticePopup");
			Assert.Contains("reopenLabel: Hide for a day", screen);
			screen = player.Do("call NoticePopup.OnClickCancel", "frames 20");
			Assert.Contains("reopenLabel: Hide for good", screen);
			// Never again
			Assert.DoesNotContain("popup NoticePopup", player.Do("call NoticePopup.OnClickReopen", "call NoticePopup.OnClickCancel", "frames 20"));
		}
		// On the next sign-in only the one-day notice comes back. Cancelling it leaves no notice,
		// and the hidden-for-good one stays closed.
		using (PlayerRun player = fixture.Restart("notice", true)) {
			string screen = player.Until("popup NoticePopup");
			Assert.Contains("reopenLabel: Hide for a day", screen);
			screen = player.Do("call NoticePopup.OnClickCancel", "frames 30");
			Assert.DoesNotContain("popup NoticePopup", screen);
			Assert.DoesNotContain("Hide for good", screen);
		}
	}

	[Fact]
	public void PromotionPackagesAndTipsOpen()
	{
		using (PlayerRun player = Main("promo")) {
			// The package list and the tip are opened by calling PopupManager directly. Each
			// closes again, leaving no popup on screen.
			string screen = player.Do("call SSMain.OnClickPromotionButton", "call PopupManager.AddPackageListPopup", "frames 20");
			Assert.Contains("nameLabels[0]: Daily gold pack", screen);
			Assert.Contains("descLabels[1]: A fuel can a day for 30 days", screen);
			screen = player.Do("call PackageListPopup.OnClickClose", "call PopupManager.AddTipPopup 2", "frames 20", "call TipPopup.OnClickCancel", "frames 20");
			Assert.DoesNotContain("popup", screen);
		}
	}

	[Fact]
	public void DoneQuestGivesItsRewardOnceAndRaisesTheLevel()
	{
		using (PlayerRun player = Main("quest")) {
			GameServer.Account a = Account("quest");
			// The seeded quest for Ara is done, and its popup shows 120 exp.
			string screen = player.Do("call SSMain.OnClickQuestComplete", "frames 20");
			Assert.Contains("QuestPopup(Clone)/expLabel: 120", screen);
			screen = player.Do("call QuestPopup.OnClickOk", "frames 30");
			Assert.DoesNotContain("popup QuestPopup", screen);
			// 120 exp is past level 1's 100, so the level becomes 2. Credit rises by 300 and cash
			// ends at 27; the quest for 20101 is removed.
			Assert.Equal(2, a.User.Charlevel);
			Assert.Equal(10300, a.User.Coin);
			Assert.Equal(20 + 2 + 5, a.User.Cash);
			Assert.DoesNotContain(a.Rest.QuestSet.QuestList, q => q.Girlid == 20101);
			Assert.Contains("Fuel_Credit_Gold_Panel/levelLabel: Lv.2", screen);
			Assert.DoesNotContain("Winning streak", screen);

			// The new quest, once seen, is not given again at the next login.
			player.Do("call MainGirlQuestCell.OnPress false", "frames 20");
			Assert.Equal(2, a.Rest.QuestSet.QuestList.Single(q => q.Girlid == 20102).State);
		}
	}

	[Fact]
	public void DailyQuestRewardOnceItsStepsAreDone()
	{
		using (PlayerRun player = Main("daily")) {
			string screen = player.Do("call SSMain.OnClickDailyQuest", "frames 20");
			Assert.Contains("quest1CountLabel: 0/3", screen);
			// Not done: the button sends nothing.
			player.Do("call DailyQuestPopup.OnClickGetReward", "frames 20", "call DailyQuestPopup.OnClickExit");
			Assert.Equal(10000, Account("daily").User.Coin);
		}
		GameServer.Account a = Account("daily");
		// DQUEST goes to 2 and each DQUEST_ step to 3, so every step reads 3/3 after the restart.
		a.Rest = With(a.Rest, "PropertySet", New<CharPropertySet>("Property", a.Rest.PropertySet.PropertyList
			.Select(p => p.PropertyName == "DQUEST" ? With(p, "Nvalue", 2) : p.PropertyName.StartsWith("DQUEST_") ? With(p, "Nvalue", 3) : p)));
		using (PlayerRun player = Again("daily")) {
			string screen = player.Do("call SSMain.OnClickDailyQuest", "frames 20");
			Assert.Contains("quest1CountLabel: 3/3", screen);
			player.Do("call DailyQuestPopup.OnClickGetReward", "frames 30", "call DailyQuestPopup.OnClickExit");
			// The reward adds 1,000 credit and 4 gold, and moves DQUEST on from 2 to 3.
			Assert.Equal(11000, a.User.Coin);
			Assert.Equal(24, a.User.Cash);
			Assert.Equal(3, a.Rest.PropertySet.PropertyList.Single(p => p.PropertyName == "DQUEST").Nvalue);
		}
	}

	[Fact]
	public void AttendanceOnTheFirstLoginOfADay()
	{
		// A first login today: the attendance not yet taken
		using (PlayerRun player = fixture.SignIn("attend", a => a.Rest = With(a.Rest, "PropertySet", New<CharPropertySet>()), true)) {
			player.Until("popup NoticePopup");
			// Two notices are cancelled before the attendance popup shows. Day 1 grants a stack of
			// one of item type 65001.
			player.Do("call NoticePopup.OnClickCancel", "frames 20", "call NoticePopup.OnClickCancel", "frames 20");
			string screen = player.Until("popup AttendantEventPopup");
			Assert.Contains("dayCountLabel: 1", screen);
			Assert.Contains("rewardLabel: Fuel 1 x1", screen);
			Assert.Equal(1, Account("attend").Items.Single(i => i.Itemtype == 65001).StackNum);
		}
		// A same-day sign-in with notices on: after the two notices there is no attendance popup.
		using (PlayerRun player = fixture.Restart("attend", true)) {
			player.Until("popup NoticePopup");
			string screen = player.Do("call NoticePopup.OnClickCancel", "frames 20", "call NoticePopup.OnClickCancel", "frames 50");
			Assert.DoesNotContain("AttendantEventPopup", screen);
		}
	}

	[Fact]
	public void EventBuffsAndSpotSaleShow()
	{
		using (PlayerRun player = Main("event")) {
			// The buff icon and the event button share one screen read; the spot sale timer reads
			// under an hour.
			string screen = player.Do("call EventBuffIconArrayRoot.OnClickEventBuffIcon01", "call SSMain.OnClickEvent", "frames 10");
			Assert.Contains("eventBuffTitleLabel: Event bonus", screen);
			Assert.Contains("spotSaleButton/spotLeftTimeLabel: 59:", screen);
			screen = player.Do("call SSMain.OnClickSpot", "frames 20");
			Assert.Contains("NPUCell(Clone)/titleLable: Tire set", screen);
			Assert.DoesNotContain("popup", player.Do("call NPUPopup.OnClickCancel", "frames 20"));
		}
	}

	[Fact]
	public void OptionsKeepVolumesSendPushAndTakeCoupons()
	{
		using (PlayerRun player = Main("option")) {
			GameServer.Account a = Account("option");
			// Each slider gets its value through input, then its handler. The push toggle sets bit
			// 2 of OptionFlag on the server.
			player.Do("call FuelCreditGoldPanel.OnClickOption", "frames 20", "input soundSlider 0.25", "call OptionPopup.OnChangeSoundVolume",
				"input voiceSlider 0.5", "call OptionPopup.OnChangeVoiceVolume", "input raceVoiceSlider 0.75", "call OptionPopup.OnChangeRaceVoiceVolume",
				"call OptionPopup.OnClickPushToggle", "frames 20");
			Assert.Equal(2, a.User.OptionFlag & 2);

			// An unknown code is refused. WELCOME adds 1,000 credit, and sending it again is
			// refused, so credit stays 11,000.
			string screen = player.Do("call OptionPopup.OnClickCoupon", "input textField NOPE", "call OptionPopup.OnClickCouponOk", "frames 20");
			Assert.Contains("messageLabel: No such coupon", screen);
			screen = player.Do("call OneButtonCommonPopup.OnClickOk", "input textField WELCOME", "call OptionPopup.OnClickCouponOk", "frames 20");
			Assert.Contains("messageLabel: Coupon taken: its reward is yours", screen);
			Assert.Equal(11000, a.User.Coin);
			screen = player.Do("call OneButtonCommonPopup.OnClickOk", "call OptionPopup.OnClickCouponOk", "frames 20");
			Assert.Contains("messageLabel: This coupon has been used", screen);
			Assert.Equal(11000, a.User.Coin);

			// Not signed in to the platform: no account to map to
			screen = player.Do("call OneButtonCommonPopup.OnClickOk", "call OptionPopup.OnClickGoogle", "frames 20");
			Assert.Contains("messageLabel: Signing in failed. Try again later.", screen);
		}
		// After a restart the popup shows the slider values that were kept.
		using (PlayerRun player = Again("option")) {
			string screen = player.Do("call FuelCreditGoldPanel.OnClickOption", "frames 20");
			Assert.Contains("OptionPopup(Clone)/soundSlider: 0.25", screen);
			Assert.Contains("OptionPopup(Clone)/voiceSlider: 0.5", screen);
			Assert.Contains("OptionPopup(Clone)/raceVoiceSlider: 0.75", screen);
		}
	}

	[Fact]
	public void NicknameChangesUnlessEmptyOrTaken()
	{
		// Ready sets up another account and names it Taken, so that nickname is already in use.
		fixture.Ready("taken").SetUser("Charname", "Taken");
		using (PlayerRun player = Main("nick")) {
			GameServer.Account a = Account("nick");
			player.Do("call FuelCreditGoldPanel.OnClickOption", "frames 20", "call OptionPopup.OnClickChangeNick", "frames 20");
			// Empty: nothing is sent
			string screen = player.Do("call NickPopup.OnClickEnter", "frames 20");
			Assert.DoesNotContain("popup TwoButtonCommonPopup", screen);
			// The text goes into the field through input, and OnUIInput passes it on before Enter;
			// a taken name shows an error and asks for no confirm.
			screen = player.Do("input input Taken", "call NickPopup.OnUIInput", "call NickPopup.OnClickEnter", "frames 20");
			Assert.Contains("errorLabel: This nickname is taken", screen);
			Assert.DoesNotContain("popup TwoButtonCommonPopup", screen);

			// A free name asks for a two-button confirm; OK saves it on the server and in the
			// option popup.
			screen = player.Do("input input Speedy", "call NickPopup.OnUIInput", "call NickPopup.OnClickEnter", "frames 20");
			Assert.Contains("popup TwoButtonCommonPopup", screen);
			screen = player.Do("call TwoButtonCommonPopup.OnClickOk", "frames 30");
			Assert.Equal("Speedy", a.User.Charname);
			Assert.Contains("OptionPopup(Clone)/nickNameLabel: Speedy", screen);
		}
	}

	[Fact]
	public void LevelUpPopupShowsTheNewLevelThenCloses()
	{
		using (PlayerRun player = Main("levelup")) {
			// The popup opens showing level 1 and oil 11, counts up to level 2, and closes by
			// itself within 200 frames.
			string screen = player.Do("call PopupManager.AddLevelUpPopup 2 11 5", "frames 10");
			Assert.Contains("LevelUpPopup(Clone)/levelLabel: 1", screen);
			Assert.Contains("LevelUpPopup(Clone)/oilLabel: 11", screen);
			player.Until("LevelUpPopup(Clone)/levelLabel: 2");
			Assert.DoesNotContain("popup LevelUpPopup", player.Do("frames 200"));
		}
	}

	[Fact]
	public void BackButtonAsksToQuit()
	{
		using (PlayerRun player = Main("back")) {
			// The back button opens a Quit popup; Cancel closes it and leaves no popup.
			string screen = player.Do("call SSMain.OnClickAndroidBackButton", "frames 20");
			Assert.Contains("titleLabel: Quit", screen);
			Assert.DoesNotContain("popup", player.Do("call CommonPopup.OnClickCancel", "frames 20"));
		}
	}
}
