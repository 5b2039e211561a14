// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a file under Application.persistentDataPath
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// File: one "key<TAB>kind<TAB>value" line per entry (kind i, f or s; tabs, newlines and backslashes escaped)
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_file;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (s_values == null || s_file != file) Read(file);
				return s_values;
			}
		}

		static void Read(string file)
		{
			s_file = file;
			s_values = new Dictionary<string, object>();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[0]), v = Unescape(p[2]);
				switch (p[1])
				{
					case "i": s_values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
					case "f": s_values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
					default: s_values[key] = v; break;
				}
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// In this stub, each set writes the whole file at once, and so do DeleteKey and
			// DeleteAll. Unity keeps changes in memory until Save is called or the application
			// quits.
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			Dictionary<string, object> values = Values;
			var sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in values)
			{
				string kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string v = p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				sb.Append(Escape(p.Key)).Append('\t').Append(kind).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(s_file, sb.ToString(), new UTF8Encoding(false));
		}
	}
}
