// Stand-in for the Unity engine (UnityEngine): Resources, loading the game's assets from the Resources/ folder
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// What a path gives (path without extension, relative to Resources.rootPath):
	//   <path>.prefab  a view: a GameObject whose components are the type names listed one a line,
	//                  their serialized fields filled as Unity's serializer would (see Serializer.Fill)
	//   <path>.txt / <path>.bytes  a TextAsset
	//   art (textures, materials, sounds, shaders, fonts, atlases) asked by type, or a file of an art kind
	//                  (.png .jpg .tga .psd .mat .shader .wav .ogg .mp3 .ttf .otf): a blank placeholder
	//   anything else  null
	public static class Resources
	{
		internal static bool s_buildingAsset;
		static string s_root;
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, GameObject> s_views = new Dictionary<string, GameObject>();
		const int ViewDepth = 3;

		static readonly string[] s_artTypes = { "Texture", "Material", "AudioClip", "Shader", "Font", "Sprite", "UIAtlas", "UIFont" };
		static readonly Dictionary<string, string> s_artFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".tga", "Texture2D" }, { ".psd", "Texture2D" },
			{ ".mat", "Material" }, { ".shader", "Shader" },
			{ ".wav", "AudioClip" }, { ".ogg", "AudioClip" }, { ".mp3", "AudioClip" },
			{ ".ttf", "Font" }, { ".otf", "Font" },
		};

		// The Resources folder; by default the first "Resources" folder found going up from the
		// current directory, then from the program's folder
		public static string rootPath
		{
			get
			{
				if (s_root == null) s_root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? Path.Combine(Directory.GetCurrentDirectory(), "Resources");
				return s_root;
			}
			set
			{
				s_root = value;
				s_cache.Clear();
				s_views.Clear();
			}
		}

		static string FindRoot(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string r = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(r)) return r;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			path = (path ?? "").Replace('\\', '/').Trim().Trim('/');
			string key = path + "|" + type.FullName;
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && cached != null) return cached;
			Object o = LoadFile(path, type);
			if (o != null) s_cache[key] = o;
			return o;
		}

		static Object LoadFile(string path, Type type)
		{
			Dictionary<string, string> files = FilesFor(path);
			string file;
			bool wantsObject = type == typeof(Object);
			if ((wantsObject || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && files.TryGetValue(".prefab", out file))
			{
				GameObject view;
				if (!s_views.TryGetValue(file, out view) || view == null) s_views[file] = view = View(path, file);
				if (type == typeof(GameObject) || wantsObject) return view;
				Component c = view.GetComponent(type);
				if (c != null) return c;
			}
			if ((wantsObject || type == typeof(TextAsset)) && (files.TryGetValue(".txt", out file) || files.TryGetValue(".bytes", out file)))
			{
				return new TextAsset(File.ReadAllBytes(file)) { name = LastPart(path) };
			}
			if (IsArt(type)) return Placeholder(type, path);
			if (wantsObject)
			{
				foreach (string ext in files.Keys)
				{
					string typeName;
					if (!s_artFiles.TryGetValue(ext, out typeName)) continue;
					Type t = typeof(Object).Assembly.GetType("UnityEngine." + typeName);
					if (t != null) return Placeholder(t, path);
				}
			}
			return null;
		}

		// The files named <path>.<ext>, by extension (names matched without regard to case)
		static Dictionary<string, string> FilesFor(string path)
		{
			var found = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string full = Path.Combine(rootPath, path);
			string dir = Path.GetDirectoryName(full), leaf = Path.GetFileName(full);
			if (string.IsNullOrEmpty(leaf) || !Directory.Exists(dir)) return found;
			foreach (string f in Directory.GetFiles(dir))
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(f), leaf, StringComparison.OrdinalIgnoreCase)) found[Path.GetExtension(f)] = f;
			}
			return found;
		}

		static string LastPart(string path)
		{
			int i = path.LastIndexOf('/');
			return i < 0 ? path : path.Substring(i + 1);
		}

		static bool IsArt(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				if (Array.IndexOf(s_artTypes, t.Name) >= 0) return true;
			}
			return false;
		}

		// A view: the root object with the listed components, fields filled to ViewDepth levels of child objects
		static GameObject View(string path, string file)
		{
			bool was = s_buildingAsset;
			s_buildingAsset = true;
			try
			{
				var go = new GameObject(LastPart(path));
				var added = new List<Component>();
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					Type t = Serializer.FindType(line);
					if (t == null || !typeof(Component).IsAssignableFrom(t))
					{
						Debug.LogWarning("The referenced script (" + line + ") on view " + path + " is missing!");
						continue;
					}
					Component c = go.AddComponent(t);
					if (c != null && !added.Contains(c)) added.Add(c);
				}
				foreach (Component c in added) Serializer.Fill(c, ViewDepth);
				return go;
			}
			finally
			{
				s_buildingAsset = was;
			}
		}

		// A blank object of the asked kind (a component kind is carried by a view object)
		static Object Placeholder(Type type, string path)
		{
			if (type.IsAbstract) return null;
			string name = LastPart(path);
			if (typeof(Component).IsAssignableFrom(type))
			{
				bool was = s_buildingAsset;
				s_buildingAsset = true;
				try
				{
					var go = new GameObject(name);
					Component c = go.AddComponent(type);
					if (c != null) Serializer.Fill(c, ViewDepth);
					return c;
				}
				finally
				{
					s_buildingAsset = was;
				}
			}
			Object o = null;
			if (type.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(type);
			else
			{
				foreach (var ctor in type.GetConstructors())
				{
					var ps = ctor.GetParameters();
					var args = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++) args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
					try { o = (Object)ctor.Invoke(args); break; }
					catch (Exception) { }
				}
			}
			if (o != null) o.name = name;
			return o;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		// Every asset in the folder and below
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = (path ?? "").Replace('\\', '/').Trim().Trim('/');
			string dir = Path.Combine(rootPath, path);
			var list = new List<Object>();
			if (!Directory.Exists(dir)) return list.ToArray();
			var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
			files.Sort(StringComparer.Ordinal);
			foreach (string f in files)
			{
				string rel = Path.GetRelativePath(rootPath, f).Replace('\\', '/');
				rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
				if (!seen.Add(rel)) continue;
				Object o = Load(rel, systemTypeInstance);
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}
}
