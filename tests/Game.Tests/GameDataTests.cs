/*
 * Checks that static table data sent by the server in chunks lands in a file, loads into GameData
 * when the data patch ends, and answers lookups. The constructor points
 * Application.persistentDataPath at a new temp folder, and Dispose destroys both GameObjects,
 * restores the path and deletes the folder, so each test starts with no table file. The Engine
 * collection stops these tests running in parallel with others that share the engine.
 */
using System;
using System.IO;
using Google.ProtocolBuffers;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's static data: a table file written the way SessionEventHandler writes a finished
/// download, loaded by GameData when the session's data patch ends, then looked up as the
/// screens do.
/// </summary>
[Collection("Engine")]
public class GameDataTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own folder name.
	/// </summary>
	private readonly string data = Path.Combine(Path.GetTempPath(), "gamedata-test-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Saved before the constructor replaces it, so Dispose can restore it for later tests.
	/// </summary>
	private readonly string dataPath = Application.persistentDataPath;
	private readonly GameObject sessionObject = new GameObject("Session");
	private readonly GameObject gameDataObject = new GameObject("GameData");

	public GameDataTests()
	{
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
	}

	public void Dispose()
	{
		UnityEngine.Object.DestroyImmediate(gameDataObject);
		UnityEngine.Object.DestroyImmediate(sessionObject);
		Application.persistentDataPath = dataPath;
		Directory.Delete(data, true);
	}

	[Fact]
	public void PatchedTableAnswersCarLookUp()
	{
		Session session = sessionObject.AddComponent<Session>();
		GameData gameData = gameDataObject.AddComponent<GameData>();
		// A frame runs the components before any table is loaded, so the lookup must come back
		// null.
		Engine.Frame();
		Assert.Null(gameData.GetCarType(101));

		S_Cars table = GameServer.Msg.New<S_Cars>("CarList", new[] {
			GameServer.Msg.New<S_Car>("Id", 101, "Name", "car_coupe", "Grade", 1),
			GameServer.Msg.New<S_Car>("Id", 102, "Name", "car_roadster", "Grade", 2) });
		byte[] bytes = table.ToByteArray();

		// The session waits for the patch; the server then sends the file in two chunks.
		session.curState = Session.SN_State.DataUpdating;
		gameData.StartLoading();
		SessionEventHandler handler = session.dispatch;
		handler.OnDispatch(GameServer.Msg.New<MsgStartData>("Name", "S_Cars", "Size", bytes.Length));
		// For an odd length such as 7, half is 3 and the second chunk is 7 - 3 = 4, so no byte is
		// lost.
		int half = bytes.Length / 2;
		handler.OnDispatch(GameServer.Msg.New<MsgData>("Name", "S_Cars", "Data", ByteString.CopyFrom(bytes, 0, half)));
		handler.OnDispatch(GameServer.Msg.New<MsgData>("Name", "S_Cars", "Data", ByteString.CopyFrom(bytes, half, bytes.Length - half)));
		handler.OnDispatch(GameServer.Msg.New<MsgEndData>("Name", "S_Cars"));
		// This only matches if both chunks were written in the order they were sent.
		Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(data, "S_Cars.pb")));

		handler.OnDispatch(GameServer.Msg.New<MsgDataPatchEnd>("Result", (int)Result.E_SUCCESS));
		for (int i = 0; i < 2; i++)
			Engine.Frame();

		Assert.Equal(Session.SN_State.DataReady, session.curState);
		Assert.True(gameData.IsLoaded);
		Assert.Same(gameData, GameData.Instance);
		Assert.Equal("car_roadster", GameData.Instance.GetCarType(102).Name);
		Assert.Equal(2, GameData.Instance.GetCarType(102).Grade);
		Assert.Equal(2, GameData.Instance.GetCarCount());
		Assert.Null(GameData.Instance.GetCarType(103));
	}

	[Fact]
	public void CarTakesTheEffectsOfAnother()
	{
		GameData gameData = gameDataObject.AddComponent<GameData>();
		CarInfo from = GameServer.Msg.New<CarInfo>("Carid", 1, "CarEffectList", new[] {
			GameServer.Msg.New<CarEffect>("EId", 7), GameServer.Msg.New<CarEffect>("EId", 8) });
		CarInfo to = GameServer.Msg.New<CarInfo>("Carid", 2, "CarEffectList", new[] { GameServer.Msg.New<CarEffect>("EId", 3) });

		// The result keeps the target's Carid, 2, but takes the source's effects 7 and 8 in place
		// of its own 3.
		CarInfo applied = gameData.ApplyCarEffect(from, to);
		Assert.Equal(2, applied.Carid);
		Assert.Equal(new[] { 7, 8 }, System.Linq.Enumerable.Select(applied.CarEffectList, e => e.EId));
	}
}
