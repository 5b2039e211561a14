using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The stand-in server (stubs/GameServer) on a free loopback port, reached through
/// ServerInfo.hostName/port by the game's own Session and PBConn: connection and key exchange, the
/// data patch, time sync, then a join-in as SSJoinIn sends it. The checks read the game's state.
/// </summary>
// The engine stand-in's objects, Session.Instance and the settings are global: the tests that run the
// engine in this process share the collection "Engine" and run one at a time; the player's tests run
// beside them, each player in a process of its own.
[Collection("Engine")]
public class ServerTests
{
	/// <summary>Runs engine frames until the condition holds.</summary>
	private static void RunUntil(Func<bool> done, string what)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while (!done()) {
			Assert.True(sw.Elapsed < TimeSpan.FromSeconds(30), "no " + what + ", last state " + Session.lastState);
			Engine.Frame();
			Thread.Sleep(1);
		}
	}

	/// <summary>A component whose object and component fields get objects of their own, as its view would give.</summary>
	private static T WithView<T>() where T : MonoBehaviour
	{
		T c = new GameObject(typeof(T).Name).AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
			GameObject child = null;
			if (f.FieldType == typeof(GameObject))
				f.SetValue(c, child = new GameObject(f.Name));
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(c, (child = new GameObject(f.Name)).AddComponent(f.FieldType));
			if (child != null)
				child.transform.SetParent(c.transform, false);
		}
		return c;
	}

	[Fact]
	public void ConnectPatchSyncTimeAndJoinIn()
	{
		string dataPath = Application.persistentDataPath;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "server-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		using (GameServer.Server server = new GameServer.Server(GameServer.World.Load(Path.Combine(AppContext.BaseDirectory, "seed.txt")), 0)) {
			ServerInfo.hostName = "127.0.0.1";
			ServerInfo.port = server.Port;

			LoadingDialog dialog = WithView<LoadingDialog>();
			GameData data = new GameObject("GameData").AddComponent<GameData>();
			data.bLoginChecker = true;
			Session session = new GameObject("Session").AddComponent<Session>();
			// Kept over the Entry scene load the session asks for while it waits for an account.
			foreach (Component c in new Component[] { dialog, data, session })
				UnityEngine.Object.DontDestroyOnLoad(c.gameObject);
			try {
				Engine.Frame();
				session.StartNetwork();

				RunUntil(() => session.curState == Session.SN_State.AuthProcessing, "connection, patch and time sync");
				Assert.Equal(server.Port, session.port);
				Assert.True(data.IsLoaded);
				Assert.True(File.Exists(XMLDataLoader.GetFileName("S_Cars.pb")));
				Assert.Equal("Roadster", data.GetCarType(10002).Name);
				Assert.True(data.timeSyncReceived);
				Assert.InRange(session.GetServerTime() - Session.GetSystemTime(), -5.0, 5.0);

				session._pre.Send(MsgJoinInReq.CreateBuilder()
					.SetAccountid("racer1")
					.SetUsername("Racer One")
					.SetPasswd("secret")
					.SetClientId(session.GetClientId())
					.Build());
				RunUntil(() => session.authUser == "racer1", "join-in answer");
				Assert.Equal("racer1", PlayerPrefs.GetString("AuthUser"));
				Assert.NotEmpty(PlayerPrefs.GetString("AuthString"));
			} finally {
				UnityEngine.Object.DestroyImmediate(session.gameObject);
				UnityEngine.Object.DestroyImmediate(data.gameObject);
				UnityEngine.Object.DestroyImmediate(dialog.gameObject);
				Directory.Delete(Application.persistentDataPath, true);
				Application.persistentDataPath = dataPath;
			}
		}
	}
}
