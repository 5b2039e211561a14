using System.Linq;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// Races run to their end from the player's taps (stubs/GameServer/seed.txt: race 1-5 on the
/// Euro track, for girl 20105, its win points a new account's first level). A race lasts about 22 s
/// of game time, so these tests take as long.
/// </summary>
public class RaceTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	/// <summary>The ready camera's two clips ended (their end event: blank clips carry none).</summary>
	internal static readonly string[] PastTheCamera = {
		"frames 100", "call CameraAnimationEvent.OnEndCameraAnimation", "frames 5", "call CameraAnimationEvent.OnEndCameraAnimation",
	};

	/// <summary>
	/// A good race's taps, in frames after the ready camera's clips end: the start button held so
	/// that the needle stands in the start window at the start, a booster just before the bend, the
	/// drift pressed where the bend begins and released where it ends, the other booster after it.
	/// </summary>
	internal static readonly string[] Well = {
		"frames 40", "call HUD.OnButtonEvent PressStart", "frames 74", "call HUD.OnButtonEvent ReleaseStart",
		"frames 624", "call BoosterButton.OnPress true", "frames 9", "call BattleManager.OnDriftButton true false",
		"frames 265", "call BattleManager.OnDriftButton false false", "frames 2", "call BoosterButton.OnPress true",
	};

	/// <summary>
	/// The good race's taps with the drift pressed 5 frames late (2.4 m past the bend's start) and
	/// released 7 frames late (4.9 m past its end).
	/// </summary>
	internal static readonly string[] Late = {
		"frames 40", "call HUD.OnButtonEvent PressStart", "frames 74", "call HUD.OnButtonEvent ReleaseStart",
		"frames 624", "call BoosterButton.OnPress true", "frames 14", "call BattleManager.OnDriftButton true false",
		"frames 267", "call BattleManager.OnDriftButton false false", "frames 2", "call BoosterButton.OnPress true",
	};

	public RaceTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>Race 1-5 started from the map, up to the end of the ready camera.</summary>
	private static void ToTheStart(PlayerRun player)
	{
		player.Do("call SSMain.OnClickBattleButton", "frames 100", "call SSBattleMap.OnClickLeft", "frames 60",
			"call RaceCell.OnClickCell #4", "frames 20", "call BattleMapInfoWindow.OnClickStart");
		player.Until("scene Battle", "enemyPerformancePopup/idLabel: Street Coupe");
		player.Do(PastTheCamera);
	}

	/// <summary>Race 1-5 run with the taps (none: idle), its result's TOTAL tab and what follows it.</summary>
	private string Race(string id, string[] taps)
	{
		using (PlayerRun player = fixture.SignIn(id)) {
			ToTheStart(player);
			Assert.Contains("countLabel: 3", player.Do("frames 10"));
			if (taps != null)
				player.Do(taps);
			player.Until("sub-scene BS_RESULT", "resultTab/playerNameLabel");
			string result = player.Do("call ResultTab.ClickTab TOTAL", "frames 5");
			if (taps != null) {
				// The bonus, the girl won, back to the map: the level reached, the credit paid
				player.Do("call BS_RESULT.OnClickGetBonus", "frames 50", "call StoreResultPopup.OnClickCancel");
				result += player.Until("sub-scene BS_UNLOCKGIRL", "nameLabel: Eun");
				player.Do("call BS_UNLOCKGIRL.OnClickOk");
				result += player.Until("sub-scene BATTLE_MAP", "popup LevelUpPopup", "levelLabel: 2");
			} else {
				player.Do("call BS_RESULT.OnClickOk");
				result += player.Until("sub-scene BATTLE_MAP");
			}
			return result;
		}
	}

	[Fact]
	public void RacedWellTheRaceIsWonRacedIdleItIsLost()
	{
		Task<string> well = Task.Run(() => Race("ace", Well)), late = Task.Run(() => Race("laggard", Late));
		string idle = Race("idler", null);
		string won = well.Result;

		// The records: two great drifts against two missed ones, the faster time winning
		Assert.Contains("GreatLabel: 2", won);
		Assert.Contains("MissLabel: 0", won);
		Assert.Contains("MissLabel: 2", idle);
		Assert.Contains("GreatLabel: 0", idle);
		// Drifts off the point: within 4.25 m good, within 6 m bad
		Assert.Contains("GoodLabel: 1", late.Result);
		Assert.Contains("BadLabel: 1", late.Result);
		// The rewards: the race's credit and win points, none for a loss
		Assert.Contains("tabs[0]/RewardObject/CoinLabel: 400", won);
		Assert.Contains("ExpLabel: +100", won);
		Assert.Contains("tabs[0]/RewardObject/CoinLabel: 0", idle);
		Assert.Contains("creditLabel: 10,400", won);
		Assert.Contains("creditLabel: 10,000", idle);

		GameServer.Account ace = fixture.World.Accounts["ace"], idler = fixture.World.Accounts["idler"];
		Assert.Equal(2, ace.User.Charlevel);
		Assert.NotNull(ace.Girl(20105));
		Assert.Null(idler.Girl(20105));
		RaceInfo cleared = ace.Zone(1).RaceList.First(r => r.RaceId == 7), open = idler.Zone(1).RaceList.First(r => r.RaceId == 7);
		Assert.NotEqual(0, cleared.State & (int)RaceInfo.Types.EnumRaceState.CLEAR);
		Assert.Equal(0, open.State & (int)RaceInfo.Types.EnumRaceState.CLEAR);
	}

	[Fact]
	public void AWinOpensTheNextRaceAndATakenClearRacesAgain()
	{
		using (PlayerRun player = fixture.SignIn("opener")) {
			// Raced in the roadster (car 3, of grade 2: a mastery capacity of 120)
			player.Do("call SSMain.OnClickCarListButton");
			player.Until("sub-scene MYGARAGE", "cellRoot/4/levelLabel");
			player.Do("call GarageCell.OnClickRide 3");
			player.Until("cellRoot/3/inUseLabel: in use", "popup FuelTipPopup");
			player.Do("call FuelTipPopup.OnClickClose", "call SSMyGarage.OnClickBack");
			player.Until("sub-scene MAIN");
			// The map of a new account: zone 1, its race 1-4 locked until 1-3 is won
			Assert.Contains("lockedLabel: Win race 1-3 first", player.Do("call SSMain.OnClickBattleButton", "frames 100", "call RaceCell.OnClickCell #3", "frames 20"));
			player.Do("call RaceCell.OnClickCell #2", "frames 20", "call BattleMapInfoWindow.OnClickStart");
			player.Until("scene Battle", "enemyPerformancePopup/idLabel: Roadster");
			player.Do(PastTheCamera);
			player.Do(Well);
			// Won: the result shows the figures the car raced with and the mastery it gained
			string result = player.Until("sub-scene BS_RESULT", "resultTab/playerNameLabel");
			Assert.Contains("playerCarPerformanceLabel: 510", result);
			Assert.Contains("playerMasteryDeltaLabel: +7", result);
			Assert.Contains("playerMasteryPercentLabel: 5%", result);
			Assert.Equal(7, fixture.World.Accounts["opener"].Car(3).Mastery);
			player.Do("call BS_RESULT.OnClickGetBonus", "frames 50", "call StoreResultPopup.OnClickCancel");
			player.Until("sub-scene BATTLE_MAP", "mapTitleLabel: Downtown");
			string next = player.Do("call RaceCell.OnClickCell #3", "frames 20");
			Assert.DoesNotContain("lockedLabel", next);
			Assert.Contains("startButton/fuelLabel: 1", next);
			// 1-3's clear taken, it starts again
			player.Do("call RaceCell.OnClickCell #2", "frames 100");
			Assert.Contains("startButton/fuelLabel: 1", player.Do("call RaceCell.OnClickCell #2", "frames 20"));
		}
	}

	[Fact]
	public void TheMenuRacesAgainOrGivesUp()
	{
		using (PlayerRun player = fixture.SignIn("quitter")) {
			ToTheStart(player);
			string screen = player.Do("frames 300", "call HUD.OnClickMenuButton", "frames 10");
			Assert.Contains("popup LoginConPopup", screen);
			Assert.Contains("secondButtonLabel: Race again", screen);
			Assert.Contains("thirdButtonLabel: Give up", screen);
			// Again: a new start of the race (its fuel taken again)
			player.Do("call LoginConPopup.OnClickSecond");
			player.Until("scene Battle", "enemyPerformancePopup/idLabel: Street Coupe");
			player.Do("frames 100", "call CameraAnimationEvent.OnEndCameraAnimation", "frames 5", "call CameraAnimationEvent.OnEndCameraAnimation",
				"frames 100", "call HUD.OnClickMenuButton", "frames 10", "call LoginConPopup.OnClickThird");
			// Given up: back to the main screen, the race lost and still open
			Assert.Contains("fuelLabel: 8/10", player.Until("scene BeginScene", "sub-scene MAIN"));
			GameServer.Account a = fixture.World.Accounts["quitter"];
			Assert.Equal(10000, a.User.Coin);
			Assert.Equal(0, a.Zone(1).RaceList.First(r => r.RaceId == 7).State);
		}
	}
}
