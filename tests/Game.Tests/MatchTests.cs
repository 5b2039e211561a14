using Xunit;

/// <summary>
/// Online matches, the world race's battle (stubs/GameServer/seed.txt: a search takes a fight ticket,
/// a new opponent 500 credit; the seeded racers Night Fox, level 2, and Red Comet, level 3, each with
/// the record of a race; the race starts 8 s after the match).
/// </summary>
public class MatchTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public MatchTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>An account with the VS race open (SystemOpenFlag bits 1 and 2) and two fight tickets.</summary>
	private static void Open(GameServer.Account a)
	{
		a.SetUser("SystemOpenFlag", 3L, "FightTicket", 2);
	}

	/// <summary>From the main screen to the matching screen, its opponent shown.</summary>
	private static string ToTheMatch(PlayerRun player)
	{
		player.Do("call SSMain.OnClickVSRace", "frames 60", "call SSVSRace.OnClickWorldRace");
		player.Until("sub-scene WORLD_RACE");
		player.Do("call SSWorldRace.OnClickBattle");
		return player.Until("sub-scene MATCHING", "enemyIdLabel");
	}

	[Fact]
	public void TheNearestRacerIsRacedOnHisRecordAndTheWinCounted()
	{
		using (PlayerRun player = fixture.SignIn("bob", Open)) {
			// The main screen's multiplay button goes to no room yet
			Assert.Contains("messageLabel: Coming in a later update", player.Do("call SSMain.OnClickMultiplay", "frames 2"));
			string match = ToTheMatch(player);
			Assert.Contains("enemyIdLabel: Night Fox", match);
			Assert.Contains("bonusLabel: 200", match);
			Assert.Contains("pointWinLabel: 20", match);
			Assert.Contains("coinLabel: 500", match);
			Assert.Contains("countDownLabel: The race starts in", match);

			// The race starts at the countdown's end; raced well, it is won against his two boosters
			player.Until("scene Battle", "enemyPerformancePopup/idLabel");
			player.Do(RaceTests.PastTheCamera);
			player.Do(RaceTests.Well);
			player.Until("sub-scene BS_RESULT", "resultTab/playerNameLabel");
			Assert.Contains("SponsorObject/WinLabel: 200", player.Do("call ResultTab.ClickTab TOTAL", "frames 5"));
			Assert.Contains("OppUsedNitroLabel: 2", player.Do("call ResultTab.ClickTab JUDGE", "frames 5"));
			player.Do("call BS_RESULT.OnClickOk");
			Assert.Contains("worldTourMyRace1Label: 1", player.Until("scene BeginScene", "sub-scene WORLD_RACE"));

			GameServer.Account bob = fixture.World.Accounts["bob"];
			Assert.Equal(1, bob.Rest.MyWorldTour.WinCount);
			Assert.Equal(20, bob.Rest.MyWorldTour.PvpPoint);
			Assert.Equal(10200, bob.User.Coin);
			Assert.Equal(1, bob.User.FightTicket);
			Assert.Equal((int)RaceActionType.RAT_START_BOOST, bob.Record.GetAction(0).Action);

			// The next match shows the win
			player.Do("call SSWorldRace.OnClickBattle");
			Assert.Contains("myWinLabel: 100% won", player.Until("sub-scene MATCHING", "enemyIdLabel"));
			player.Do("call SSMatching.OnClickBack", "call TwoButtonCommonPopup.OnClickOk");
			player.Until("sub-scene WORLD_RACE");
		}
		// Bob raced: another account of his level meets him
		using (PlayerRun player = fixture.SignIn("carol", Open))
			Assert.Contains("enemyIdLabel: bob nick", ToTheMatch(player));
	}

	[Fact]
	public void ANewOpponentCostsCreditAndWithoutItIsRefused()
	{
		using (PlayerRun player = fixture.SignIn("dan", a => { Open(a); a.SetUser("Charlevel", 3, "Coin", 500L); })) {
			Assert.Contains("enemyIdLabel: Red Comet", ToTheMatch(player));
			player.Do("call SSMatching.OnClickNewEnumy");
			string again = player.Until("enemyIdLabel: Night Fox");
			Assert.Contains("creditLabel: 0", again);
			// No credit left: refused, the opponent stays
			string refused = player.Do("call SSMatching.OnClickNewEnumy", "frames 10");
			Assert.Contains("messageLabel: Not enough credits. Get some in the store?", refused);
			Assert.Contains("enemyIdLabel: Night Fox", refused);
			// Left before the race: back to the world race, the ticket spent
			player.Do("call CommonPopup.OnClickCancel", "call SSMatching.OnClickBack", "call TwoButtonCommonPopup.OnClickOk");
			player.Until("sub-scene WORLD_RACE");
			GameServer.Account dan = fixture.World.Accounts["dan"];
			Assert.Equal(0, dan.User.Coin);
			Assert.Equal(1, dan.User.FightTicket);
			Assert.Equal(0, dan.Rest.MyWorldTour.WinCount + dan.Rest.MyWorldTour.LoseCount);
		}
	}

	[Fact]
	public void AVersusTicketBoughtLetsAMatchStart()
	{
		using (PlayerRun player = fixture.SignIn("erin", a => { Open(a); a.SetUser("FightTicket", 0); })) {
			player.Do("call SSMain.OnClickVSRace", "frames 60", "call SSVSRace.OnClickWorldRace");
			player.Until("sub-scene WORLD_RACE");
			// No ticket: the store is offered; its tickets tab sells five for 10 gold
			player.Do("call SSWorldRace.OnClickBattle");
			player.Until("messageLabel: No versus tickets left. Buy some?");
			player.Do("call TwoButtonCommonPopup.OnClickOk", "frames 30", "call StorePopup.OnPress3");
			player.Until("title: Versus tickets x5");
			player.Do("call StoreCell.ClickCell #1", "frames 5", "call MoneyUseConfirmPopup.OnClickOk");
			// The result popup lists the ticket item, which goes in no inventory
			player.Until("popup StoreResultPopup", "StoreResultCell(Clone)/title: Versus tickets x5", "StoreResultCell(Clone)/price: X 1", "ticketCountLabel: 5", "goldLabel: 10");
			Assert.DoesNotContain(fixture.World.Accounts["erin"].Items, x => x.Itemtype == 63102);
			player.Do("call StoreResultPopup.OnClickCancel", "call StorePopup.OnClickCancel", "frames 20", "call SSWorldRace.OnClickBattle");
			player.Until("sub-scene MATCHING", "enemyIdLabel");
			Assert.Equal(4, fixture.World.Accounts["erin"].User.FightTicket);
		}
	}
}
