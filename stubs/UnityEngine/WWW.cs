// Stand-in for the Unity engine (UnityEngine): downloads (WWW), asset bundles and their cache; only local files are read
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// A fetch that is done at once: a file:// address (or a plain path) is read from disk; anything
	/// else gives the error "not available", there being no network here.
	public sealed class WWW : IDisposable
	{
		readonly string m_url;
		byte[] m_bytes;
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get; }
		public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); if (m_bytes != null) t.LoadImage(m_bytes); return t; } }
		public Texture2D textureNonReadable { get { return texture; } }
		public AssetBundle assetBundle { get { return m_bytes == null ? null : AssetBundle.Open(m_bytes, m_url); } }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			string path = LocalPath(url);
			try
			{
				if (path != null && File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else error = path != null ? "Couldn't open file " + path : "not available";
			}
			catch (Exception e) { error = e.Message; }
		}

		static string LocalPath(string url)
		{
			if (string.IsNullOrEmpty(url)) return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7));
			return url.Contains("://") ? null : url;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public void Dispose() { m_bytes = null; }
	}

	/// A bundle is a zip archive of assets in their plain form: <name>.txt or .bytes give a TextAsset,
	/// other entries a blank placeholder of the asked art type.
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> m_entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		internal static AssetBundle Open(byte[] data, string name)
		{
			try
			{
				var b = new AssetBundle { name = Path.GetFileName(name) };
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						var ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						b.m_entries[e.FullName.Replace('\\', '/')] = ms.ToArray();
					}
				}
				return b;
			}
			catch (InvalidDataException) { Debug.LogError("The asset bundle '" + name + "' can't be loaded because it is not a bundle"); return null; }
		}

		public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? Open(File.ReadAllBytes(path), path) : null; }
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest { assetBundle = binary == null ? null : Open(binary, "memory"), isDone = true };
		}

		string Find(string name)
		{
			foreach (string k in m_entries.Keys)
			{
				string stem = k.Substring(0, k.Length - Path.GetExtension(k).Length);
				if (string.Equals(stem, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileName(stem), name, StringComparison.OrdinalIgnoreCase)) return k;
			}
			return null;
		}
		Object Make(string key, Type type)
		{
			string ext = Path.GetExtension(key).ToLowerInvariant(), stem = Path.GetFileNameWithoutExtension(key);
			type = type ?? typeof(Object);
			if ((ext == ".txt" || ext == ".bytes") && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(m_entries[key]) { name = stem };
			if (ext == ".png" && type.IsAssignableFrom(typeof(Texture2D))) { var t = new Texture2D(2, 2) { name = stem }; t.LoadImage(m_entries[key]); return t; }
			if (type != typeof(Object) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = (Object)Activator.CreateInstance(type);
				o.name = stem;
				return o;
			}
			return null;
		}
		public Object Load(string name, Type type) { string k = Find(name); return k == null ? null : Make(k, type); }
		public Object[] LoadAll()
		{
			var l = new List<Object>();
			foreach (string k in m_entries.Keys) { Object o = Make(k, null); if (o != null) l.Add(o); }
			return l.ToArray();
		}
		public void Unload(bool unloadAllLoadedObjects) { m_entries.Clear(); }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	/// The download cache: nothing is downloaded here, so nothing is cached.
	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return false; }
	}
}
