using System.Linq;
using Xunit;
using static GameServer.Msg;
using static TutorialTests;

/// <summary>
/// Tutorials: a new account races the prologue, then plays the steps in the order the code runs them;
/// each step done is kept by the server (sent by the game, or set on the answer to the step's last
/// action), so a restart goes on from the next one, and the main screen's locked buttons open.
/// </summary>
public class TutorialTests : IClassFixture<ServerFixture>
{
	/// <summary>An account past the prologue and the main screen's opening script.</summary>
	internal const long Started = 1L | (long)UserComplete.CompleteIntroBattle
		| (long)EnumCompletion.INTRCSUBSCENEMULTISHOPNPC | (long)EnumCompletion.INTRCSHOWROOMNPCERASING;
	/// <summary>... and past the battle map's first steps: the tutorial race, its reward, the passenger.</summary>
	internal const long Raced = Started | (long)EnumCompletion.TUTORIAL_RACESTART | (long)EnumCompletion.TUTORIAL_INFORMATIONRACE
		| (long)EnumCompletion.TUTORIAL_FIRSTRACE | (long)EnumCompletion.GIRL_SELECT_TUTORIAL | (long)EnumCompletion.CHECK_PASSANGER;

	private readonly ServerFixture fixture;

	public TutorialTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>The account's steps and the state of one of its races.</summary>
	internal static System.Action<GameServer.Account> At(long steps, int zone = 0, int index = 0, int state = 0)
	{
		return a => {
			a.SetUser("Completion", steps);
			RaceZoneInfo z = a.Zone(zone);
			if (z != null)
				a.Put(With(z, "Race", z.RaceList.Select(r => r.RaceIndex == index ? With(r, "State", state) : r)));
		};
	}

	private long Steps(string id) => fixture.World.Accounts[id].User.Completion;

	/// <summary>Runs the race tutorial until the screen shows what is wanted, a lesson's line tapped away as a user does.</summary>
	private static void Lessons(PlayerRun player, string wanted)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		string screen;
		while (!(screen = player.Do("frames 10")).Contains(wanted)) {
			if (screen.Contains("ScriptManager/textLabel:"))
				player.Do("call ScriptManager.OnClickNext");
			Assert.True(clock.Elapsed < System.TimeSpan.FromSeconds(60), "not on the screen: " + wanted + "\n" + screen);
		}
	}

	[Fact]
	public void ANewAccountRacesThePrologueThenPlaysTheOpening()
	{
		using (PlayerRun player = fixture.Run("rookie")) {
			player.Until("sub-scene HSPLOGIN");
			player.Do("call SSHSPLogin.OnClickChangLogin", "call SSMemberLogin.OnClickMemberLogout", "call SSFirst.OnClickJoinIn",
				"input UserId rookie", "input Password1 secret", "input Password2 secret", "call SSJoinIn.OnSubmitPassword2",
				"input UserName Rookie", "call SSJoinIn.OnSubmitNickname");
			player.Until("scene Battle");
			Assert.Equal(1, Steps("rookie"));
			// The prologue runs alone to its end, then its closing script; the battle map points at the tutorial race.
			player.Until("ScriptManager/textLabel: Not bad for a first night. Come by the garage.");
			Assert.Equal(1L | (long)UserComplete.CompleteIntroBattle, Steps("rookie"));
			player.Do("call ScriptManager.OnClickNext", "call SSBattleMap.OnClickLeft");
			player.Until("sub-scene BATTLE_MAP", "titleLabel: Your next race");
		}
		// Started again: no prologue, the main screen's opening
		using (PlayerRun player = fixture.Restart("rookie", true)) {
			player.Until("textLabel: Welcome to the garage! The next race is waiting.");
			player.Do("call ScriptManager.OnClickNext");
			player.Until("textLabel: Win races to open the rest of the town.");
			player.Do("call ScriptManager.OnClickNext");
			Assert.Contains("actionLabel: Tap Race", player.Until("popup TextTutorialPopup", "titleLabel: Time to race"));
		}
	}

	[Fact]
	public void TheTutorialRaceIsRacedOnce()
	{
		using (PlayerRun player = fixture.SignIn("learner", At(Started))) {
			player.Do("call SSMain.OnClickBattleButton", "frames 100", "call SSBattleMap.OnClickLeft", "frames 60", "call RaceCell.OnClickCell #0", "frames 20");
			player.Until("titleLabel: Ready?", "eventRaceTitleLabel: Tutorial");
			// The race tutorial: its lessons read, its start and drift skipped (no to trying again), the race runs to its end
			player.Do("call BattleMapInfoWindow.OnClickStart");
			player.Until("scene Battle", "ScriptManager/textLabel: Your first race! I'll talk you through it.");
			Lessons(player, "messageLabel: Not a perfect start. Try it again?");
			player.Do("call CommonPopup.OnClickCancel");
			Lessons(player, "messageLabel: The drift was missed. Try it again?");
			player.Do("call CommonPopup.OnClickCancel");
			Lessons(player, "sub-scene BS_RESULT");
			Assert.Equal(Started | (long)EnumCompletion.TUTORIAL_RACESTART, Steps("learner"));
			// Race 1-1 is a story race from now on
			player.Do("call BS_RESULT.OnClickOk");
			player.Until("sub-scene BATTLE_MAP");
			Assert.DoesNotContain("tutorialRace", player.Do("frames 60"));
			Assert.DoesNotContain(fixture.World.Accounts["learner"].Zone(1).RaceList, r => r.IsTutorialRace);
		}
	}

	[Fact]
	public void TheFirstRacesRewardThenTheRaceAgain()
	{
		// The first race won, its reward on the map
		using (PlayerRun player = fixture.SignIn("winner", At(Started | (long)EnumCompletion.TUTORIAL_RACESTART, 1, 11, 2))) {
			player.Do("call SSMain.OnClickBattleButton", "frames 100", "call SSBattleMap.OnClickLeft");
			player.Until("titleLabel: Race won");
			player.Do("touch 1", "frames 2", "touch 0");
			player.Until("titleLabel: Your reward");
			// The reward taken: the server keeps the step; the race is pointed at again, and tapped the game sends its step
			player.Do("call RaceCell.OnClickCell TextTutorialManager/RaceCell(Clone)");
			player.Until("titleLabel: Your next race");
			Assert.Equal(Started | (long)EnumCompletion.TUTORIAL_RACESTART | (long)EnumCompletion.TUTORIAL_INFORMATIONRACE, Steps("winner"));
			player.Do("call RaceCell.OnClickCell TextTutorialManager/RaceCell(Clone)");
			player.Until("infoWindow/normalRaceObject/levelLabel: 1-1");
			Assert.Equal(Started | (long)EnumCompletion.TUTORIAL_RACESTART | (long)EnumCompletion.TUTORIAL_INFORMATIONRACE
				| (long)EnumCompletion.TUTORIAL_FIRSTRACE, Steps("winner"));
		}
		// Started again: the battle map goes on with the passenger
		using (PlayerRun player = fixture.Restart("winner")) {
			player.Do("call SSMain.OnClickBattleButton");
			player.Until("titleLabel: A passenger");
		}
	}

}

/// <summary>The main screen's buttons that tutorial steps open (a class apart from TutorialTests, so that
/// the two run side by side).</summary>
public class TutorialButtonTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public TutorialButtonTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	private long Steps(string id) => fixture.World.Accounts[id].User.Completion;

	[Fact]
	public void ThePassengerChosenOpensHerButton()
	{
		const long before = Raced & ~((long)EnumCompletion.GIRL_SELECT_TUTORIAL | (long)EnumCompletion.CHECK_PASSANGER);
		using (PlayerRun player = fixture.SignIn("rider", At(before))) {
			player.Do("call SSMain.OnClickBattleButton");
			player.Until("titleLabel: A passenger");
			// Its lock opens (an animation), then the button is tapped
			player.Do("frames 60", "call BattleMapGirlWindow.OnClickSelectPassenger");
			player.Until("popup PassengerSelectPopup", "titleLabel: Choose her");
			player.Do("call PassengerSelectCell.OnClickSelect #0", "call TwoButtonCommonPopup.OnClickOk", "frames 30");
			Assert.Equal(Raced, Steps("rider"));
			Assert.Equal(20101, fixture.World.Accounts["rider"].User.PassengerGirl);
		}
		// Started again: her button opens the list at once
		using (PlayerRun player = fixture.Restart("rider")) {
			string screen = player.Do("call SSMain.OnClickBattleButton", "frames 100", "call BattleMapGirlWindow.OnClickSelectPassenger", "frames 30");
			Assert.Contains("popup PassengerSelectPopup", screen);
			Assert.DoesNotContain("popup TextTutorialPopup", screen);
		}
	}

	[Fact]
	public void TheItemButtonOpensAfterTheThirdRace()
	{
		using (PlayerRun player = fixture.SignIn("holder", At(Raced, 1, 13, 2))) {
			Assert.Contains("actionLabel: Tap Items", player.Until("popup TextTutorialPopup", "titleLabel: Items"));
			player.Do("call SSMain.OnClickItemButton");
			player.Until("sub-scene INVENTORY");
			Assert.Equal(Raced | (long)EnumCompletion.INTRCSHOWROOMAVATAR, Steps("holder"));
		}
		using (PlayerRun player = fixture.Restart("holder")) {
			Assert.Contains("messageLabel: Mail opens later in the story", player.Do("call SSMain.OnClickMailButton"));
			player.Do("call SSMain.OnClickItemButton");
			player.Until("sub-scene INVENTORY");
		}
	}

	[Fact]
	public void TheDateButtonOpensWithTheFirstDate()
	{
		// Race 1-4 taken: her date script, the date button unlocked and pointed at
		using (PlayerRun player = fixture.SignIn("dater", At(Raced, 1, 14, 5))) {
			player.Until("textLabel: You race well. Take me out some time?");
			player.Do("call ScriptManager.OnClickNext", "frames 60", "call QuestPopup.OnClickOk", "call SSMain.OnClickDateButton");
			// Her first date: from the girls' screen to the date map's page 4, the pool party, then the department store
			player.Until("sub-scene GIRLMAIN", "openGirlInfo/openGirlAgeLabel: 21 years");
			player.Do("frames 100", "call SSGirlMain.OnClickDateStart");
			player.Until("sub-scene DATE_MAP", "textLabel: You want to go out with me? Sure!");
			player.Do("call ScriptManager.OnClickNext");
			player.Until("TextTutorialManager/44233/nameLabel: Pool party");
			player.Do("call DateCell.OnClickCell 44233");
			player.Until("textLabel: A pool party? Let me find a swimsuit first.");
			player.Do("call ScriptManager.OnClickNext", "frames 60", "call SSDateMap.OnClickDept", "frames 60");
			Assert.Equal(Raced | (long)EnumCompletion.MAINGIRL_DATE_MEMORY | (long)EnumCompletion.CS_TEXT_TUTORIAL_1, Steps("dater"));
		}
		// Started again: the date button opens the girls' screen
		using (PlayerRun player = fixture.Restart("dater")) {
			player.Do("call SSMain.OnClickDateButton");
			player.Until("sub-scene GIRLMAIN");
		}
	}
}
