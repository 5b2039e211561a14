using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Sound and voice: the girls' voices fetched from the asset patch on request (a touch, the option
/// popup's voice language), music and effects as the screens ask; each as a member of the platform
/// does it (the patch is fetched at the platform's start), read from the sounds the screen lists.
/// </summary>
public class SoundTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public SoundTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	/// <summary>The platform's member of a new data folder: the first start fetches the patch and makes the
	/// account, which has then played the tutorials; on the main screen of a second start (the file
	/// server web, else the fixture's).</summary>
	private PlayerRun Member(string name, GameServer.WebServer web = null)
	{
		int webPort = (web ?? fixture.Web).Port;
		// A new member races the prologue first (TutorialTests)
		string[] members;
		lock (fixture.World)
			members = fixture.World.Accounts.Values.Where(a => a.MemberNo != null).Select(a => a.Id).ToArray();
		using (PlayerRun player = new PlayerRun(fixture.Server.Port, fixture.Data(name), webPort)) {
			player.Until("sub-scene HSPLOGIN", "popup CommonPopup");
			player.Do("call CommonPopup.OnClickOk");
			player.Until("scene Battle");
		}
		lock (fixture.World)
			fixture.World.Accounts.Values.Single(a => a.MemberNo != null && !members.Contains(a.Id)).SetUser("Completion", -1L);
		PlayerRun again = new PlayerRun(fixture.Server.Port, fixture.Data(name), webPort);
		again.Until("scene BeginScene", "sub-scene MAIN", "gInfoNameLabel: Ara");
		ServerFixture.PastTheDay(again);
		return again;
	}

	[Fact]
	public void ATouchDownloadsHerVoiceThenItPlays()
	{
		using (PlayerRun player = Member("voice")) {
			Assert.False(File.Exists(Path.Combine(fixture.Data("voice"), "Sound_Voice_vo20101_EN")));
			// Her breast or hip: a voice of her bundle (Sound/Voice/vo20101/EN), not fetched yet
			player.Do("call UIGirl.OnClickHip");
			string screen = player.Until("popup VoiceDownloadPopup");
			Assert.Contains("VoiceDownloadPopup(Clone)/downloadButton/sizeLabel: (", screen);
			player.Do("call VoiceDownloadPopup.OnClickDownload");
			screen = player.Until("sound SoundManager: vo20101_Touch_0");
			Assert.DoesNotContain("popup VoiceDownloadPopup", screen);
			Assert.True(File.Exists(Path.Combine(fixture.Data("voice"), "Sound_Voice_vo20101_EN")));

			// Fetched: the next touch plays at once
			player.Do("frames 60");
			Assert.Contains("sound SoundManager: vo20101_Touch_0", player.Do("call UIGirl.OnClickBreast", "frames 15"));
			Assert.DoesNotContain("popup VoiceDownloadPopup", player.Do());
		}
	}

	[Fact]
	public void ChangingTheVoiceLanguageDownloadsItsVoicesThenStartsAgain()
	{
		// The file server gone, the download fails: the voice language stays and the game goes on
		using (GameServer.WebServer web = new GameServer.WebServer(Path.Combine(System.AppContext.BaseDirectory, "web"), 0))
		using (PlayerRun player = Member("korean", web)) {
			player.Do("call FuelCreditGoldPanel.OnClickOption", "frames 20", "call OptionPopup.OnClickVoice", "call OptionPopup.OnClickVoiceKr",
				"call OptionPopup.OnClickOk", "frames 10");
			web.Dispose();
			string failed = player.Do("call ChangeVoicePopup.OnClickDownload", "frames 60");
			Assert.Contains("scene BeginScene", failed);
			Assert.DoesNotContain("popup ChangeVoicePopup", failed);
			Assert.Contains("voiceLanguageLabel: English", failed);
		}
		using (PlayerRun player = fixture.Run("korean")) {
			player.Until("scene BeginScene", "sub-scene MAIN");
			ServerFixture.PastTheDay(player);
			player.Do("call FuelCreditGoldPanel.OnClickOption", "frames 20", "call OptionPopup.OnClickVoice", "call OptionPopup.OnClickVoiceKr");
			string screen = player.Do("call OptionPopup.OnClickOk", "frames 10");
			Assert.Contains("ChangeVoicePopup(Clone)/messageLabel: Download the Korean voices?", screen);
			Assert.Contains("ChangeVoicePopup(Clone)/sizeLabel: (", screen);
			player.Do("call ChangeVoicePopup.OnClickDownload");
			player.Until("scene Entry");
			Assert.True(File.Exists(Path.Combine(fixture.Data("korean"), "Sound_Voice_vo20101_KR")));
			player.Until("scene BeginScene", "sub-scene MAIN");
		}
		using (PlayerRun player = fixture.Run("korean")) {
			player.Until("scene BeginScene", "sub-scene MAIN");
			Assert.Contains("voiceLanguageLabel: Korean", player.Do("call FuelCreditGoldPanel.OnClickOption", "frames 20"));
		}
	}

	[Fact]
	public void MusicAndEffectsPlayAtTheOptionVolumes()
	{
		using (PlayerRun player = Member("music")) {
			// The main theme at the music volume (0.5 of its most, 0.4), an effect at the effect volume
			string screen = player.Do("call SSMain.OnClickHeartButton");
			Assert.Contains("sound InstanceOf_SingletonAudio/mainSource: bgm_main 0.2", screen);
			Assert.Contains("sound SoundManager: se_ui_button1 0.3", screen);

			screen = player.Do("frames 30", "call FuelCreditGoldPanel.OnClickOption", "frames 20", "input musicSlider 0.25", "call OptionPopup.OnChangeMusicVolume",
				"input soundSlider 0.5", "call OptionPopup.OnChangeSoundVolume", "call OptionPopup.OnClickOk", "call SSMain.OnClickHeartButton");
			Assert.Contains("sound InstanceOf_SingletonAudio/mainSource: bgm_main 0.1", screen);
			Assert.Contains("sound SoundManager: se_ui_button1 0.5", screen);

			// The date map plays the date theme
			player.Do("call SSMain.OnClickMainGirlDateButton");
			screen = player.Until("sub-scene DATE_MAP");
			Assert.Contains("sound InstanceOf_SingletonAudio/dateSource: bgm_date 0.1", screen);
			Assert.DoesNotContain("mainSource", screen);
		}
	}
}
