using Xunit;

/// <summary>
/// Tutorials: a new account starts with no step done, plays the main screen's opening, and finds the
/// buttons of the steps ahead locked; the steps the server keeps open them.
/// </summary>
public class TutorialTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public TutorialTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	[Fact]
	public void ANewAccountPlaysTheOpeningThenIsSentToRace()
	{
		using (PlayerRun player = fixture.Run("rookie")) {
			player.Until("sub-scene HSPLOGIN");
			player.Do("call SSHSPLogin.OnClickChangLogin", "call SSMemberLogin.OnClickMemberLogout", "call SSFirst.OnClickJoinIn",
				"input UserId rookie", "input Password1 secret", "input Password2 secret", "call SSJoinIn.OnSubmitPassword2",
				"input UserName Rookie", "call SSJoinIn.OnSubmitNickname");
			player.Until("sub-scene MAIN", "textLabel: Welcome to the garage! Your first race is waiting.");
			Assert.Equal(0, fixture.World.Accounts["rookie"].User.Completion);
			player.Do("call ScriptManager.OnClickNext");
			player.Until("textLabel: Win races to open the rest of the town.");
			player.Do("call ScriptManager.OnClickNext");
			string screen = player.Until("popup TextTutorialPopup", "titleLabel: Your first race");
			Assert.Contains("actionLabel: Tap Race", screen);
		}
	}

	[Fact]
	public void LockedButtonsHintUntilTheServerKeepsTheirSteps()
	{
		GameServer.Account a = fixture.World.Join("locky", "secret", "Locky");
		using (PlayerRun player = fixture.Run("locky")) {
			player.Until("sub-scene HSPLOGIN");
			player.Do("call SSHSPLogin.OnClickChangLogin", "call SSMemberLogin.OnClickMemberLogout", "call SSFirst.OnClickSignIn",
				"input UserId locky", "input Password secret", "call SSSignIn.OnSubmitPassword");
			player.Until("sub-scene MAIN");
			foreach (string button in new[] { "Mail", "Friends", "Collection", "Parts", "Item", "Date" })
				player.Do("call SSMain.OnClick" + button + "Button");
			string screen = player.Do();
			foreach (string hint in new[] { "Mail opens", "Friends open", "The collection opens", "Parts open", "Items open", "Dates open" })
				Assert.Contains("messageLabel: " + hint + " later in the story", screen);
			player.Do("call SSMain.OnClickStoreButton", "frames 30", "call StorePopup.OnPress2");
			player.Until("messageLabel: This tab opens after the store tutorial");
		}
		// The store's step kept: its tab opens, mail stays locked
		a.SetUser("Completion", (long)EnumCompletion.OPEN_SHOP);
		using (PlayerRun player = fixture.Restart("locky")) {
			player.Do("call SSMain.OnClickStoreButton", "frames 30", "call StorePopup.OnPress2");
			player.Until("title: Fuel can");
			Assert.Contains("messageLabel: Mail opens later in the story", player.Do("call SSMain.OnClickMailButton"));
		}
	}
}
