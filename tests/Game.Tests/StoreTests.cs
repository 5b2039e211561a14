using System.Linq;
using Xunit;

/// <summary>
/// The car store, the store popup (items, gacha, gold and packages) and the real money purchases, as
/// a new user does them from the main screen; the checks read the screen and what the server kept.
/// </summary>
public class StoreTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public StoreTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	private GameServer.Account Account(string id) => fixture.World.Accounts[id];

	private static int Stack(GameServer.Account a, int itemtype) => a.Items.Where(i => i.Itemtype == itemtype).Sum(i => i.StackNum);

	/// <summary>The gacha's prizes the account has (seed.txt: a roadster, 2 fuel cans, a nitro, a tire set), one a
	/// draw, beyond a new account's roadster and three fuel cans.</summary>
	private static int Draws(GameServer.Account a) => a.Cars.Count(c => c.Cartype == 10002) - 1 + a.Mails.Count(m => m.Itemtype == 10002)
		+ (Stack(a, 63001) - 3) / 2 + Stack(a, 64001) + Stack(a, 64002);

	/// <summary>A new account's player in the store popup, on the tab of the handler (OnPress2, ...), showing the text.</summary>
	private PlayerRun InStore(string id, string tab, string shown, System.Action<GameServer.Account> prepare = null)
	{
		PlayerRun player = fixture.SignIn(id, prepare);
		player.Do("call SSMain.OnClickStoreButton", "frames 30", "call StorePopup." + tab);
		player.Until(shown);
		return player;
	}

	[Fact]
	public void BuysACarWithCreditInTheColourAndDecalChosen()
	{
		using (PlayerRun player = fixture.SignIn("carbuyer")) {
			player.Do("call MainsceneUIManager.GoToNextScene CARSTORE");
			player.Until("sub-scene CARSTORE", "decalLabel: 2");
			// The roadster, its second colour, decal 2
			Assert.Contains("buyPriceLabel: 6,000", player.Do("call CarShopCarCell.OnClickCell #1", "frames 5"));
			player.Do("call CarShopColorCell.OnClickCell #1", "call CarShopDecalCell.OnClickCell #2", "frames 5", "call SSCarStore.OnClickBuy");
			player.Until("creditLabel: 4,000");
			GameServer.Account a = Account("carbuyer");
			// The new account's four cars and the one bought
			Assert.Equal(5, a.Cars.Count);
			Assert.Equal(10002, a.Cars[4].Cartype);
			Assert.Equal(2, a.Cars[4].ColorIndex);
			Assert.Equal(2, a.Cars[4].DecalIndex);
			Assert.Equal(4000, a.User.Coin);
		}
	}

	[Fact]
	public void ACarIsRefusedWithoutEnoughGold()
	{
		// Room in the garage: only the gold stops the second
		using (PlayerRun player = fixture.SignIn("goldcar", a => a.SetUser("GarageSize", 10))) {
			player.Do("call MainsceneUIManager.GoToNextScene CARSTORE");
			player.Until("sub-scene CARSTORE", "decalLabel: 2");
			// The GT costs 15 gold of 20: once, not twice
			player.Do("call CarShopCarCell.OnClickCell #2", "frames 5", "call SSCarStore.OnClickBuy");
			player.Until("goldLabel: 5");
			player.Do("call SSCarStore.OnClickBuy", "frames 50");
			GameServer.Account a = Account("goldcar");
			// The new account's GT and the one bought
			Assert.Equal(2, a.Cars.Count(c => c.Cartype == 10003));
			Assert.Equal(5, a.User.Cash);
		}
	}

	[Fact]
	public void BuysFuelInTheItemStore()
	{
		using (PlayerRun player = InStore("fuelbuyer", "OnPress2", "title: Fuel can")) {
			Assert.Contains("moneyLabel: 500", player.Do("call StoreCell.ClickCell #0", "frames 5"));
			player.Do("call MoneyUseConfirmPopup.OnClickOk");
			string screen = player.Until("popup StoreResultPopup", "creditLabel: 9,500");
			Assert.Contains("StoreResultCell(Clone)/title: Fuel can", screen);
			Assert.Equal(4, Stack(Account("fuelbuyer"), 63001));
		}
	}

	[Fact]
	public void DrawsOneAndTenFromTheGachaThenLacksGold()
	{
		// The first tab: the monthly package's cell, then the boxes; room in the garage for every car they can give
		using (PlayerRun player = InStore("gambler", "OnPress1", "title: Lucky box x10", a => a.SetUser("GarageSize", 16))) {
			foreach (string cell in new[] { "#1", "#2" }) {
				player.Do("call StoreCell.ClickCell " + cell, "frames 5");
				// A car among the prizes plays the box opening first: skipped
				if (player.Do("call MoneyUseConfirmPopup.OnClickOk", "frames 50").Contains("popup SkipButtonPopup"))
					player.Do("call SkipButtonPopup.OnClickSkip");
				Assert.Contains("StoreResultCell(Clone)/title: ", player.Until("popup StoreResultPopup"));
				player.Do("call StoreResultPopup.OnClickCancel", "frames 20");
			}
			GameServer.Account a = Account("gambler");
			Assert.Equal(11, Draws(a));
			Assert.Equal(0, a.User.Cash);

			// No gold left: the store offers the gold tab and sends nothing
			player.Do("call StoreCell.ClickCell #1", "frames 5");
			Assert.Contains("messageLabel: Not enough gold. Get some in the store?", player.Do("call MoneyUseConfirmPopup.OnClickOk", "frames 20"));
			Assert.Equal(11, Draws(a));
		}
	}

	[Fact]
	public void GoldAndPackagesForRealMoneyStayUnpaid()
	{
		using (PlayerRun player = InStore("payer", "OnPress5", "itemLabel: 50 gold")) {
			Assert.Contains("moneyLabel: ₩1", player.Do("call ItemPurchaseCell.OnClickPurchase #0", "frames 5"));
			Assert.Contains("messageLabel: The purchase was not paid", player.Do("call MoneyUseConfirmPopup.OnClickOk", "frames 5"));
			player.Do("call CommonPopup.OnClickOk", "call StorePopup.OnClickCancel", "frames 30");

			// The package the main screen offers
			Assert.Contains("NPUCell(Clone)/titleLable: Tire set", player.Do("call SSMain.OnClickSpot", "frames 10"));
			player.Do("call NPUPopup.OnClickBuy", "frames 5");
			Assert.Contains("messageLabel: The purchase was not paid", player.Do("call MoneyUseConfirmPopup.OnClickOk", "frames 5"));
			GameServer.Account a = Account("payer");
			Assert.Equal(20, a.User.Cash);
			Assert.Equal(0, Stack(a, 64001) + Stack(a, 64002));
		}
	}
}
