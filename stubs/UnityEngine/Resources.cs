// Stand-in for the Unity engine (UnityEngine): Resources, loading the game's assets from the Resources/ folder
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// What a path gives (path without extension, relative to Resources.rootPath):
	//   <path>.prefab  a view: a GameObject built from the lines of the file (see "A view" below),
	//                  the serialized fields of its components filled as Unity's serializer would
	//   <path>.txt / <path>.bytes  a TextAsset
	//   <path>.asset   a ScriptableObject: the type's name on the first line, then "member = value" lines
	//                  as in a view
	//   art (textures, materials, sounds, shaders, fonts, atlases) asked by type, or a file of an art kind
	//                  (.png .jpg .tga .psd .mat .shader .wav .ogg .mp3 .ttf .otf): a blank placeholder
	//   anything else  null
	//
	// A view: plain text, one line each, "#" starts a comment. What a prefab holds that the code reads:
	//   Type                      a component of the root object
	//   path: Type Type ...       components of the object at path (child names joined by "/"; the
	//                             object is made where nothing else makes it); the word "inactive"
	//                             among them: the object starts inactive
	//   [path/]field[N]           the array or list field holds N elements
	//   [path/]member = value     a value set in the prefab on the field of a component of the object at
	//                             path (the root without one); member is a field, "field.sub" in a
	//                             serializable class, "field[i]" an element (on an engine component
	//                             a property too: an AudioSource's clip, loop). A plain value is a number,
	//                             true/false, an enum member's name or a text; for a GameObject or
	//                             Component field it is the path of another view (a prefab asset the
	//                             code instantiates), or "./path" the object at that path in this view
	//                             (made where missing); "null" keeps a reference (or an element) unset
	// Everything else is filled as Unity's serializer would: a text an empty one, an array or list an
	// empty one (its elements filled where it has N), a serializable class a new instance, and a
	// GameObject or Component reference the child object named after the field ("field[i]" for an
	// element; the one the view lists at that path or further down, "a/b/field", or a new one)
	// carrying that component (a field of an abstract kind: the component the view puts there),
	// filled the same way to ViewDepth levels below the root (deeper where the view lists the child);
	// a renderer gets a blank material, a mesh filter a blank mesh with the extent of a unit box.
	public static class Resources
	{
		internal static bool s_buildingAsset;
		static string s_root;
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, GameObject> s_views = new Dictionary<string, GameObject>();
		const int ViewDepth = 3;

		static readonly string[] s_artTypes = { "Texture", "Material", "AudioClip", "Shader", "Font", "Sprite", "UIAtlas", "UIFont" };
		internal static readonly Dictionary<string, string> s_artFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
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
			if ((wantsObject || typeof(ScriptableObject).IsAssignableFrom(type)) && files.TryGetValue(".asset", out file))
			{
				ScriptableObject asset = null;
				var spec = new Serializer.ViewSpec(path, null);
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					int eq = line.IndexOf('=');
					if (line.Length == 0 || line.StartsWith("#")) continue;
					if (asset == null) asset = ScriptableObject.CreateInstance(Serializer.FindType(line));
					else if (eq > 0) spec.Set(asset, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
				}
				if (asset != null) asset.name = LastPart(path);
				return asset;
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

		// A view: the root object, the listed objects and components, their values, the rest filled
		static GameObject View(string path, string file)
		{
			bool was = s_buildingAsset;
			s_buildingAsset = true;
			try
			{
				var spec = new Serializer.ViewSpec(path, new GameObject(LastPart(path)));
				var inactive = new List<GameObject>();
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					int eq = line.IndexOf('='), colon = line.IndexOf(':');
					if (eq > 0 || line.EndsWith("]"))
					{
						string member = eq > 0 ? line.Substring(0, eq).Trim() : line;
						int slash = member.LastIndexOf('/');
						spec.Value(slash < 0 ? "" : member.Substring(0, slash), member.Substring(slash + 1), eq > 0 ? line.Substring(eq + 1).Trim() : null);
						continue;
					}
					GameObject at = colon < 0 ? spec.root : spec.Object(line.Substring(0, colon).Trim());
					foreach (string word in (colon < 0 ? line : line.Substring(colon + 1)).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (word == "inactive")
						{
							inactive.Add(at);
							continue;
						}
						Type t = Serializer.FindType(word);
						if (t == null || !typeof(Component).IsAssignableFrom(t))
							Debug.LogWarning("The referenced script (" + word + ") on view " + path + " is missing!");
						else
							at.AddComponent(t);
					}
				}
				spec.Fill(ViewDepth);
				foreach (GameObject go in inactive) go.m_activeSelf = false;
				return spec.root;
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
