// Stand-in for the Unity engine (UnityEngine): Application (paths, platform, scene loading through registered builders)
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
		static string s_pendingLevel;
		static AsyncOperation s_pendingOp;
		static LogCallback s_logCallback;
		static bool s_inLog;
		static string s_persistent, s_cache, s_data;

		static string Dir(ref string field, string leaf)
		{
			if (field == null) field = Path.Combine(Path.GetTempPath(), "game-player", leaf);
			Directory.CreateDirectory(field);
			return field;
		}

		// Where saved files and PlayerPrefs go; the player may point it elsewhere before the first use
		public static string persistentDataPath { get { return Dir(ref s_persistent, "persistent"); } set { s_persistent = value; } }
		public static string temporaryCachePath { get { return Dir(ref s_cache, "cache"); } set { s_cache = value; } }
		// The game's asset folder, as the editor's Assets: the one that holds Resources/
		public static string dataPath { get { return s_data ?? Path.GetDirectoryName(Resources.rootPath); } set { s_data = value; } }

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get; set; }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static string unityVersion { get { return "4.6.0f1"; } }

		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

		internal static void CallLog(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = s_logCallback;
			if (cb == null || s_inLog) return;
			s_inLog = true;
			try { cb(condition, stackTrace, type); }
			finally { s_inLog = false; }
		}

		// Handled at the end of the frame: OnApplicationQuit, then Engine.hasQuit
		public static void Quit() { Engine.RequestQuit(); }
		/// <summary>
		/// Does nothing here, unlike Unity, which opens the URL in the browser.
		/// </summary>
		public static void OpenURL(string url) { }
		/// <summary>
		/// Does nothing and writes no file, unlike Unity, which saves a PNG of the screen under
		/// that name.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }

		// ---- scenes ----

		// The start registers how each scene's root objects are built; the index is the order of registration
		public static void RegisterScene(string name, Action build)
		{
			int i = s_scenes.FindIndex(p => p.Key == name);
			if (i >= 0) s_scenes[i] = new KeyValuePair<string, Action>(name, build);
			else s_scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get; private set; } = -1;

		// The scene switches at the end of the frame
		public static void LoadLevel(string name) { s_pendingLevel = name; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			s_pendingLevel = name;
			s_pendingOp = new AsyncOperation();
			return s_pendingOp;
		}

		internal static void RunPendingLoad()
		{
			if (s_pendingLevel == null) return;
			string name = s_pendingLevel;
			AsyncOperation op = s_pendingOp;
			s_pendingLevel = null;
			s_pendingOp = null;
			LoadNow(name);
			if (op != null) { op.progress = 1f; op.isDone = true; }
		}

		internal static void LoadNow(string name)
		{
			int index = s_scenes.FindIndex(p => p.Key == name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in Engine.s_objects.ToArray())
			{
				if (!go.m_destroyed && go.m_dontDestroyOnLoad && go.transform.parent != null && !Kept(go.transform.parent)) go.transform.SetParent(null, true);
			}
			foreach (GameObject go in Engine.s_objects.ToArray())
			{
				if (!go.m_destroyed && go.transform.parent == null && !go.m_dontDestroyOnLoad) Engine.DestroyNow(go);
			}
			loadedLevelName = name;
			loadedLevel = index;
			Time.levelLoadTime = Time.time;
			Engine.Suspend();
			try { s_scenes[index].Value(); }
			finally { Engine.Resume(); }
		}

		static bool Kept(Transform t)
		{
			for (; t != null; t = t.parent) if (t.gameObject.m_dontDestroyOnLoad) return true;
			return false;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	// The old name of the reachability query
	public static class iPhoneSettings
	{
		public static iPhoneNetworkReachability internetReachability { get { return (iPhoneNetworkReachability)(int)Application.internetReachability; } }
	}

	public enum iPhoneNetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
}
