using System;
using Xunit;

/// <summary>
/// The event races as a user plays them (stubs/GameServer/seed.txt: Night cup, zone 3, open three
/// days from the join, for coupes and roadsters, a ticket and a try a race, three tries a day; Winter
/// cup, zone 5, closed the day before the join with 60 points, its reward 11 reached).
/// </summary>
public class EventRaceTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public EventRaceTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>An account the event races are open to (and changed by more).</summary>
	private PlayerRun SignIn(string id, Action<GameServer.Account> more = null)
	{
		return fixture.SignIn(id, a => {
			a.SetUser("SystemOpenFlag", 0x1000L);
			more?.Invoke(a);
		});
	}

	/// <summary>From the main screen (or the event list) to the map of an event's card.</summary>
	private static string ToTheMap(PlayerRun player, string cell)
	{
		player.Do("call SSMain.OnClickEventRace");
		player.Until("sub-scene EVENT_RACE", "titleLabel: Winter cup");
		return player.Do("call EventRaceCell.OnClickEvent " + cell, "frames 200");
	}

	[Fact]
	public void ListsTheEventsWithTheirTimesAndHelp()
	{
		using (PlayerRun player = SignIn("lister")) {
			player.Do("call SSMain.OnClickEventRace");
			string screen = player.Until("EventRaceCell_01/unlockObject/titleLabel: Night cup", "EventRaceCell_02/unlockObject/titleLabel: Winter cup",
				"progressbarLabel: 60%");
			// The open one counts down on the server's clock; the closed one has no time left
			Assert.Contains("EventRaceCell_01/unlockObject/timerObject/timerLabel: 2 days 23 h left", screen);
			Assert.DoesNotContain("EventRaceCell_02/unlockObject/timerObject", screen);
			Assert.Contains("ticketCountLabel: 0", screen);
			screen = player.Do("call SSEventRace.OnClickAbout", "call SSEventRace.OnClickTicketHelp", "call EventRaceCell.OnClickLimitCarHelp EventRaceCell_01");
			Assert.Contains("aboutLabel: Win event races for points", screen);
			Assert.Contains("helpLabel: A race takes a ticket", screen);
			Assert.Contains("limitListLabel: Street Coupe\nRoadster", screen.Replace("\r", ""));
			RaceZoneInfo closed = fixture.World.Accounts["lister"].Zone(5);
			Assert.Equal(0, closed.ExpireTime);
			Assert.Equal(11, closed.GetRewardToReceive(0).RewardId);
		}
	}

	[Fact]
	public void BuysATicketWithGold()
	{
		using (PlayerRun player = SignIn("buyer")) {
			player.Do("call SSMain.OnClickEventRace", "frames 100", "call SSEventRace.OnClickBuyTicket");
			player.Until("popup StorePopup", "StoreCell(Clone)/title: Event ticket");
			player.Do("call StoreCell.ClickCell #0", "call MoneyUseConfirmPopup.OnClickOk");
			player.Until("EVENT_RACE(Clone)/ticketCountLabel: 1", "goldLabel: 15");
			Assert.Equal(1, fixture.World.Accounts["buyer"].User.EventRaceTicket);
		}
	}

	[Fact]
	public void ACarShortOfTheRulesIsShownThemAnotherStarts()
	{
		using (PlayerRun player = SignIn("picker", a => a.SetUser("EventRaceTicket", 1))) {
			ToTheMap(player, "EventRaceCell_01");
			// The GT is no coupe or roadster
			player.Do("call SSEventRaceBattleMap.OnClickSelectCar", "frames 100", "call GarageCell.OnClickRide 4", "frames 20",
				"call FuelTipPopup.OnClickClose", "call SSMyGarage.OnClickBack", "frames 200", "call RaceCell.OnClickCell #0", "frames 20",
				"call EventRaceBattleMapInfoWindow.OnClickStart");
			string screen = player.Until("popup EventRaceRaceLimitPopup", "limitObjList[1]/Text_Label: Roadster");
			Assert.Contains("sub-scene EVENT_RACE_BATTLE_MAP", screen);
			Assert.Equal(1, fixture.World.Accounts["picker"].User.EventRaceTicket);
			// The roadster is
			player.Do("call EventRaceRaceLimitPopup.OnClickClose", "call SSEventRaceBattleMap.OnClickSelectCar", "frames 100",
				"call GarageCell.OnClickRide 3", "frames 20", "call FuelTipPopup.OnClickClose", "call SSMyGarage.OnClickBack", "frames 200",
				"call RaceCell.OnClickCell #0", "frames 20", "call EventRaceBattleMapInfoWindow.OnClickStart");
			player.Until("scene Battle", "enemyPerformancePopup/idLabel: Street Coupe");
			GameServer.Account a = fixture.World.Accounts["picker"];
			Assert.Equal(0, a.User.EventRaceTicket);
			Assert.Equal(2, a.Zone(3).LeftTryCount);
		}
	}

	[Fact]
	public void AnEventRaceWonGivesItsPoints()
	{
		using (PlayerRun player = SignIn("eventer", a => a.SetUser("EventRaceTicket", 1))) {
			ToTheMap(player, "EventRaceCell_01");
			player.Do("call RaceCell.OnClickCell #0", "frames 20", "call EventRaceBattleMapInfoWindow.OnClickStart");
			player.Until("scene Battle", "enemyPerformancePopup/idLabel: Street Coupe");
			// Raced as RaceTests races well
			player.Do(RaceTests.PastTheCamera);
			player.Do(RaceTests.Well);
			player.Until("sub-scene BS_RESULT", "resultTab/playerNameLabel");
			player.Do("call BS_RESULT.OnClickGetBonus", "frames 50", "call StoreResultPopup.OnClickCancel");
			// Back on the event's map, its points up
			player.Until("sub-scene EVENT_RACE_BATTLE_MAP", "progressiveLabel: 30 / 300", "ticketCountLabel: 0");
			RaceZoneInfo zone = fixture.World.Accounts["eventer"].Zone(3);
			Assert.Equal(30, zone.CurrentPoint);
			Assert.Equal(1, zone.GetRewardInfo(0).State);
			Assert.Equal(0, zone.GetRewardInfo(1).State);
		}
	}

	[Fact]
	public void AClosedEventsRewardIsGivenOnceAndItIsRacedNoMore()
	{
		using (PlayerRun player = SignIn("rewarded")) {
			string screen = ToTheMap(player, "EventRaceCell_02");
			Assert.Contains("popup EventRaceRewardPopup", screen);
			Assert.Contains("rewardSlotObj/rewardNameLabel[0]: Fuel can", screen);
			player.Do("call EventRaceRewardPopup.OnClickReceiveReward");
			player.Until("popup StoreResultPopup", "creditLabel: 10,500");
			GameServer.Account a = fixture.World.Accounts["rewarded"];
			Assert.Equal(0, a.Zone(5).RewardToReceiveCount);
			Assert.Equal(5, a.Item(2).StackNum);
			// The map again: nothing more to receive; its race is refused
			player.Do("call StoreResultPopup.OnClickCancel", "call SSEventRaceBattleMap.OnClickBack", "frames 100");
			screen = ToTheMap(player, "EventRaceCell_02");
			Assert.DoesNotContain("popup EventRaceRewardPopup", screen);
			screen = player.Do("call RaceCell.OnClickCell #0", "frames 20", "call EventRaceBattleMapInfoWindow.OnClickStart", "frames 5");
			Assert.Contains("messageLabel: This event is over", screen);
			Assert.Equal(10500, a.User.Coin);
		}
	}

	[Fact]
	public void TheServerRefusesARaceWithoutATicketOrATryLeftToday()
	{
		GameServer.Account a = null;
		using (PlayerRun player = SignIn("limited", x => (a = x).Put(GameServer.Msg.With(x.Zone(3), "LeftTryCount", 0)))) {
			// The first login of a day gives the tries again
			Assert.Equal(3, a.Zone(3).LeftTryCount);
			ToTheMap(player, "EventRaceCell_01");
			string screen = player.Do("call RaceCell.OnClickCell #0", "frames 20", "call EventRaceBattleMapInfoWindow.OnClickStart", "frames 20");
			Assert.Contains("messageLabel: Not enough tickets", screen);
			// The tries gone on the server since the map was shown: a second notice, once the first has closed
			a.SetUser("EventRaceTicket", 1);
			a.Put(GameServer.Msg.With(a.Zone(3), "LeftTryCount", 0));
			Assert.DoesNotContain("Not enough tickets", player.Do("frames 100"));
			screen = player.Do("call EventRaceBattleMapInfoWindow.OnClickStart", "frames 20");
			Assert.Contains("messageLabel: No races left today: come back tomorrow", screen);
			Assert.Equal(1, a.User.EventRaceTicket);
			Assert.Equal(0.0, a.User.Fueltime);
		}
	}
}
