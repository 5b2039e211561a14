/*
 * Drives the garage and showroom screens of a signed-in player through UI calls, then checks both
 * the screen text and what the fixture's server kept on the account. Each test signs in under its
 * own id, so all accounts share the fixture's world but start from the same seed. Garage opens the
 * garage and waits until the fourth car's cell is drawn, which every test needs before it taps a
 * cell. Some tests end the run and sign in again with Restart, to show that a change was kept by
 * the server and not only drawn on screen.
 */
using System.Linq;
using Xunit;

/// <summary>
/// The garage (MYGARAGE) and the showroom (SHOWROOM), as a new user runs them from the main screen
/// against the stand-in server: the seed's cars 1 and 2 (coupes, grade 1, 1 in use), 3 (roadster,
/// grade 2) and 4 (GT, grade 3), 10,000 credit and 20 gold.
/// </summary>
public class GarageTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Path prefix of the garage's cell list. A cell is named by its car id, so Cells +
	/// "3/inUseLabel" is car 3's in-use label.
	/// </summary>
	private const string Cells = "MYGARAGE(Clone)/cellRoot/";
	private readonly ServerFixture fixture;

	public GarageTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>
	/// Waits for both the MYGARAGE sub-scene and cell 4's level label. Since 4 is the last seeded
	/// car, every cell has been filled before a test taps one.
	/// </summary>
	private static string Garage(PlayerRun player)
	{
		player.Do("call SSMain.OnClickCarListButton");
		return player.Until("sub-scene MYGARAGE", Cells + "4/levelLabel");
	}

	/// <summary>
	/// Reads the account straight from the fixture's world, so the asserts see the server's state
	/// and not what the client believes.
	/// </summary>
	private GameServer.Account Account(string id) => fixture.World.Accounts[id];

	/// <summary>From the garage to the showroom and a tap on its car (the 3D showroom): the screen once it shows the performance.</summary>
	private static string ShowroomCar(PlayerRun player, int performance)
	{
		player.Do("call SSMyGarage.OnClickShowroom");
		player.Until("sub-scene SHOWROOM", "SHOWROOM(Clone)/girlNameLabel: Ara");
		// The frames give the showroom time to place its car before the tap lands. Until then
		// waits for the exact performance figure that the caller passes in.
		player.Do("frames 20", "call SSShowroom.OnClickCar coupe_MAIN(Clone)");
		return player.Until("infoCarPerformance/performanceLabel: " + performance);
	}

	[Fact]
	public void ListsTheCarsAndRidesAnother()
	{
		using (PlayerRun player = fixture.SignIn("rider")) {
			Assert.Contains(Cells + "1/inUseLabel: in use", Garage(player));
			// Riding car 3 moves the in-use mark off car 1. The fuel tip popup comes up with the
			// ride, so the wait looks for both.
			player.Do("call GarageCell.OnClickRide 3");
			string screen = player.Until(Cells + "3/inUseLabel: in use", "popup FuelTipPopup");
			Assert.DoesNotContain(Cells + "1/inUseLabel", screen);
			Assert.Equal(3, Account("rider").User.Currentcar);
		}
		// A fresh run of the same account; car 3 still marked in use shows that the server kept
		// Currentcar.
		using (PlayerRun player = fixture.Restart("rider"))
			Assert.Contains(Cells + "3/inUseLabel: in use", Garage(player));
	}

	[Fact]
	public void UpgradesACarWithAnother()
	{
		using (PlayerRun player = fixture.SignIn("upgrader")) {
			Garage(player);
			// Car 1, the car in use, is the target and car 2 is the material. Two grade-1 coupes
			// give a 100% chance.
			player.Do("call SSMyGarage.OnClickUpgrade", "call GarageCell.OnClickCell 2");
			Assert.Contains("upgradeSourceInfo/statUpgradeChanceLabel: 100%", player.Until("statUpgradeChanceLabel"));
			// Start asks for the price in a confirm popup: 500 credit, so the seed's 10,000
			// becomes 9,500 once it is confirmed.
			Assert.Contains("moneyLabel: 500", player.Do("call SSMyGarage.OnClickStart"));
			player.Do("call MoneyUseConfirmPopup.OnClickOk");
			string screen = player.Until("creditLabel: 9,500", Cells + "1/levelLabel: Lv.2");
			// The material car is gone both from the list and from the account.
			Assert.DoesNotContain(Cells + "2/", screen);
			GameServer.Account a = Account("upgrader");
			Assert.Equal(2, a.Car(1).UpgradeLevel);
			Assert.Null(a.Car(2));
		}
	}

	[Fact]
	public void AnUpgradedCarsFiguresGrowByItsType()
	{
		// The roadster (510, UpgradeFactor 1.5) with 300 exp takes the GT's 300: two levels, each figure 3 up
		using (PlayerRun player = fixture.SignIn("tuner", a => a.Put(GameServer.Msg.With(a.Car(3), "CarExp", 300)))) {
			Garage(player);
			// Car 3 is the target and the GT, car 4, the material; the skip cuts the result
			// animation short. Performance goes from 510 to 522: 12 points spread over four
			// figures, 3 each, as the attributes below show.
			player.Do("call GarageCell.OnClickCell 3", "call SSMyGarage.OnClickUpgrade", "call GarageCell.OnClickCell 4", "call SSMyGarage.OnClickStart",
				"call MoneyUseConfirmPopup.OnClickOk", "frames 50", "call CarUpgradeResult.OnClickSkip");
			string screen = player.Until("afterValueLabel: 522", Cells + "3/levelLabel: Lv.3");
			Assert.Contains("beforeValueLabel: 510", screen);
			Assert.Contains(Cells + "3/performanceLabel: 522", screen);
			CarAttributes f = Account("tuner").Car(3).Attributes;
			Assert.Equal(new[] { 153, 133, 123, 113 }, new[] { f.AttribMaxSpd, f.AttribAcc, f.AttribStability, f.AttribDrift });
		}
	}

	[Fact]
	public void UpgradeWantsTheCredit()
	{
		// The first run only creates the account from the seed. The coin is then cut to 100
		// between runs, and Restart makes the client load the lower balance.
		fixture.SignIn("poor").Dispose();
		Account("poor").SetUser("Coin", 100);
		using (PlayerRun player = fixture.Restart("poor")) {
			Garage(player);
			player.Do("call SSMyGarage.OnClickUpgrade", "call GarageCell.OnClickCell 2", "call SSMyGarage.OnClickStart");
			// Confirming a 500-credit price with only 100 credit brings the store prompt instead.
			// The account keeps both cars, and car 1 stays at level 1.
			Assert.Contains("messageLabel: Not enough credits. Get some in the store?", player.Do("call MoneyUseConfirmPopup.OnClickOk", "frames 20"));
			Assert.Equal(1, Account("poor").Car(1).UpgradeLevel);
			Assert.NotNull(Account("poor").Car(2));
		}
	}

	[Fact]
	public void CombinesTwoCarsOfAGrade()
	{
		using (PlayerRun player = fixture.SignIn("combiner")) {
			Garage(player);
			// Combine first opens a help popup, which is cancelled before the second car is
			// picked.
			Assert.Contains("popup CombinationPopup", player.Do("call SSMyGarage.OnClickCombine"));
			// Car 1, in use, is the first of the pair; car 2, also grade 1, is the second.
			player.Do("call CombinationPopup.OnClickCancel", "call GarageCell.OnClickCell 2", "call SSMyGarage.OnClickStart", "call MoneyUseConfirmPopup.OnClickOk");
			player.Until("popup SkipButtonPopup");
			// After the skip the new car shows. The account keeps car 1, now grade 2, drops car 2
			// and pays 2,000, going from 10,000 to 8,000.
			Assert.Contains("StoreResultCell(Clone)/title: Street Coupe Plus", player.Do("call SkipButtonPopup.OnClickSkip", "frames 10"));
			GameServer.Account a = Account("combiner");
			Assert.Equal(2, a.Car(1).Grade);
			Assert.Null(a.Car(2));
			Assert.Equal(8000, a.User.Coin);
		}
	}

	[Fact]
	public void CombineWantsCarsOfOneGrade()
	{
		using (PlayerRun player = fixture.SignIn("mismatch")) {
			Garage(player);
			// Car 3 is grade 2 while car 1 is grade 1, so nothing changes: four cars, grade 1 and
			// 10,000 credit remain.
			player.Do("call SSMyGarage.OnClickCombine", "call CombinationPopup.OnClickCancel", "call GarageCell.OnClickCell 3",
				"call SSMyGarage.OnClickStart", "call MoneyUseConfirmPopup.OnClickOk", "frames 30");
			GameServer.Account a = Account("mismatch");
			Assert.Equal(4, a.Cars.Count);
			Assert.Equal(1, a.Car(1).Grade);
			Assert.Equal(10000, a.User.Coin);
		}
	}

	[Fact]
	public void SellsCarsAskingAgainForARareOne()
	{
		using (PlayerRun player = fixture.SignIn("seller")) {
			Garage(player);
			// The car in use takes no tick.
			player.Do("call SSMyGarage.OnClickMultiSell", "call GarageCell.OnClickCell 1", "call GarageCell.OnClickCell 3", "call GarageCell.OnClickCell 4");
			// With the GT (grade 3) ticked, the second sell tap warns about a rare car before the
			// price popup opens.
			Assert.Contains("popup SellRareCarWarningPopup", player.Do("call SSMyGarage.OnClickMultiSell"));
			// Cars 3 and 4 fetch 22,500, so credit goes from 10,000 to 32,500 and only cars 1 and
			// 2 remain.
			Assert.Contains("PriceLabel: 22,500", player.Do("call SellRareCarWarningPopup.OnClickOk"));
			player.Do("call MultiSellPopup.OnClickOk");
			string screen = player.Until("creditLabel: 32,500");
			Assert.DoesNotContain(Cells + "3/", screen);
			Assert.Equal(new[] { 1, 2 }, Account("seller").Cars.Select(c => c.Carid));
		}
	}

	[Fact]
	public void ALockedCarIsNotSold()
	{
		using (PlayerRun player = fixture.SignIn("locker")) {
			Garage(player);
			// Lock acts on the selected cell, so car 2 is tapped first; the account then keeps
			// IsLocked.
			player.Do("call GarageCell.OnClickCell 2", "call SSMyGarage.OnClickLock");
			player.Until("messageLabel: Locked: the car can't be sold");
			Assert.True(Account("locker").Car(2).IsLocked);
			// The locked car 2 is ticked along with car 3, but only car 3 is sold. The price is
			// 7,500, credit goes from 10,000 to 17,500, and cars 1, 2 and 4 stay.
			player.Do("call SSMyGarage.OnClickMultiSell", "call GarageCell.OnClickCell 2", "call GarageCell.OnClickCell 3", "call SSMyGarage.OnClickMultiSell");
			// Do with no command only returns the current screen.
			Assert.Contains("PriceLabel: 7,500", player.Do());
			player.Do("call MultiSellPopup.OnClickOk");
			player.Until("creditLabel: 17,500");
			Assert.Equal(new[] { 1, 2, 4 }, Account("locker").Cars.Select(c => c.Carid));
		}
	}

	[Fact]
	public void TakesACarApartForCores()
	{
		using (PlayerRun player = fixture.SignIn("wrecker")) {
			Garage(player);
			// Disassemble is tapped twice: once to enter the mode and, after car 3 is picked, once
			// to start; CommonPopup then confirms.
			player.Do("call SSMyGarage.OnClickDisassemble", "call GarageCell.OnClickCell 3", "call SSMyGarage.OnClickDisassemble", "call CommonPopup.OnClickOk");
			Assert.DoesNotContain(Cells + "3/", player.Do("frames 30"));
			GameServer.Account a = Account("wrecker");
			Assert.Null(a.Car(3));
			// Car 3 becomes a stack of two of item type 61006.
			Assert.Equal(2, a.Items.Single(i => i.Itemtype == 61006).StackNum);
			// The cores in the inventory, the kind of item the table names
			player.Do("call SSMyGarage.OnClickBack", "frames 60", "call SSMain.OnClickItemButton");
			Assert.Contains("INVENTORY(Clone)/itemNameLabel: Core", player.Until("sub-scene INVENTORY", "itemNameLabel"));
		}
	}

	[Fact]
	public void ExpandsTheGarage()
	{
		using (PlayerRun player = fixture.SignIn("expander")) {
			Garage(player);
			// The expansion cell asks 10 gold. Confirming takes the seed's 20 gold down to 10 and
			// sets the kept garage size to 10.
			Assert.Contains("moneyLabel: 10", player.Do("call GarageCell.OnClickCell SlotExpand"));
			player.Do("call MoneyUseConfirmPopup.OnClickOk");
			player.Until("goldLabel: 10");
			Assert.Equal(10, Account("expander").User.GarageSize);
		}
	}

	[Fact]
	public void PicksThePassenger()
	{
		using (PlayerRun player = fixture.SignIn("driver")) {
			Garage(player);
			player.Do("call GirlWindow.OnClickSelectPassenger");
			// #1 picks the second passenger cell by index; the confirm makes Bora, 20102, the
			// passenger.
			player.Do("call PassengerSelectCell.OnClickSelect #1", "call TwoButtonCommonPopup.OnClickOk");
			player.Until("girlWindow/girlNameLabel: Bora");
			Assert.Equal(20102, Account("driver").User.PassengerGirl);
		}
	}

	[Fact]
	public void ShowsAnExhibitedCarInTheShowroom()
	{
		// Its mastery with a common figure besides acceleration
		using (PlayerRun player = fixture.SignIn("exhibitor", a => a.Put(GameServer.Msg.With(a.Car(1), "MasteryAttr",
			GameServer.Msg.New<CarAttributes>("AttribAcc", 20, "AttribCommon", 5))))) {
			Garage(player);
			// Exhibiting car 1 puts it in the showroom, so the showroom's car shows car 1's
			// figures.
			player.Do("call GarageCell.OnClickExhibit 1");
			player.Until(Cells + "1/exhibitLabel: exhibited");
			Assert.True(Account("exhibitor").Car(1).IsExhibited);
			string screen = ShowroomCar(player, 460);
			// The mastery set in the prepare step adds 20 acceleration and 5 common, which is the
			// +25 shown beside 415.
			Assert.Contains("infoCarPerformance/masteryPerformanceLabel: 415 (+25)", screen);
			Assert.Contains("infoCarPerformance/masteryLabel: 30/60", screen);
		}
	}

	[Fact]
	public void TheShowroomShowsTheCarInUseAsUpgraded()
	{
		using (PlayerRun player = fixture.SignIn("polisher")) {
			Garage(player);
			player.Do("call GarageCell.OnClickExhibit 1");
			player.Until(Cells + "1/exhibitLabel: exhibited");
			// The upgrade is applied to car 1 while it is exhibited, using car 2 as material.
			player.Do("call SSMyGarage.OnClickUpgrade", "call GarageCell.OnClickCell 2", "call SSMyGarage.OnClickStart", "call MoneyUseConfirmPopup.OnClickOk");
			player.Until(Cells + "1/levelLabel: Lv.2");
			// The showroom shows the upgraded car: performance 464 and level 2.
			string screen = ShowroomCar(player, 464);
			Assert.Contains("SHOWROOM(Clone)/infoLevelLabel: Lv.2", screen);
		}
	}
}
