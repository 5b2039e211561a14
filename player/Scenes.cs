// The scenes the game loads by name, built as the engine builds them from the scene files: each
// object is a copy of its view in Resources/ (its components, their serialized fields filled)
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	public static class Scenes
	{
		/// <summary>The scene the game starts in.</summary>
		public const string First = "Entry";

		public static void Register()
		{
			Application.RegisterScene("Entry", Entry);
			Application.RegisterScene(SceneLoader.DUMMY_SCENE, Dummy);
			// Test scenes the editor opens by name
			Application.RegisterScene("CarTest", CarTest);
			Application.RegisterScene("GirlImageBuilderTest", GirlImageBuilderTest);
			Application.RegisterScene("BeginScene", BeginScene);
			Application.RegisterScene("Battle", Battle);
		}

		/// <summary>A copy of the view at path, named name, under parent (a root object when null).</summary>
		static GameObject Add(string view, string name, GameObject parent)
		{
			GameObject asset = Resources.Load(view, typeof(GameObject)) as GameObject;
			if (asset == null)
				Debug.LogError("no view Resources/" + view + ".prefab");
			GameObject go = asset != null ? (GameObject)Object.Instantiate(asset) : new GameObject();
			go.name = name;
			if (parent != null)
				go.transform.SetParent(parent.transform, false);
			return go;
		}

		static void Entry()
		{
			// GameManager keeps its object over scene loads, and with it the session and the game's data.
			GameObject manager = Add("Scenes/Entry/GameManager", "GameManager", null);
			Add("Scenes/Entry/Session", "Session", manager);
			// Saved set in the scene: the session goes on to the login once the data patch is in,
			// also for the account screens (JOININ, SIGNIN, MEMBERLOGIN) that skip the platform's
			// login (GameData.LoginStart, which sets it too).
			Add("Scenes/Entry/GameData", "GameData", manager).GetComponent<GameData>().bLoginChecker = true;
			Add("Scenes/Entry/ResourceManager", "ResourceManager", null);
			Add("Prefabs/UI/LoadingDialog", "LoadingDialog", null);
			Add("Prefabs/Popup/PopupManager", "PopupManager", null);
			// EntrySceneUIManager finds each sub-scene by the name of its ENTRY_SUB_SCENES value.
			GameObject ui = Add("Scenes/Entry/UI_entryScene", "UI_entryScene", null);
			for (int i = 0; Enum.IsDefined(typeof(ENTRY_SUB_SCENES), i); i++)
			{
				string name = ((ENTRY_SUB_SCENES)i).ToString();
				if (name != "COUNT" && name != "MAX")
					Add("Scenes/Entry/" + name, name, ui);
			}
		}

		/// <summary>Shows the loading dialog, then loads SceneLoader.newScene.</summary>
		static void Dummy()
		{
			Add("Prefabs/UI/LoadingDialog", "LoadingDialog", null);
			Add("Scenes/Dummy/Dummy", "Dummy", null);
		}

		/// <summary>The car tools: the car test screen with its garage car, the car spec values, the log camera, the frame counter.</summary>
		static void CarTest()
		{
			Add("Scenes/CarTest/CarTestSceneControll", "CarTestSceneControll", null);
			Add("Scenes/CarTest/CarSpecTester", "CarSpecTester", null);
			Add("Scenes/CarTest/DebugCamera", "DebugCamera", null);
			Add("Prefabs/UI/FPSDisplay", "FPSDisplay", null);
		}

		/// <summary>A girl's picture built from her model.</summary>
		static void GirlImageBuilderTest()
		{
			Add("Scenes/GirlImageBuilderTest/GirlImageBuilderTEST", "GirlImageBuilderTEST", null);
		}

		static void BeginScene()
		{
			Add("Scenes/BeginScene/Camera", "Camera", null);
			Add("Scenes/BeginScene/EffectManager", "EffectManager", null);
			Add("Scenes/BeginScene/MainScene3DObjects", "MainScene3DObjects", null);
			Add("Scenes/BeginScene/UI3DMap", "UI3DMap", null);
			Add("Scenes/BeginScene/TrackMinimapRenderer", "TrackMinimapRenderer", null);
			// The music, found by name (GameObject.Find("InstanceOf_SingletonAudio"))
			Add("Scenes/BeginScene/InstanceOf_SingletonAudio", "InstanceOf_SingletonAudio", null);
			// Loads its sub-scenes, popup manager and loading dialog from Prefabs/
			Add("Scenes/BeginScene/UI_mainScene", "UI_mainScene", null);
		}

		static void Battle()
		{
			Add("Prefabs/UI/LoadingDialog", "LoadingDialog", null);
			Add("Prefabs/Popup/PopupManager", "PopupManager", null);
			Add("Prefabs/UI/ScriptManager", "ScriptManager", null);
			Add("Scenes/Battle/EffectManager", "EffectManager", null);
			Add("Scenes/Battle/FPSDisplay", "FPSDisplay", null);
			Add("Scenes/Battle/DirectionalLight", "Directional light", null);
			Add("Scenes/Battle/LightSourceManager", "LightSourceManager", null);
			Add("Scenes/Battle/BattleManager", "BattleManager", null);
			Add("Scenes/Battle/UI_battleScene", "UI_battleScene", null);
		}
	}
}
