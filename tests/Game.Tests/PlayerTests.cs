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
	public void ANewUserSignsInWithThePlatformThroughTheAssetPatch()
	{
		string data = fixture.Data("platform");
		using (PlayerRun player = fixture.Run("platform")) {
			// The first start asks for push messages, signs in with the platform, patches, logs in.
			player.Until("sub-scene HSPLOGIN", "popup CommonPopup");
			player.Do("call CommonPopup.OnClickOk");
			// A new account races the prologue (TutorialTests)
			player.Until("scene Battle");
			Assert.True(File.Exists(Path.Combine(data, "Sound_Sfx")), "no patch");
			Assert.True(File.Exists(Path.Combine(data, "Sound_Voice_PreDownload_vo20101_EN")), "no pre-download voice");
			Assert.False(File.Exists(Path.Combine(data, "Sound_Voice_vo20101_EN")), "a voice fetched before it was asked for");
		}
		lock (server.World)
			Assert.Single(server.World.Accounts.Values, a => a.MemberNo != null).SetUser("Completion", -1L);
		string[] bundles = Directory.GetFiles(data, "Sound_*");
		DateTime[] fetched = Array.ConvertAll(bundles, File.GetLastWriteTimeUtc);
		using (PlayerRun player = fixture.Run("platform")) {
			// The same member again: the patch has nothing left to fetch.
			Assert.Contains(Coins, player.Until("scene BeginScene", "sub-scene MAIN"));
			Assert.Equal(fetched, Array.ConvertAll(bundles, File.GetLastWriteTimeUtc));
		}
		Assert.Single(server.World.Accounts.Values, a => a.MemberNo != null);
	}

	[Fact]
	public void JoinsInThenSignsInAgainWithTheSavedAccount()
	{
		string data = fixture.Data("racer1");
		using (PlayerRun player = fixture.Run("racer1")) {
			// From the platform login to the developers' screens
			player.Until("sub-scene HSPLOGIN");
			player.Do("call SSHSPLogin.OnClickChangLogin", "call SSMemberLogin.OnClickMemberLogout");
			string screen = player.Until("sub-scene FIRST");
			Assert.Contains("joinInBtnLabel: New user", screen);
			Assert.Contains("signInBtnLabel: Sign in", screen);
			player.Do("call SSFirst.OnClickJoinIn", "input UserId racer1", "input Password1 secret", "input Password2 secret");
			// The nickname is empty: the screen sends nothing and puts the focus on it.
			screen = player.Do("call SSJoinIn.OnSubmitPassword2", "frames 50");
			Assert.Contains("sub-scene JOININ", screen);
			Assert.Contains("focus UI_entryScene/JOININ/UserName", screen);
			Assert.False(server.World.Accounts.ContainsKey("racer1"));

			player.Do("input UserName Racer One", "call SSJoinIn.OnSubmitNickname");
			// A new account races the prologue (TutorialTests)
			player.Until("scene Battle");
			Assert.True(server.World.Accounts.ContainsKey("racer1"));
			Assert.True(File.Exists(Path.Combine(data, "S_Cars.pb")), "no data patch");
		}
		lock (server.World)
			server.World.Accounts["racer1"].SetUser("Completion", -1L);
		using (PlayerRun player = fixture.Run("racer1")) {
			// The developers' login screen shows the saved account.
			player.Until("sub-scene HSPLOGIN");
			Assert.Contains("loginBtnLabel: racer1", player.Do("call SSHSPLogin.OnClickChangLogin", "frames 5"));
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
