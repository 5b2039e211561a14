using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

/// <summary>
/// The jobs of the start (player/), each as a new user does them: the player program against the
/// stand-in server (here on a free loopback port), driven by its typed commands, read from the
/// screen it prints.
/// </summary>
public class PlayerTests : IDisposable
{
	private readonly GameServer.Server server = new GameServer.Server(GameServer.World.Load(Path.Combine(AppContext.BaseDirectory, "seed.txt")), 0);
	/// <summary>The money of a new account (stubs/GameServer/seed.txt) as the main screen shows it.</summary>
	private static readonly string Coins = "creditLabel: " + 10000.ToString("N0");
	private readonly string data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		server.Dispose();
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}

	/// <summary>One run of the player, with the saved data of this test.</summary>
	private sealed class Player : IDisposable
	{
		private readonly Process process;
		private readonly StringBuilder log = new StringBuilder();

		public Player(int port, string data)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet") {
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--server", "127.0.0.1:" + port, "--data", data })
				info.ArgumentList.Add(a);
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
				Assert.DoesNotContain("Exception", log.ToString());
		}
	}

	[Fact]
	public void StartsOnTheEntryScreen()
	{
		using (Player player = new Player(server.Port, data)) {
			string screen = player.Until("sub-scene FIRST");
			Assert.Contains("scene Entry", screen);
			Assert.Contains("joinInBtnLabel: new user", screen);
			Assert.Contains("signInBtnLabel: login", screen);
		}
	}

	[Fact]
	public void JoinsInThenSignsInAgainWithTheSavedAccount()
	{
		using (Player player = new Player(server.Port, data)) {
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
		using (Player player = new Player(server.Port, data)) {
			// The entry screen goes on to the saved account.
			Assert.Contains("loginBtnLabel: racer1", player.Until("sub-scene MEMBERLOGIN"));
			player.Do("call SSMemberLogin.OnClickMemberLogin");
			Assert.Contains(Coins, player.Until("scene BeginScene", "sub-scene MAIN"));
		}
	}
}
