// Typed commands that stand in for the player's taps and the screen he looks at
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>
	/// Each command is a single line, and its first word picks the case in Run. Frames and Screen
	/// are public, so they can also be called on their own.
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// Printed for any first word Run does not know; it is the only listing of the commands the
		/// player accepts.
		/// </summary>
		public const string Help =
			"frames N           run N frames (Engine.frameTime seconds each, paced to the clock)\n" +
			"call Type.Method [#N] [ARG ...]\n" +
			"                   call the method on the active component of that type, as a button's EventDelegate does;\n" +
			"                   #N takes the N-th active one (from 0); ARGs are the method's parameters (a GameObject or\n" +
			"                   component: the active object of that name or path, or the one above it with the component;\n" +
			"                   the last takes the rest of the line);\n" +
			"                   with a method that takes none, ARG picks the component by its object's name or path\n" +
			"input NAME TEXT    set the text of the UIInput (or the value of the UISlider) on the active object NAME (a name or a path)\n" +
			"gui CAPTION        tap the button of the immediate-mode GUI (OnGUI) with that caption, in the next frame\n" +
			"touch N            N fingers held and moving on the screen (the first holds the mouse button); touch 0 lifts them\n" +
			"scene NAME         load the scene NAME, as the editor opens a scene (objects kept over loads stay)\n" +
			"screen             print the scene, sub-scenes, open popups, the input with the focus, the text of active labels, the value of active sliders,\n" +
			"                   the clip of each sound playing and the texts of the last OnGUI pass\n" +
			"quit";

		/// <summary>
		/// Looked up once by reflection because the method is not public. Screen invokes it with
		/// the current sub-scene's sceneType to get the name it prints.
		/// </summary>
		static readonly MethodInfo s_subSceneName = typeof(SubSceneUIManager).GetMethod("GetSubSceneNameString", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>Runs one command line; false once the player is to stop.</summary>
		public static bool Run(string line, TextWriter output)
		{
			// Splits only at the first space, so words[1] keeps every later space for commands
			// like input and call. An all-blank line gives no words and falls to the empty case.
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length > 1 ? words[1] : "";
			switch (words.Length == 0 ? "" : words[0])
			{
				case "":
					break;
				case "frames":
					int count;
					// A missing or non-numeric count runs one frame, while 0 or a negative count
					// runs none.
					if (!int.TryParse(rest, out count))
						count = 1;
					Frames(count);
					break;
				case "call":
					Call(rest, output);
					break;
				case "input":
					// Only the first space separates the name from the value, so the text may hold
					// spaces. GameObject.Find sees only active objects, so a hidden input is
					// reported as missing.
					string[] parts = rest.Split(' ', 2);
					GameObject target = GameObject.Find(parts[0]);
					UIInput field = target == null ? null : target.GetComponent<UIInput>();
					UISlider slider = target == null ? null : target.GetComponent<UISlider>();
					// A UIInput takes precedence over a UISlider on the same object. With no text
					// after the name, an input is cleared, while a slider is left as it is and
					// reported.
					if (field != null)
						field.value = parts.Length > 1 ? parts[1] : "";
					else if (slider != null && parts.Length > 1)
						slider.value = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
					else
						output.WriteLine("no active input " + parts[0]);
					break;
				case "gui":
					GUI.Press(rest);
					break;
				case "touch":
					int fingers;
					// Text that is not a number leaves fingers at 0, which lifts all fingers just
					// like touch 0. A negative count also gives an empty touch array.
					int.TryParse(rest, out fingers);
					// Each touch carries only its phase, and every other field keeps its default.
					Input.SetTouches(new Touch[Math.Max(fingers, 0)].Select(t => new Touch { phase = TouchPhase.Moved }).ToArray());
					// The mouse button is held while any finger is down, so mouse-driven code sees
					// a press.
					Input.SetMouseButton(0, fingers > 0);
					break;
				case "scene":
					Application.LoadLevel(rest);
					break;
				case "screen":
					Screen(output);
					break;
				case "quit":
					Application.Quit();
					// One more frame runs after the quit request before the caller is told to
					// stop.
					Engine.Frame();
					return false;
				default:
					output.WriteLine(Help);
					break;
			}
			// A frame run by this command may itself have quit the game, so the result comes from
			// Engine.hasQuit rather than from the command.
			return !Engine.hasQuit;
		}

		/// <summary>Runs frames at the pace of the game's clock, so that the server's answers arrive in game time.</summary>
		public static void Frames(int count)
		{
			Stopwatch clock = Stopwatch.StartNew();
			// Stops early once a frame has quit the game.
			for (int i = 0; i < count && !Engine.hasQuit; i++)
			{
				Engine.Frame();
				// Each deadline counts from the start, (i + 1) frames in, so a late frame is made
				// up by skipping the sleep instead of shifting every later frame. With a frameTime
				// of 0.02, frame 3 ends no earlier than 60 ms after the start.
				int wait = (int)((i + 1) * Engine.frameTime * 1000f - clock.ElapsedMilliseconds);
				if (wait > 0)
					Thread.Sleep(wait);
			}
		}

		/// <summary>Type.Method [#N] [ARG ...]: the handler a button's EventDelegate names, on an active and enabled component of the type.</summary>
		static void Call(string line, TextWriter output)
		{
			string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string name = words.Length > 0 ? words[0] : "";
			string rest = words.Length > 1 ? words[1].Trim() : "";
			int dot = name.LastIndexOf('.');
			// The type is looked up only in the assembly that holds SubScene, by the full name
			// before the last dot. A name with no dot, or with a leading dot, leaves type null, so
			// no component is found.
			Type type = dot > 0 ? typeof(SubScene).Assembly.GetType(name.Substring(0, dot)) : null;
			string methodName = name.Substring(dot + 1);
			List<MonoBehaviour> active = new List<MonoBehaviour>();
			if (type != null)
			{
				// FindObjectsOfType returns components on active objects only, and the enabled
				// check also drops disabled behaviours. The order of this list decides what #N
				// picks.
				foreach (Object o in Object.FindObjectsOfType(type))
				{
					if (o is MonoBehaviour mb && mb.enabled)
						active.Add(mb);
				}
			}
			int index = 0;
			// #N is read before the arguments, so the first argument of a call cannot begin with
			// #.
			if (rest.StartsWith("#"))
			{
				string[] pick = rest.Split(' ', 2);
				index = int.Parse(pick[0].Substring(1));
				rest = pick.Length > 1 ? pick[1].Trim() : "";
			}
			MethodInfo method = null;
			// A method with parameters is searched for only when arguments remain. The search goes
			// from the type up through its base types and stops at the first type that declares a
			// match; within one type, the last matching overload wins.
			for (Type t = type; t != null && method == null && rest.Length > 0; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// An interface's method the type implements explicitly is named "Interface.Method"
					if ((m.Name == methodName || m.Name.EndsWith("." + methodName)) && m.GetParameters().Length > 0)
						method = m;
				}
			}
			// An #N beyond the count leaves no target.
			MonoBehaviour target = index < active.Count ? active[index] : null;
			// When no parameterized method applies, the leftover text names the component by its
			// object's name or by the end of its path after a slash, so Panel/Ok matches
			// Root/Panel/Ok. This replaces the #N pick.
			if (method == null && rest.Length > 0)
				target = active.Find(mb => mb.name == rest || PathOf(mb.transform).EndsWith("/" + rest));
			if (target == null)
			{
				output.WriteLine("no active " + (dot > 0 ? name.Substring(0, dot) : name) + (rest.Length > 0 ? " " + rest : ""));
				return;
			}
			try
			{
				// A method with no parameters is run through EventDelegate, the same way a button
				// runs its handler.
				if (method == null)
					new EventDelegate(target, methodName).Execute();
				else
				{
					ParameterInfo[] ps = method.GetParameters();
					// Splitting into at most ps.Length pieces lets the last parameter take the
					// rest of the line. Parameters beyond the given words get their declared
					// default value.
					string[] args = rest.Split(' ', ps.Length, StringSplitOptions.RemoveEmptyEntries);
					object[] values = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						values[i] = i < args.Length ? Value(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
					method.Invoke(target, values);
				}
			}
			catch (TargetInvocationException e)
			{
				// Logs the handler's own exception instead of the reflection wrapper around it.
				UnityEngine.Debug.LogException(e.InnerException);
			}
		}

		/// <summary>A parameter's value from its text: an object by name or path, a number, a flag, an enum member or a text.</summary>
		static object Value(string text, Type type)
		{
			// Only active objects can be found. For a GameObject parameter, the found object, or
			// null, is returned as it is.
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = GameObject.Find(text);
				if (go == null || type == typeof(GameObject))
					return go;
				// A part of a cell (a button on it) stands for the cell's component above it
				Transform t = go.transform;
				// Walks up from the named object, itself included, to the nearest object carrying
				// the component, giving null if the root is passed without a match.
				while (t != null && t.gameObject.GetComponent(type) == null)
					t = t.parent;
				return t == null ? null : t.gameObject.GetComponent(type);
			}
			// Enum members match regardless of case. Everything else goes through
			// Convert.ChangeType with the invariant culture, so 1.5 and true parse the same on any
			// locale.
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>What the screen shows, a line each, closed by "end".</summary>
		public static void Screen(TextWriter output)
		{
			// The kinds of line always come in this order, and the closing end line tells a reader
			// that the listing is complete.
			output.WriteLine("scene " + Application.loadedLevelName);
			foreach (Object o in Object.FindObjectsOfType(typeof(SubSceneUIManager)))
			{
				// Only managers with a current sub-scene produce a line.
				SubScene current = ((SubSceneUIManager)o).CurrentScene;
				if (current != null)
					output.WriteLine("sub-scene " + s_subSceneName.Invoke(o, new object[] { current.sceneType }));
			}
			PopupManager popups = PopupManager.GetInstance();
			if (popups != null)
			{
				// Null entries are skipped, and each popup is named by its class.
				foreach (Popup p in popups.GetPopupList())
				{
					if (p != null)
						output.WriteLine("popup " + p.GetType().Name);
				}
			}
			if (UIInput.selection != null)
				output.WriteLine("focus " + PathOf(UIInput.selection.transform));
			foreach (Object o in Object.FindObjectsOfType(typeof(UILabel)))
			{
				UILabel label = (UILabel)o;
				// Empty and disabled labels are left out, and labels on inactive objects are not
				// found at all.
				if (label.enabled && label.text.Length > 0)
					output.WriteLine("label " + PathOf(label.transform) + ": " + label.text);
			}
			foreach (Object o in Object.FindObjectsOfType(typeof(UISlider)))
				output.WriteLine("slider " + PathOf(((UISlider)o).transform) + ": " + ((UISlider)o).value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			foreach (Object o in Object.FindObjectsOfType(typeof(AudioSource)))
			{
				// The volume is printed with at most two decimals, so 0.5 prints as 0.5 and 1
				// prints as 1.
				if (((AudioSource)o).isPlaying && ((AudioSource)o).clip != null)
					output.WriteLine("sound " + PathOf(((AudioSource)o).transform) + ": " + ((AudioSource)o).clip.name + " " + ((AudioSource)o).volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			}
			foreach (string text in GUI.shown)
				output.WriteLine("gui " + text);
			output.WriteLine("end");
		}

		static string PathOf(Transform t)
		{
			// Builds the path from the root down by recursion, for example Root/Panel/Ok, which is
			// the form the path matching in Call expects.
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}
	}
}
