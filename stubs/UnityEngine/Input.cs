// Stand-in for the Unity engine (UnityEngine): Input, holding what the player sets; Touch, KeyCode
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Input state is set by the player through the Set* methods; "down"/"up" states last one frame
	// (Engine.Frame clears them at the end of the frame).
	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		static readonly bool[] s_mouseHeld = new bool[3], s_mouseDown = new bool[3];
		static Touch[] s_touches = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetMouseButton(int button) { return s_mouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return s_mouseDown[button]; }
		// The player moves no axis (a phone has no mouse wheel or stick): each reads 0, as at rest.
		public static float GetAxis(string axisName) { return 0f; }

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) { if (s_held.Add(key)) s_down.Add(key); }
			else if (s_held.Remove(key)) s_up.Add(key);
		}
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !s_mouseHeld[button]) s_mouseDown[button] = true;
			s_mouseHeld[button] = pressed;
		}
		public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			for (int i = 0; i < 3; i++) s_mouseDown[i] = false;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began = 0, Moved = 1 }

	public enum DeviceOrientation { LandscapeLeft = 3, LandscapeRight = 4 }

	public enum KeyCode
	{
		Space = 32, Escape = 27,
		A = 97, D = 100, S = 115, W = 119,
		RightArrow = 275, LeftArrow = 276
	}
}
