using Xunit;

/// <summary>
/// The battle map as a new user plays it: the race zones and their races, a race picked and
/// started, the fuel it takes (stubs/GameServer/seed.txt: zone 1 Downtown with races 1-1 to 1-5,
/// 1-4 locked, zone 2 Harbor with an instant race, locked until zone 1 is won, zone 3 locked).
/// </summary>
public class BattleMapTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public BattleMapTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	[Fact]
	public void ListsTheZonesAndRacesAndRefusesALockedRace()
	{
		using (PlayerRun player = fixture.SignIn("mapper", a => a.Put(GameServer.Msg.With(a.Zone(2), "Locked", false)))) {
			// The map opens on the last zone open to the account; the left button goes to the first.
			Assert.Contains("mapTitleLabel: Harbor", player.Do("call SSMain.OnClickBattleButton", "frames 100"));
			string screen = player.Do("call SSBattleMap.OnClickLeft", "frames 60", "call RaceCell.OnClickCell #0", "frames 20");
			Assert.Contains("mapTitleLabel: Downtown", screen);
			Assert.Contains("levelLabel: 1-1", screen);
			Assert.Contains("totalLengthLabel: 0.96 Km", screen);
			Assert.Contains("startButton/fuelLabel: 1", screen);
			// A locked race tells what opens it and has no start button.
			screen = player.Do("call RaceCell.OnClickCell #3", "frames 20");
			Assert.Contains("lockedLabel: Win race 1-3 first", screen);
			Assert.DoesNotContain("startButton", screen);
			// The instant race of the next zone
			screen = player.Do("call SSBattleMap.OnClickRightInstanceRace", "frames 60");
			Assert.Contains("mapTitleLabel: Harbor", screen);
			Assert.Contains("instantRaceStartLabel: Race!", screen);
		}
	}

	[Fact]
	public void StartsARaceTheServerTakingItsFuel()
	{
		using (PlayerRun player = fixture.SignIn("starter")) {
			player.Do("call SSMain.OnClickBattleButton", "frames 100", "call SSBattleMap.OnClickLeft", "frames 60",
				"call RaceCell.OnClickCell #1", "frames 20", "call BattleMapInfoWindow.OnClickStart");
			// Dummy, then the race built on its track, with the opponent of the start answer
			string screen = player.Until("scene Battle", "enemyPerformancePopup/idLabel: Roadster");
			Assert.Contains("playerPerformancePopup/performanceLabel: 480", screen);
			Assert.True(fixture.World.Accounts["starter"].User.Fueltime > GameServer.World.Now);
		}
	}

	[Fact]
	public void WithTheTankEmptyAFuelCanFillsIt()
	{
		GameServer.Account account = null;
		using (PlayerRun player = fixture.SignIn("dry", a => (account = a).SetUser("Fueltime", GameServer.World.Now + 10 * 300))) {
			// The start is refused before a request goes out; the fuel items owned are offered.
			string screen = player.Do("call SSMain.OnClickBattleButton", "frames 100", "call RaceCell.OnClickCell #1", "frames 20",
				"call BattleMapInfoWindow.OnClickStart", "frames 20");
			Assert.Contains("popup FuelUsePopup", screen);
			Assert.Contains("countLabel: X 3", screen);
			Assert.Contains("amountLabel: 5", screen);
			Assert.Equal(3, account.Item(2).StackNum);
			// One can used: five fuel back
			Assert.Contains("countLabel: X 2", player.Do("call FuelUseCell.OnClickUse", "frames 50"));
			Assert.Equal(2, account.Item(2).StackNum);
			Assert.InRange(account.User.Fueltime - GameServer.World.Now, 4 * 300, 5 * 300);
			player.Do("call FuelUsePopup.OnClickClose", "frames 20", "call BattleMapInfoWindow.OnClickStart");
			player.Until("scene Battle", "enemyPerformancePopup/idLabel: Roadster");
		}
	}
}
