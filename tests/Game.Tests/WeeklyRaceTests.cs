using System.Linq;
using System.Threading.Tasks;
using GameServer;
using Xunit;

/// <summary>
/// The weekly race (stubs/GameServer/seed.txt: six leagues, a new account's car in the second,
/// Novice, up to 600; three versus tickets; the rewards of the Novice ranking). A race lasts about
/// 22 s of game time.
/// </summary>
public class WeeklyRaceTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public WeeklyRaceTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>An account with the weekly race open (SystemOpenFlag bit 1), changed further by more.</summary>
	private PlayerRun Open(string id, System.Action<Account> more = null)
	{
		return fixture.SignIn(id, a => {
			a.SetUser("SystemOpenFlag", 1L);
			if (more != null)
				more(a);
		});
	}

	/// <summary>From the main screen to the weekly race, its league set to race with the car in use.</summary>
	private static void ToTheSetting(PlayerRun player)
	{
		player.Do("call SSMain.OnClickVSRace", "frames 100", "call SSVSRace.OnClickWeeklyRace");
		player.Until("sub-scene WEEKLY_RACE", "NameLabel: Round 1");
		player.Do("call WeeklyRaceDetailWindow.OnClickReady2Race", "call WeeklyRaceDetailWindow.OnClickInitSetting", "frames 5",
			"call TwoButtonCommonPopup.OnClickOk", "frames 20");
	}

	/// <summary>The Novice race run (well: the taps of RaceTests), back on the weekly race.</summary>
	private void Race(string id, bool well)
	{
		using (PlayerRun player = Open(id)) {
			ToTheSetting(player);
			player.Do("call WeeklyRaceDetailWindow.OnClickReady2Race");
			player.Until("scene Battle", "playerPerformancePopup/performanceLabel: 480");
			player.Do(RaceTests.PastTheCamera);
			if (well)
				player.Do(RaceTests.Well);
			player.Until("sub-scene BS_RESULT", "resultTab/playerNameLabel");
			player.Do("call BS_RESULT.OnClickOk");
			player.Until("sub-scene WEEKLY_RACE", "WeeklyRaceRankingCell(Clone)/nameLabel: " + id);
		}
	}

	[Fact]
	public void TwoAccountsRaceTheLeagueAndAreRankedByTheirTimes()
	{
		Task well = Task.Run(() => Race("swift", true));
		Race("steady", false);
		well.Wait();
		string screen, adventure;
		using (PlayerRun player = fixture.Restart("swift")) {
			player.Do("call SSMain.OnClickVSRace", "frames 100", "call SSVSRace.OnClickWeeklyRace");
			screen = player.Until("nameLabel: swift nick", "nameLabel: steady nick");
			// Another league's tab: its two rounds, nobody ranked
			adventure = player.Do("call SSWeeklyRace.OnClickRaceStart Race4Button", "frames 20");
		}
		Assert.Contains("rankingTitleLabel: Adventure", adventure);
		Assert.Contains("NameLabel: Round 2", adventure);
		Assert.DoesNotContain("WeeklyRaceRankingCell", adventure);

		// The ranking of the Novice league: the faster first, each with the time the server kept
		Account swift = fixture.World.Accounts["swift"], steady = fixture.World.Accounts["steady"];
		float fast = swift.Rest.MyWRaceRec.MyRankList.Single(r => r.WRaceId == 2).TimeRecord;
		float slow = steady.Rest.MyWRaceRec.MyRankList.Single(r => r.WRaceId == 2).TimeRecord;
		Assert.True(fast < slow);
		Assert.Contains("rankingTitleLabel: Novice", screen);
		Assert.Contains("Race2Button/rankingLabel: 1st", screen);
		Assert.Contains("WeeklyRaceRankingCell(Clone)/rankGradeLabel: Gold", screen);
		Assert.Contains("WeeklyRaceRankingCell(Clone)/rankGradeLabel: Silver", screen);
		Assert.Contains("WeeklyRaceRankingCell(Clone)/nameLabel: swift nick", screen);
		Assert.Contains("WeeklyRaceRankingCell(Clone)/nameLabel: steady nick", screen);
		Assert.True(screen.IndexOf("nameLabel: swift nick") < screen.IndexOf("nameLabel: steady nick"));
		// A race takes one versus ticket
		Assert.Equal(2, swift.User.FightTicket);
		Assert.Equal(2, steady.User.FightTicket);
	}

	[Fact]
	public void LastWeeksResultShowsAndItsRewardIsTakenOnce()
	{
		// Two records of the Novice league, then the week over: the first look starts the next one
		Account leader = fixture.Ready("leader");
		leader.Rest = Msg.With(leader.Rest, "MyWRaceRec", Msg.New<MyWRaceRec>("MyRank", new[] { Msg.New<MyWRank>("WRaceId", 2, "TimeRecord", 20.5f) }));
		using (PlayerRun player = Open("runnerup", a => {
			a.Rest = Msg.With(a.Rest, "MyWRaceRec", Msg.New<MyWRaceRec>("MyRank", new[] { Msg.New<MyWRank>("WRaceId", 2, "TimeRecord", 21.25f) }));
			fixture.World.WRaceEnd = World.Now - 1;
		})) {
			player.Do("call SSMain.OnClickVSRace", "frames 100", "call SSVSRace.OnClickWeeklyRace");
			string result = player.Until("weeklyRaceResultDetailWindow/weeklyRaceResultDetailCellArray[1]/nameLabel");
			Assert.Contains("weeklyRaceResultDetailCellArray[0]/nameLabel: leader nick", result);
			Assert.Contains("weeklyRaceResultDetailCellArray[0]/recordLabel: 20.500", result);
			Assert.Contains("weeklyRaceResultDetailCellArray[1]/nameLabel: runnerup nick", result);

			// Second place: the credit of rank 2, once (the result is gone); this week's records start empty
			string after = player.Do("call WeeklyRaceResultDetailWindow.OnClickGetReward", "frames 50");
			Assert.Contains("creditLabel: 11,000", after);
			Assert.Contains("RecordLabel: No record", after);
			Account a = fixture.World.Accounts["runnerup"];
			Assert.Equal(11000, a.User.Coin);
			Assert.False(a.Rest.HasWraceResult);
			Assert.Equal(0, a.Rest.MyWRaceRec.MyRankCount);
		}
	}

	[Fact]
	public void TheTicketsAndTheLeaguesLimitAreChecked()
	{
		using (PlayerRun player = Open("ticketless", a => a.SetUser("FightTicket", 0))) {
			ToTheSetting(player);
			// No versus ticket: the store is offered instead
			Assert.Contains("messageLabel: No versus tickets left. Buy some?", player.Do("call WeeklyRaceDetailWindow.OnClickReady2Race", "frames 5"));
			player.Do("call TwoButtonCommonPopup.OnClickCancel", "call SSWeeklyRace.OnClickRaceStart Race1Button", "frames 20");
			// The Rookie league takes cars up to 300: the car (480) is refused
			player.Do("call WeeklyRaceDetailWindow.OnClickReady2Race", "call WeeklyRaceDetailWindow.OnClickInitSetting", "frames 5",
				"call TwoButtonCommonPopup.OnClickOk", "frames 20");
			Assert.Contains("messageLabel: Your car is over this league's limit", player.Do("call WeeklyRaceDetailWindow.OnClickReady2Race", "frames 5"));
			Assert.Contains("sub-scene WEEKLY_RACE", player.Do("frames 30"));
			Assert.Equal(0, fixture.World.Accounts["ticketless"].Rest.MyWRaceRec.MyRankCount);
		}
	}

	[Fact]
	public void ARacerPastZoneSevenIsMovedFromTheRookieLeague()
	{
		using (PlayerRun player = Open("veteran", a => {
			a.Put(Msg.New<RaceZoneInfo>("ZoneId", 6));
			a.Put(Msg.New<RaceZoneInfo>("ZoneId", 7, "State", 3));
		})) {
			player.Do("call SSMain.OnClickVSRace", "frames 100", "call SSVSRace.OnClickWeeklyRace");
			player.Until("sub-scene WEEKLY_RACE", "NameLabel: Round 1");
			string screen = player.Do("call SSWeeklyRace.OnClickRaceStart Race1Button", "frames 20");
			Assert.Contains("rankingTitleLabel: Novice", screen);
			Assert.DoesNotContain("rankingTitleLabel: Rookie", screen);
		}
	}

	[Fact]
	public void TheGarageOpenedToChangeTheCarPicksOnlyACar()
	{
		using (PlayerRun player = Open("picker")) {
			ToTheSetting(player);
			player.Do("call WeeklyRaceDetailWindow.OnClickChangeCar");
			player.Until("sub-scene MYGARAGE", "cellRoot/SlotExpand");
			// The slot-expand cell holds no car: its tap picks nothing and offers no expansion
			string screen = player.Do("call GarageCell.OnClickCell SlotExpand", "frames 10");
			Assert.Contains("sub-scene MYGARAGE", screen);
			Assert.DoesNotContain("popup MoneyUseConfirmPopup", screen);
			// A car's tap picks it and goes back
			player.Do("call GarageCell.OnClickCell 3");
			player.Until("sub-scene WEEKLY_RACE");
		}
	}
}
