using System;
using System.Diagnostics;
using System.Linq;
using Xunit;

/// <summary>
/// Dates (the date map, its scripts through ScriptManager, the result), each as a new user does them
/// from the main screen with the main girl: places and scripts of stubs/GameServer/seed.txt.
/// </summary>
public class DateTests : IClassFixture<ServerFixture>
{
	private const string Text = "ScriptManager/textLabel: ";
	private readonly ServerFixture fixture;

	public DateTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>The date map with the main girl, her first proposal and the opening tapped through.</summary>
	private static void OpenDateMap(PlayerRun player, string opening = "Where are we going today?")
	{
		player.Do("call SSMain.OnClickMainGirlDateButton");
		player.Until(Text + "You want to go out with me? Sure!");
		player.Do("call ScriptManager.OnClickNext");
		player.Until(Text + opening);
		player.Do("call ScriptManager.OnClickNext");
	}

	[Fact]
	public void DatesAtAPlaceThenTheResultRaisesFamiliarityAndStartsTheCoolDown()
	{
		using (PlayerRun player = fixture.SignIn("dater")) {
			GameServer.Account a = fixture.World.Accounts["dater"];
			OpenDateMap(player);
			player.Do("call DateCell.OnClickCell 41001");
			player.Until(Text + "The park is so green today.");
			player.Do("call ScriptManager.OnClickNext");
			player.Until(Text + "Let's sit on that bench.");
			player.Do("call ScriptManager.OnClickNext", "frames 20");
			Assert.Equal(9500, a.User.Coin);

			// The exit button of the top bar, confirmed: the result and her closing words.
			Assert.Contains("End the date now?", player.Do("call FuelCreditGoldPanel.OnClickPrev Fuel_Credit_Gold_Panel"));
			player.Do("call CommonPopup.OnClickOk");
			player.Until(Text + "Thank you, I had a good time.");
			player.Do("call ScriptManager.OnClickNext");
			player.Until("sub-scene MAIN");
			MyGirlInfo g = a.Girl(20101);
			Assert.Equal(50, g.Familiarity);
			Assert.True(g.DateCoolTime > GameServer.World.Now + 3000);
			Assert.Equal(41001, g.DatingStateList.Single().Placeid);
			// Her scene of the collection opens.
			Assert.Contains(2001, a.Rest.Collections.CollectionList);

			// Cooling down, she says no.
			player.Do("call SSMain.OnClickMainGirlDateButton");
			Assert.Contains("[Error] DateCoolTime", player.Until("sub-scene MAIN", "popup SimpleNotice"));
		}
	}

	[Fact]
	public void ADateOpensHerMemoryOfItsScript()
	{
		using (PlayerRun player = fixture.SignIn("memories")) {
			OpenDateMap(player);
			player.Do("call DateCell.OnClickCell 41001");
			player.Until(Text + "The park is so green today.");
			player.Do("call ScriptManager.OnClickNext");
			player.Until(Text + "Let's sit on that bench.");
			// Her memory of the park's script: its reward waiting, its first scene open, her others kept
			GirlMemory gm = fixture.World.Accounts["memories"].Rest.GirlMemorySet.GirlMemoryList.Single(x => x.Girlid == 20101);
			MemoryState st = gm.MemoryList.Single(x => x.Id == 103);
			Assert.Equal((int)MemoryState.State.COMPLETE, st.RewardState);
			Assert.Equal(1, st.FmFlag);
			Assert.Equal(41001, st.DatePlace);
			Assert.Equal(new[] { 101, 102, 80502, 103 }, gm.MemoryList.Select(x => x.Id));
		}
	}

	/// <summary>The player again on an account changed while away.</summary>
	internal static PlayerRun SignInChanged(ServerFixture fixture, string id, System.Action<GameServer.Account> change) => fixture.SignIn(id, change);

	[Fact]
	public void ALockedPlaceOrAMissingTicketStartsNoDate()
	{
		using (PlayerRun player = fixture.SignIn("nodate")) {
			OpenDateMap(player);
			Assert.DoesNotContain("popup", player.Do("call DateCell.OnClickCell 42002", "frames 20"));
			Assert.Contains("You need a [FFEB04]Beach ticket[-] for this date", player.Do("call DateCell.OnClickCell 42001", "frames 20"));
			Assert.DoesNotContain(Text, player.Do("call CommonPopup.OnClickOk", "frames 50"));
			Assert.Equal(10000, fixture.World.Accounts["nodate"].User.Coin);
		}
	}

	[Fact]
	public void ATicketPlaceTakesOneTicket()
	{
		using (PlayerRun player = SignInChanged(fixture, "ticket", a => a.Items.Add(GameServer.Msg.New<ItemInfo>("Itemid", 99L, "Itemtype", 60101, "StackNum", 1, "Pos", 99)))) {
			OpenDateMap(player);
			player.Do("call DateCell.OnClickCell 42001");
			player.Until("prevButtonLabel: Exit");
			GameServer.Account a = fixture.World.Accounts["ticket"];
			Assert.Null(a.Item(99));
			Assert.Equal(10000, a.User.Coin);
		}
	}

	[Fact]
	public void ASulkingGirlOpensWithTheDateNoticeWhichCloses()
	{
		using (PlayerRun player = SignInChanged(fixture, "sulky", a => a.Put(GameServer.Msg.With(a.Girl(20101), "Emotion", 1)))) {
			OpenDateMap(player, "Hmph. Fine, let's go.");
			Assert.Contains("DateNotice(Clone)/messageLabel: She is sulking: this date counts for less", player.Until("popup DateNotice"));
			// Its time over, it fades out and closes
			Stopwatch clock = Stopwatch.StartNew();
			while (player.Do("frames 10").Contains("popup DateNotice"))
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "the date notice stays");
		}
	}
}
