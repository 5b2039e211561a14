// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent); nothing is drawn:
// the texts of the last OnGUI pass (labels, boxes, buttons' captions) are kept for the start's screen, and a button
// answers "pressed" in the pass after the start pressed its caption
using System;
using System.Collections.Generic;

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

	/// Controls draw nothing; a button answers "pressed" once after Press(its caption), sliders give back the value they were given.
	public static class GUI
	{
		static List<string> s_drawing = new List<string>();
		static string s_pressed;

		/// The texts the last OnGUI pass showed, in order (a button's caption in brackets).
		public static IList<string> shown { get; private set; } = new List<string>();

		/// A tap on the button with this caption, answered in the next OnGUI pass.
		public static void Press(string caption) { s_pressed = caption; }

		internal static void BeginPass() { s_drawing = new List<string>(); }
		internal static void EndPass()
		{
			shown = s_drawing;
			s_pressed = null;
		}
		internal static void Show(string text)
		{
			if (!string.IsNullOrEmpty(text)) s_drawing.Add(text);
		}

		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text) { Show(text); }
		public static void Box(Rect position, string text) { Show(text); }
		public static bool Button(Rect position, string text)
		{
			Show("[" + text + "]");
			if (s_pressed != text) return false;
			s_pressed = null;
			return true;
		}
	}

	public static class GUILayout
	{
		public static void Label(string text) { GUI.Show(text); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue) { return value; }
	}
}
