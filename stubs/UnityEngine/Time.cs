// Stand-in for the Unity engine (UnityEngine): Time, advanced by Engine.Frame by a fixed step
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static float s_timeScale = 1f;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// smoothDeltaTime is simply deltaTime in this stub, unlike Unity, which smooths it over
		/// recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0f, value); } }

		internal static float levelLoadTime;
	}
}
