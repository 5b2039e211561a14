using System.Linq;
using Xunit;
using static GameServer.Msg;

/// <summary>
/// The collection (cars, girls' CGs and scenes, race scenarios) as a new user opens it from the main
/// screen: the tables of stubs/GameServer/seed.txt, marked with what the account has.
/// </summary>
public class CollectionTests : IClassFixture<ServerFixture>
{
	private const string Window = "COLLECTION(Clone)/";
	private readonly ServerFixture fixture;

	public CollectionTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	[Fact]
	public void ListsCarsCgsAndScenariosMarkedWithWhatTheAccountHas()
	{
		// The account has never had a roadster
		using (PlayerRun player = fixture.SignIn("collector", a => a.Cars.RemoveAll(c => c.Cartype == 10002))) {
			player.Do("call SSMain.OnClickCollectionButton");
			// CG 3001 is always open; her scene opens with a date.
			player.Until(Window + "girlWindow/storyOnNumLabel: (1/2)", Window + "girlWindow/girlOnNumLabel: (0/1)");
			player.Do("call CollectionGirlCell.OnClickCell", "frames 60", "call SSCollection.OnClickCGPanelTouch", "frames 60");

			// The coupe is the account's own, the roadster is not.
			player.Do("call SSCollection.OnClickCar", "call CollectionCarWindow.OnClickTab1");
			Assert.Contains(Window + "carWindow/onNumLabel[5]: (1/1)", player.Do("frames 10"));
			Assert.Contains(Window + "carWindow/onNumLabel[4]: (0/1)", player.Do("call CollectionCarWindow.OnClickTab2", "frames 10"));

			string screen = player.Do("call SSCollection.OnClickScenario", "frames 20");
			Assert.Contains("EpiTitleLabel: Downtown", screen);
			Assert.Contains("CollectionScriptCell(Clone)/nameLabel: First night", screen);
			// Not raced yet: no replay.
			Assert.DoesNotContain("textLabel", player.Do("call CollectionScriptCell.OnClickCell", "frames 50"));
		}
	}

	[Fact]
	public void ReplaysASeenScenarioAndHerScene()
	{
		using (PlayerRun player = DateTests.SignInChanged(fixture, "replayer", a => {
			RaceZoneInfo z = a.Zone(1);
			// Race 1-1 (index 11) raced
			a.Put(With(z, "Race", z.RaceList.Select(r => r.RaceIndex == 11 ? With(r, "State", 1) : r)));
			a.Rest = With(a.Rest, "Collections", New<Collections>("Collection", new[] { 2001 }));
		})) {
			player.Do("call SSMain.OnClickCollectionButton");
			player.Until(Window + "girlWindow/girlOnNumLabel: (1/1)");
			player.Do("call SSCollection.OnClickScenario", "frames 20", "call CollectionScriptCell.OnClickCell");
			player.Until("ScriptManager/textLabel: Downtown at night: the first race.");
			player.Do("call ScriptManager.OnClickNext", "call SSCollection.OnClickGirl", "call CollectionGirlWindow.OnClickGirlTab", "frames 20");
			// Her scene, after the two story CGs.
			player.Do("call CollectionGirlCell.OnClickCell #2");
			player.Until("ScriptManager/textLabel: Remember that evening?");
			Assert.DoesNotContain("textLabel", player.Do("call ScriptManager.OnClickNext", "frames 20"));
		}
	}

	[Fact]
	public void ShowsACarInTheShowroomWithItsDetails()
	{
		using (PlayerRun player = fixture.SignIn("viewer")) {
			player.Do("call SSMain.OnClickCollectionButton", "frames 100", "call SSCollection.OnClickCar", "call CollectionCarWindow.OnClickTab1");
			string screen = player.Do("call CollectionCarCell.OnClickCell", "frames 20");
			Assert.Contains("popup CollectionDetailPopup", screen);
			Assert.Contains("CollectionDetailPopup(Clone)/titleLabel: Street Coupe", screen);
			screen = player.Do("call CollectionDetailPopup.OnClickCancel", "frames 20");
			Assert.DoesNotContain("popup", screen);
			Assert.Contains(Window + "carWindow/onNumLabel[5]: (1/1)", screen);
		}
	}
}
