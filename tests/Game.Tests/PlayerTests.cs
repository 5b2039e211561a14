using System;
using System.IO;
using Xunit;

/// <summary>
/// The jobs of the start (player/), each as a new user does them: the player program against the
/// stand-in server (here on a free loopback port), driven by its typed commands, read from the
/// screen it prints.
/// </summary>
public class PlayerTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;
	private readonly GameServer.Server server;
	/// <summary>The money of a new account (stubs/GameServer/seed.txt) as the main screen shows it.</summary>
	private static readonly string Coins = "creditLabel: " + 10000.ToString("N0");

	public PlayerTests(ServerFixture fixture)
	{
		this.fixture = fixture;
		server = fixture.Server;
	}

	[Fact]
	public void StartsOnTheEntryScreen()
	{
		using (PlayerRun player = new PlayerRun(server.Port, fixture.Data("entry"))) {
			string screen = player.Until("sub-scene FIRST");
			Assert.Contains("scene Entry", screen);
			Assert.Contains("joinInBtnLabel: new user", screen);
			Assert.Contains("signInBtnLabel: login", screen);
		}
	}

	[Fact]
	public void JoinsInThenSignsInAgainWithTheSavedAccount()
	{
		string data = fixture.Data("racer1");
		using (PlayerRun player = new PlayerRun(server.Port, data)) {
			player.Until("sub-scene FIRST");
			player.Do("call SSFirst.OnClickJoinIn", "input UserId racer1", "input Password1 secret", "input Password2 secret");
			// The nickname is empty: the screen sends nothing and puts the focus on it.
			string screen = player.Do("call SSJoinIn.OnSubmitPassword2", "frames 50");
			Assert.Contains("sub-scene JOININ", screen);
			Assert.Contains("focus UI_entryScene/JOININ/UserName", screen);
			Assert.False(server.World.Accounts.ContainsKey("racer1"));

			player.Do("input UserName Racer One", "call SSJoinIn.OnSubmitNickname");
			screen = player.Until("scene BeginScene", "sub-scene MAIN");
			Assert.True(server.World.Accounts.ContainsKey("racer1"));
			Assert.True(File.Exists(Path.Combine(data, "S_Cars.pb")), "no data patch");
			Assert.Contains(Coins, screen);
		}
		using (PlayerRun player = new PlayerRun(server.Port, data)) {
			// The entry screen goes on to the saved account.
			Assert.Contains("loginBtnLabel: racer1", player.Until("sub-scene MEMBERLOGIN"));
			player.Do("call SSMemberLogin.OnClickMemberLogin");
			Assert.Contains(Coins, player.Until("scene BeginScene", "sub-scene MAIN"));
		}
	}

	[Fact]
	public void SignsInWithIdAndPassword()
	{
		using (PlayerRun player = fixture.SignIn("signer")) {
			Assert.Contains(Coins, player.Do());
		}
	}
}
