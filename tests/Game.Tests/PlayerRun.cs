using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

/// <summary>One run of the player program (player/) against a stand-in server, with a folder of saved data.</summary>
public sealed class PlayerRun : IDisposable
{
	private readonly Process process;
	private readonly StringBuilder log = new StringBuilder();

	/// <summary>The player against the game server on port, and the file server on web (the player's default when 0).</summary>
	public PlayerRun(int port, string data, int web = 0)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
		};
		foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--server", "127.0.0.1:" + port, "--data", data })
			info.ArgumentList.Add(a);
		if (web != 0) {
			info.ArgumentList.Add("--web");
			info.ArgumentList.Add("127.0.0.1:" + web);
		}
		process = Process.Start(info);
		process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
		process.BeginErrorReadLine();
	}

	/// <summary>Types the commands, then "screen"; gives the screen printed.</summary>
	public string Do(params string[] commands)
	{
		foreach (string c in commands)
			process.StandardInput.WriteLine(c);
		process.StandardInput.WriteLine("screen");
		StringBuilder screen = null;
		string line;
		while ((line = process.StandardOutput.ReadLine()) != null && !(screen != null && line == "end")) {
			if (line.StartsWith("scene "))
				screen = new StringBuilder();
			if (screen != null)
				screen.AppendLine(line);
		}
		Assert.True(line != null, "the player stopped: " + log);
		return screen.ToString();
	}

	/// <summary>Runs frames until the screen shows all that is wanted (30 s at most).</summary>
	public string Until(params string[] wanted)
	{
		Stopwatch clock = Stopwatch.StartNew();
		string screen;
		while (!Array.TrueForAll(wanted, (screen = Do("frames 10")).Contains))
			Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "not on the screen: " + string.Join(", ", wanted) + "\n" + screen + log);
		return screen;
	}

	public void Dispose()
	{
		try {
			process.StandardInput.WriteLine("quit");
		} catch (IOException) {
		}
		if (!process.WaitForExit(10000))
			process.Kill();
		process.WaitForExit();
		process.Dispose();
		// No exception from the game on standard error
		lock (log)
			Assert.False(log.ToString().Contains("Exception"), "exceptions on standard error:\n" + log);
	}
}

/// <summary>
/// A stand-in server and file server (on free loopback ports) for the tests of one class, with a data folder per
/// account, and accounts that have played every tutorial step, so that a test starts at the screen it
/// is about.
/// </summary>
public class ServerFixture : IDisposable
{
	public readonly GameServer.Server Server = new GameServer.Server(GameServer.World.Load(Path.Combine(AppContext.BaseDirectory, "seed.txt")), 0);
	private readonly string root = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));

	public readonly GameServer.WebServer Web = new GameServer.WebServer(Path.Combine(AppContext.BaseDirectory, "web"), 0);
	public GameServer.World World => Server.World;

	/// <summary>The data folder (Application.persistentDataPath) of a player's account.</summary>
	public string Data(string name) => Path.Combine(root, name);

	/// <summary>A new account on the server (password "secret"), every tutorial step done, already in play
	/// today (its attendance taken). Made under the world's lock, as the server changes it.</summary>
	public GameServer.Account Ready(string id)
	{
		lock (World) {
			GameServer.Account a = World.Join(id, "secret", id + " nick");
			a.SetUser("Completion", -1L);
			a.Rest = GameServer.Msg.With(a.Rest, "PropertySet", GameServer.Msg.New<CharPropertySet>("Property",
				new[] { GameServer.Msg.New<CharProperty>("PropertyName", "ATTEND", "Tvalue", Math.Floor(GameServer.World.Now / 86400)) }));
			return a;
		}
	}

	/// <summary>A run of the player with the data folder of the account name.</summary>
	public PlayerRun Run(string name)
	{
		return new PlayerRun(Server.Port, Data(name), Web.Port);
	}

	/// <summary>The player signed in to a new ready account (changed first by prepare), on the main screen:
	/// from the platform login to the developers' login screens (FIRST, then SIGNIN); what the login
	/// shows over the main screen closed unless asked to stay.</summary>
	public PlayerRun SignIn(string id, Action<GameServer.Account> prepare = null, bool showTheDay = false)
	{
		lock (World) {
			GameServer.Account account = Ready(id);
			if (prepare != null)
				prepare(account);
		}
		PlayerRun player = Run(id);
		player.Until("sub-scene HSPLOGIN");
		player.Do("call SSHSPLogin.OnClickChangLogin", "call SSMemberLogin.OnClickMemberLogout", "call SSFirst.OnClickSignIn",
			"input UserId " + id, "input Password secret", "call SSSignIn.OnSubmitPassword");
		player.Until("scene BeginScene", "sub-scene MAIN");
		if (!showTheDay)
			PastTheDay(player);
		return player;
	}

	/// <summary>The player again on the saved account (MEMBERLOGIN), on the main screen.</summary>
	public PlayerRun Restart(string id, bool showTheDay = false)
	{
		PlayerRun player = Run(id);
		player.Until("sub-scene HSPLOGIN");
		player.Do("call SSHSPLogin.OnClickChangLogin", "call SSMemberLogin.OnClickMemberLogin");
		player.Until("scene BeginScene", "sub-scene MAIN");
		if (!showTheDay)
			PastTheDay(player);
		return player;
	}

	/// <summary>Closes what a login shows over the main screen (the notices, the attendance, a girl's new
	/// quest) as a user taps each away, until nothing more comes.</summary>
	public static void PastTheDay(PlayerRun player)
	{
		for (int quiet = 0; quiet < 3; ) {
			string screen = player.Do("frames 10");
			if (screen.Contains("popup NoticePopup"))
				player.Do("call NoticePopup.OnClickCancel");
			else if (screen.Contains("popup AttendantEventPopup"))
				player.Do("call AttendantEventPopup.OnClickOk");
			else if (screen.Contains("popup QuestPopup"))
				player.Do("call QuestPopup.OnClickOk");
			else {
				quiet++;
				continue;
			}
			quiet = 0;
		}
	}

	public void Dispose()
	{
		Server.Dispose();
		Web.Dispose();
		if (Directory.Exists(root))
			Directory.Delete(root, true);
	}
}
