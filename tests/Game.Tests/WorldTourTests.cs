using System;
using GameServer;
using Xunit;
using static GameServer.Msg;

/// <summary>
/// The world tour (stubs/GameServer/seed.txt: a season is the server's month; 300 rank points a tier
/// up from Bronze, 5, and 100 a grade; the seeded racer Vera at Gold, 3; a loss takes 10 points; the
/// rewards of Gold: 30 cash and three fuel cans).
/// </summary>
public class WorldTourTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public WorldTourTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>An account with the VS race open and a Gold record of 650 rank points, of the season
	/// given (none: this one).</summary>
	private static Action<Account> Gold(int season = 0)
	{
		return a => {
			a.SetUser("SystemOpenFlag", 3L, "FightTicket", 2);
			a.Rest = With(a.Rest, "MyWorldTour", New<WorldTourRecord>("RankTier", 3, "RankTierGrade", 1, "PvpPoint", 650, "WinCount", 4, "LoseCount", 1));
			if (season != 0)
				a.Rest = With(a.Rest, "WorldTour", New<WorldTourInfo>("SeasonId", season, "Year", season / 12, "Month", season % 12 + 1, "Season", 1));
		};
	}

	private static string ToTheWorldRace(PlayerRun player)
	{
		player.Do("call SSMain.OnClickVSRace", "frames 60", "call SSVSRace.OnClickWorldRace");
		return player.Until("sub-scene WORLD_RACE", "worldTourGradeLabel");
	}

	[Fact]
	public void MyTierHelpAndTicketsShow()
	{
		using (PlayerRun player = fixture.SignIn("gold", Gold())) {
			string tour = ToTheWorldRace(player);
			Assert.Contains("worldTourGradeLabel: Gold 1", tour);
			Assert.Contains("worldTourMyRace3Label: 80% won", tour);
			Assert.Contains("worldTourBattleLeftLabel: 2 tries left today", tour);
			Assert.Contains("popup WorldTourHelpPopup", player.Do("call SSWorldRace.OnClickHelp", "frames 10"));
			Assert.Contains("ticketDescLabel: 7 free versus tickets a day, up to 7",
				player.Do("call WorldTourHelpPopup.OnClickClose", "call SSWorldRace.OnClickTicketInfo", "frames 5"));
		}
	}

	[Fact]
	public void AtMyTierVeraIsFoundAndALossCostsRankPoints()
	{
		using (PlayerRun player = fixture.SignIn("loser", Gold())) {
			ToTheWorldRace(player);
			// Vera, of my tier, before Night Fox, of my level
			player.Do("call SSWorldRace.OnClickBattle");
			string match = player.Until("sub-scene MATCHING", "enemyIdLabel");
			Assert.Contains("enemyIdLabel: Vera", match);
			Assert.Contains("pointLoseLabel: 10", match);
			// Raced idle: lost
			player.Until("scene Battle", "enemyPerformancePopup/idLabel");
			player.Do(RaceTests.PastTheCamera);
			player.Until("sub-scene BS_RESULT", "resultTab/playerNameLabel");
			player.Do("call BS_RESULT.OnClickOk");
			Assert.Contains("worldTourMyRace2Label: 2 lost", player.Until("scene BeginScene", "sub-scene WORLD_RACE", "worldTourGradeLabel"));
			string record = player.Do("call SSWorldRace.OnClickRecord", "frames 10");
			Assert.Contains("WorldTourRaceListCell(Clone)/titleLabel: Lost", record);
			Assert.Contains("WorldTourRaceListCell(Clone)/nameLabel: Vera", record);
			Assert.Contains("WorldTourRaceListCell(Clone)/raceLabel: -10", record);
		}
		WorldTourRecord loser = fixture.World.Accounts["loser"].Rest.MyWorldTour;
		Assert.Equal(640, loser.PvpPoint);
		Assert.Equal(2, loser.LoseCount);
		Assert.Equal(1, loser.TourHistory.TourResultCount);
	}

	[Fact]
	public void AWorldRaceGoesOnThroughItsMenu()
	{
		// Unranked, so that, raced, it is no opponent of the Gold tests' tier
		using (PlayerRun player = fixture.SignIn("goer", a => a.SetUser("SystemOpenFlag", 3L))) {
			ToTheWorldRace(player);
			player.Do("call SSWorldRace.OnClickBattle");
			player.Until("scene Battle", "enemyPerformancePopup/idLabel");
			player.Do(RaceTests.PastTheCamera);
			// A match's race is not paused by its menu: its clock runs on, and on after "go on"
			string menu = player.Do("frames 200", "call HUD.OnClickMenuButton", "frames 10");
			Assert.Contains("TwoButtonCommonSPopup(Clone)/messageLabel: The race goes on", menu);
			Func<string, string> clock = screen => System.Text.RegularExpressions.Regex.Match(screen, "raceTimeLabel: .*").Value;
			Assert.NotEqual(clock(menu), clock(player.Do("frames 50")));
			player.Do("call TwoButtonCommonPopup.OnClickCancel");
			player.Until("sub-scene BS_RESULT");
		}
	}

	[Fact]
	public void LastSeasonsRewardIsTakenOnceAndTheShopOpens()
	{
		DateTime last = DateTime.UtcNow.AddMonths(-1);
		using (PlayerRun player = fixture.SignIn("winner", Gold(last.Year * 12 + last.Month - 1))) {
			player.Do("call SSMain.OnClickVSRace", "frames 60", "call SSVSRace.OnClickWorldRace");
			Assert.Contains("rankLabel: Gold 1", player.Until("popup WorldTourRewardPopup", "rankPointLabel: 650"));
			player.Do("call WorldTourRewardPopup.OnClickGet");
			Assert.Contains("StoreResultCell(Clone)/price: X 3", player.Until("popup StoreResultPopup", "goldLabel: 50"));
			// This season starts unranked
			Assert.Contains("worldTourGradeLabel: Unranked: 3 left to place", player.Do("call StoreResultPopup.OnClickCancel", "frames 10"));
			Assert.Contains("tabLabel[2]: Tickets", player.Do("call SSWorldRace.OnClickShopOpen", "frames 10"));
		}
		using (PlayerRun player = fixture.Restart("winner"))
			Assert.DoesNotContain("popup WorldTourRewardPopup", ToTheWorldRace(player));
		Account winner = fixture.World.Accounts["winner"];
		Assert.Equal(50, winner.User.Cash);
		Assert.False(winner.Rest.HasMyWorldTourResult);
	}
}
