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
	private readonly string data = Path.Combine(Path.GetTempPath(), "gamedata-test-" + Guid.NewGuid().ToString("N"));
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
		Engine.Frames(1);
		Assert.Null(gameData.GetCarType(101));

		S_Cars table = S_Cars.CreateBuilder()
			.AddCar(S_Car.CreateBuilder().SetId(101).SetField("Name", "car_coupe").SetField("Grade", 1).Build())
			.AddCar(S_Car.CreateBuilder().SetId(102).SetField("Name", "car_roadster").SetField("Grade", 2).Build())
			.Build();
		byte[] bytes = table.ToByteArray();

		// The session waits for the patch; the server then sends the file in two chunks.
		session.curState = Session.SN_State.DataUpdating;
		gameData.StartLoading();
		SessionEventHandler handler = session.dispatch;
		handler.OnDispatch(MsgStartData.CreateBuilder().SetField("Name", "S_Cars").SetField("Size", bytes.Length).Build());
		int half = bytes.Length / 2;
		handler.OnDispatch(MsgData.CreateBuilder().SetField("Name", "S_Cars").SetField("Data", ByteString.CopyFrom(bytes, 0, half)).Build());
		handler.OnDispatch(MsgData.CreateBuilder().SetField("Name", "S_Cars").SetField("Data", ByteString.CopyFrom(bytes, half, bytes.Length - half)).Build());
		handler.OnDispatch(MsgEndData.CreateBuilder().SetField("Name", "S_Cars").Build());
		Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(data, "S_Cars.pb")));

		handler.OnDispatch(MsgDataPatchEnd.CreateBuilder().SetField("Result", (int)Result.E_SUCCESS).Build());
		Engine.Frames(2);

		Assert.Equal(Session.SN_State.DataReady, session.curState);
		Assert.True(gameData.IsLoaded);
		Assert.Same(gameData, GameData.Instance);
		Assert.Equal("car_roadster", GameData.Instance.GetCarType(102).Name);
		Assert.Equal(2, GameData.Instance.GetCarType(102).Grade);
		Assert.Equal(2, GameData.Instance.GetCarCount());
		Assert.Null(GameData.Instance.GetCarType(103));
	}
}
