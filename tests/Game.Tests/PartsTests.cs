using System.Linq;
using Xunit;

/// <summary>
/// The parts screen (MYPARTS) and the inventory (INVENTORY) as a new user uses them. A new account
/// (stubs/GameServer/seed.txt) has the Turbo kit (item 1) on its car's first slot, Sport tires (3),
/// Street tires (4) and a Race exhaust of grade 2 (5) loose, three fuel cans (2) and a parts box (6).
/// The parts cells are made car slots first, then by item: #0 Turbo kit, #1 Sport tires, #2 Street
/// tires, #3 Race exhaust; the inventory's are #0 the fuel cans, #1 the box.
/// </summary>
public class PartsTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public PartsTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	private static string Coins(long n) => "Fuel_Credit_Gold_Panel/creditLabel: " + n.ToString("N0");

	private PlayerRun Parts(string id)
	{
		PlayerRun player = fixture.SignIn(id);
		player.Do("frames 20", "call SSMain.OnClickPartsButton");
		player.Until("sub-scene MYPARTS", "carInfoPartsPerformanceLabel: +70");
		return player;
	}

	[Fact]
	public void EquipsAPartAndTheCarsFiguresChange()
	{
		using (PlayerRun player = Parts("equipper")) {
			player.Do("call InvenItem.OnClick #1", "call SSMyParts.OnClickEquip partsSelectLargeObject");
			// The tires and their set bonus (the Turbo kit is of the same set) are added
			string screen = player.Until("carInfoPartsPerformanceLabel: +145", "slotArray[1]/InvenItem(Clone)/performanceLabel: 55");
			Assert.Contains(Coins(10000), screen);
			GameServer.Account a = fixture.World.Accounts["equipper"];
			Assert.Equal(2, a.Item(3).Equipindex);
			Assert.Equal(1, a.Item(3).Equipcarid);
		}
	}

	[Fact]
	public void APartAboveTheCarsGradeIsNotEquipped()
	{
		using (PlayerRun player = Parts("tooHigh")) {
			string screen = player.Do("call InvenItem.OnClick #3", "call SSMyParts.OnClickEquip partsSelectLargeObject", "frames 50");
			Assert.Contains("carInfoPartsPerformanceLabel: +70", screen);
			Assert.Equal(0, fixture.World.Accounts["tooHigh"].Item(5).Equipcarid);
		}
	}

	[Fact]
	public void TakesAPartOffTheCarForCoin()
	{
		using (PlayerRun player = Parts("unequipper")) {
			player.Do("call InvenItem.OnClick #0", "call SSMyParts.OnClickUnequip partsSelectSmallObject");
			Assert.Contains("MoneyUseConfirmPopup(Clone)/moneyLabel: 100", player.Until("popup MoneyUseConfirmPopup"));
			player.Do("call MoneyUseConfirmPopup.OnClickOk");
			string screen = player.Until("carInfoPartsPerformanceLabel: +0", Coins(9900));
			Assert.DoesNotContain("slotArray[0]/InvenItem", screen);
			Assert.Equal(0, fixture.World.Accounts["unequipper"].Item(1).Equipindex);
		}
	}

	[Fact]
	public void UpgradesAPartWithAnother()
	{
		using (PlayerRun player = Parts("upgrader")) {
			// The Sport tires take the Street tires (120 exp, 240 coin): level 2
			player.Do("call InvenItem.OnClick #1", "call SSMyParts.OnClickUpgrade", "frames 5", "call InvenItem.OnClick #1");
			Assert.Contains("upgradeCostLabel: 240", player.Until("targetAfterLevelLabel: Lv.2"));
			player.Do("call SSMyParts.OnClickUpgradeStart");
			player.Until("popup PartsUpgradeResultPopup", "PartsUpgradeResultPopup(Clone)/nameLabel: Sport tires", "afterLabel: 61", Coins(9760));
			GameServer.Account a = fixture.World.Accounts["upgrader"];
			Assert.Equal(2, a.Item(3).ItemLevel);
			Assert.Equal(20, a.Item(3).ItemExp);
			Assert.Null(a.Item(4));
		}
	}

	[Fact]
	public void APartUpgradedOnTheCarKeepsItsSetBonus()
	{
		using (PlayerRun player = Parts("setKeeper")) {
			// The Sport tires beside the Turbo kit (their set adds 10 top speed and 10 acceleration) take the Street tires
			player.Do("call InvenItem.OnClick #1", "call SSMyParts.OnClickEquip partsSelectLargeObject");
			player.Until("carInfoPartsPerformanceLabel: +145");
			player.Do("call InvenItem.OnClick #1", "call SSMyParts.OnClickUpgrade", "frames 5", "call InvenItem.OnClick #2", "frames 5", "call SSMyParts.OnClickUpgradeStart");
			player.Until("popup PartsUpgradeResultPopup", Coins(9760));
			player.Do("call PartsUpgradeResultPopup.OnClickOk", "call SSMyParts.OnClickBack");
			string screen = player.Until("carInfoPartsPerformanceLabel: +151");
			Assert.Contains("carInfoPartsMaxSpeedLabel: +50", screen);
			Assert.Contains("carInfoPartsAccelerationLabel: +40", screen);
		}
	}

	[Fact]
	public void SellsOnePartThenSeveral()
	{
		using (PlayerRun player = Parts("seller")) {
			player.Do("call InvenItem.OnClick #2", "call SSMyParts.OnClickSell", "call CommonPopup.OnClickOk");
			player.Until(Coins(10100));
			player.Do("call SSMyParts.OnClickMultiSell", "call InvenItem.OnClick #1", "call InvenItem.OnClick #2", "call SSMyParts.OnClickMultiSell");
			Assert.Contains("MultiSellPopup(Clone)/PriceLabel: 300", player.Until("popup MultiSellPopup"));
			player.Do("call MultiSellPopup.OnClickOk");
			player.Until(Coins(10400));
			// The three loose parts are sold; the part on the car and the items stay
			Assert.Equal(new long[] { 1, 2, 6 }, fixture.World.Accounts["seller"].Items.Select(x => x.Itemid).Where(x => x <= 6).OrderBy(x => x));
		}
	}

	[Fact]
	public void ShowsTheSetBonusesOfTheCar()
	{
		using (PlayerRun player = Parts("setViewer")) {
			player.Do("call InvenItem.OnClick #1", "call SSMyParts.OnClickEquip partsSelectLargeObject");
			player.Until("carInfoPartsPerformanceLabel: +145");
			player.Do("call SSMyParts.OnClickSetView");
			player.Until("carEffectDescObject/SetEffectObject/ContentObject/SetCell(Clone)/setLabel: 2");
		}
	}

	private PlayerRun Inventory(string id)
	{
		PlayerRun player = fixture.SignIn(id);
		player.Do("frames 20", "call SSMain.OnClickItemButton");
		player.Until("sub-scene INVENTORY", "itemNameLabel: Fuel can", "numLabel: X3");
		return player;
	}

	[Fact]
	public void UsesAFuelCan()
	{
		using (PlayerRun player = Inventory("fueler")) {
			player.Do("call SSInventory.OnClickUseItem");
			player.Until("Fuel_Credit_Gold_Panel/fuelLabel: 15/10", "numLabel: X2");
			Assert.Equal(5, fixture.World.Accounts["fueler"].User.Fuelbonus);
		}
	}

	[Fact]
	public void OpensABox()
	{
		using (PlayerRun player = Inventory("opener")) {
			player.Do("call InvenItem.OnClick #1", "call SSInventory.OnClickUseItem");
			player.Until("popup StoreResultPopup", "StoreResultCell(Clone)/title: Sport tires", "numLabel: X5");
			GameServer.Account a = fixture.World.Accounts["opener"];
			Assert.Null(a.Item(6));
			Assert.Equal(2, a.Items.Count(x => x.Itemtype == 33002));
		}
	}

	[Fact]
	public void ABoxWaitsForAFreePartSlot()
	{
		using (PlayerRun player = Inventory("noRoom")) {
			// Three loose parts fill three slots; the fuel can's answer brings the new count
			GameServer.Account a = fixture.World.Accounts["noRoom"];
			a.SetUser("PartsSlotNum", 3);
			player.Do("call SSInventory.OnClickUseItem");
			player.Until("numLabel: X2");
			player.Do("call InvenItem.OnClick #1", "call SSInventory.OnClickUseItem");
			Assert.Contains("TwoButtonCommonMPopup(Clone)/messageLabel: Your parts inventory is full", player.Until("popup TwoButtonCommonPopup"));
			Assert.NotNull(a.Item(6));
		}
	}

	[Fact]
	public void SellsPartOfAStack()
	{
		using (PlayerRun player = Inventory("stackSeller")) {
			player.Do("call SSInventory.OnClickSell", "call StackSellPopup.OnPressCountUp", "call StackSellPopup.OnRelease");
			Assert.Contains("StackSellPopup(Clone)/PriceLabel: 500", player.Until("popup StackSellPopup"));
			player.Do("call StackSellPopup.OnClickOk");
			player.Until(Coins(10500), "numLabel: X1");
			Assert.Equal(1, fixture.World.Accounts["stackSeller"].Item(2).StackNum);
		}
	}

	[Fact]
	public void AVersusTicketUsedGivesItsFightTickets()
	{
		// The seed's versus ticket (63102, EVENT_BATTLE_ENTER, Param 5) with the VS race open
		using (PlayerRun player = fixture.SignIn("ticketUser", a => {
			a.SetUser("SystemOpenFlag", 3L, "FightTicket", 0);
			a.Put(GameServer.Msg.New<ItemInfo>("Itemid", 99L, "Itemtype", 63102, "StackNum", 1, "Pos", 99));
		})) {
			player.Do("frames 20", "call SSMain.OnClickItemButton");
			player.Until("sub-scene INVENTORY", "numLabel: X3");
			player.Do("call InvenItem.OnClick #5", "call SSInventory.OnClickUseItem");
			player.Until("messageLabel: Versus races added: 5");
			GameServer.Account a = fixture.World.Accounts["ticketUser"];
			Assert.Equal(5, a.User.FightTicket);
			Assert.Null(a.Item(99));
		}
	}
}
