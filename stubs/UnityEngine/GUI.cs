// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent); nothing is shown and no control is ever pressed
using System;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; } = new GUIStyleState();
		public GUIStyleState hover { get; } = new GUIStyleState();
		public GUIStyleState onHover { get; } = new GUIStyleState();
		public RectOffset padding { get; } = new RectOffset();
		public int fontSize { get; set; }
	}

	public class GUIContent
	{
		public string text { get; set; } = "";
		public GUIContent(string text) { this.text = text; }
	}

	/// The camera's layer for GUI textures and texts.
	public sealed class GUILayer : Behaviour { }

	/// Controls draw nothing; buttons answer "not pressed", sliders give back the value they were given.
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text) { }
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static float HorizontalSlider(float value, float leftValue, float rightValue) { return value; }
	}
}
