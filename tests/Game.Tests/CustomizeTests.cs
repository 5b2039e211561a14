/*
 * Drives a signed-in player through the garage's customize screen with scripted clicks and inputs,
 * then checks the car as the server stored it. Each test signs in its own account through the
 * shared fixture, so tests do not see each other's paints, decals or plates. Customize brings the
 * screen up, Do runs commands and returns the screen's text for assertions, and Until holds the
 * test until the given texts appear. Car reads the account's car 1 from the fixture's world, so
 * the asserts check what was saved, not what the screen shows.
 */
using Xunit;

/// <summary>
/// Car customize (CAR_CUSTOMIZE) from the garage, as a new user runs it against the stand-in server:
/// car 1, a coupe with the coupe's two paints to pick, one grade 1 paint, the flame decal owned once,
/// the star decal to buy for 5 gold.
/// </summary>
public class CustomizeTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public CustomizeTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	private static void Customize(PlayerRun player)
	{
		// Each Until waits on a label that proves a screen has filled in: a garage cell's level
		// before the customize click, and the paint count before any paint is picked.
		player.Do("call SSMain.OnClickCarListButton");
		player.Until("sub-scene MYGARAGE", "cellRoot/1/levelLabel");
		player.Do("call SSMyGarage.OnClickCustomize");
		player.Until("sub-scene CAR_CUSTOMIZE", "numColorItemLabel: 1");
	}

	/// <summary>
	/// Goes to the world's account by id, so an id must be one this fixture has signed in or
	/// readied.
	/// </summary>
	private CarInfo Car(string id) => fixture.World.Accounts[id].Car(1);

	[Fact]
	public void PaintsTheCarWithThePaintItem()
	{
		using (PlayerRun player = fixture.SignIn("painter")) {
			Customize(player);
			// Cell #1 is stored as ColorIndex 2; the one paint item is used up, which is why the
			// count label then reads 0.
			player.Do("call CarCustomizeColorCell.OnClickCell #1", "call SSCarCustomize.OnClickColorChange", "call CommonPopup.OnClickOk");
			player.Until("messageLabel: Changed", "numColorItemLabel: 0");
			Assert.Equal(2, Car("painter").ColorIndex);
			// No paint left
			Assert.Contains("messageLabel: You have no [FFEB04]Paint grade 1[-] left.", player.Do("call CarCustomizeColorCell.OnClickCell #0", "call SSCarCustomize.OnClickColorChange"));
			Assert.Equal(2, Car("painter").ColorIndex);
		}
	}

	[Fact]
	public void PutsOnAnOwnedDecalThenABoughtOne()
	{
		using (PlayerRun player = fixture.SignIn("decorator")) {
			Customize(player);
			// The flame decal is already owned, so it needs only the common OK and no money popup.
			player.Do("call SSCarCustomize.OnClickTab DecalTabButton", "call CarCustomizeDecalCell.OnClickCell #1", "call SSCarCustomize.OnClickDecalChange", "call CommonPopup.OnClickOk");
			player.Until("messageLabel: Changed");
			Assert.Equal(1, Car("decorator").DecalIndex);
			// The star decal is not owned: selecting it shows its price of 5, and the change then
			// goes through MoneyUseConfirmPopup instead of CommonPopup.
			Assert.Contains("decalChangeCostLabel: 5", player.Do("call CarCustomizeDecalCell.OnClickCell #2"));
			player.Do("call SSCarCustomize.OnClickDecalChange", "call MoneyUseConfirmPopup.OnClickOk");
			// Waiting on the gold label makes sure the purchase has been charged before the
			// server's DecalIndex is read.
			player.Until("goldLabel: 15");
			Assert.Equal(2, Car("decorator").DecalIndex);
		}
	}

	[Fact]
	public void ChangesThePlateToAGoodName()
	{
		using (PlayerRun player = fixture.SignIn("plater")) {
			Customize(player);
			// The plate price (moneyLabel 200) is shown before any money is taken; the name is
			// typed only after the money popup is confirmed.
			Assert.Contains("moneyLabel: 200", player.Do("call SSCarCustomize.OnClickTab PlateTabButton", "call SSCarCustomize.OnClickPlateChange"));
			player.Do("call MoneyUseConfirmPopup.OnClickOk", "input plateInput AB", "call SSCarCustomize.OnInputText");
			// AB has 2 letters, outside the 3 to 12 range, so the change is refused;
			// OnClickPlateChangeAgain reopens the input without another money popup.
			Assert.Contains("messageLabel: A plate has 3 to 12 letters", player.Do("call SSCarCustomize.OnClickPlateChangeOk"));
			player.Do("call SSCarCustomize.OnClickPlateChangeAgain", "input plateInput RACER7", "call SSCarCustomize.OnInputText", "call SSCarCustomize.OnClickPlateChangeOk");
			player.Until("creditLabel: 9,800", "messageLabel: Changed");
			Assert.Equal("RACER7", Car("plater").PlateName);
		}
	}
}
