using Xunit;

/// <summary>The debug and test screens, opened as a build's debug buttons open them, and the test tools.</summary>
public class DebugTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public DebugTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	[Fact]
	public void TestSubScenesDoTheirWork()
	{
		using (PlayerRun player = fixture.SignIn("debugscreens")) {
			// A script of the static data, for the girl picked, played through the script manager
			player.Do("call MainsceneUIManager.GoToNextScene SCRIPTTEST");
			player.Until("sub-scene SCRIPTTEST", "nameLabel: Bora[20102]");
			string screen = player.Do("call ScriptTestCell.OnClickCell #1", "call UIButtonToggle.OnClick tab2",
				"call ScriptPlayCell.OnClickCell Date_Start", "frames 20");
			Assert.Contains("ScriptManager/textLabel: Oh, a date? Let's go.", screen);
			player.Do("call ScriptManager.OnClickNext", "frames 20");
			// The girls and the first one's dresses and accessories
			player.Do("call MainsceneUIManager.GoToNextScene GIRL_TEST_SCENE");
			player.Until("sub-scene GIRL_TEST_SCENE", "dressScrollView/GirlTestItemCell(Clone)/nameLabel: Swimsuit", "nameLabel: [21009]");
			// The event races: a ticket bought for gold, a race won
			player.Do("call MainsceneUIManager.GoToNextScene SERVER_TEST");
			player.Until("sub-scene SERVER_TEST", "raceScrollView/12/label: Race[12]");
			player.Do("call SvrTestEventRace.OnClickBuyTicket", "frames 20", "call CommonButton.OnClick 12", "call SvrTestEventRace.OnClickRaceWin");
			player.Until("ticketLabel: 1", "goldLabel: 15", "Race[12](Cleared)");
			Assert.Equal(1, fixture.World.Accounts["debugscreens"].User.EventRaceTicket);
			// The car models and their colours, on the buttons of its OnGUI
			player.Do("call MainsceneUIManager.GoToNextScene MENTHOLROOM");
			player.Until("sub-scene MENTHOLROOM", "gui 1/3  coupe", "gui rgb: 192:32:32");
			player.Do("gui Car >");
			player.Until("gui 2/3  gt", "gui rgb: 32:32:32");
			// The date backgrounds, the nitro screen
			foreach (string sub in new[] { "TEST_SCENE", "NITROMAKE" }) {
				player.Do("call MainsceneUIManager.GoToNextScene " + sub);
				player.Until("sub-scene " + sub);
			}
		}
	}

	[Fact]
	public void ToolsShowTheirResults()
	{
		using (PlayerRun player = fixture.SignIn("debugtools")) {
			// Four fingers moving on the screen turn the debug mode on; GameManager's OnGUI then shows
			// the quality picked at the tap
			Assert.DoesNotContain("gui Quality", player.Do("frames 2"));
			player.Do("touch 4", "frames 2", "touch 0");
			player.Until("gui Quality :a_FASTEST");
			// The car test scene: the frame counter counts the last second; a report starts it over
			player.Do("scene CarTest");
			player.Until("scene CarTest", "label FPSDisplay: 5");
			Assert.Contains("label FPSDisplay: 0", player.Do("call FPSDisplay.InitReport 3", "frames 1"));
		}
	}
}
