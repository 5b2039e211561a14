// Stand-in for the Unity engine (UnityEngine): downloads (WWW) over HTTP or from files, asset bundles and their cache
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// A fetch: an http:// or https:// address is fetched over the network (GET, or POST with the
	/// data and headers given) while the frames run; a file:// address (or a plain path) is read
	/// from disk at once.
	public sealed class WWW : IDisposable
	{
		static readonly System.Net.Http.HttpClient s_http = new System.Net.Http.HttpClient();
		readonly string m_url;
		byte[] m_bytes;
		string m_error;
		long m_received, m_length = -1;
		readonly System.Threading.Tasks.Task m_fetch;
		public bool isDone { get { return m_fetch == null || m_fetch.IsCompleted; } }
		public float progress { get { return isDone ? 1f : m_length > 0 ? (float)System.Threading.Interlocked.Read(ref m_received) / m_length : 0f; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return (isDone ? m_bytes : null) ?? new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); if (isDone && m_bytes != null) t.LoadImage(m_bytes); return t; } }
		public Texture2D textureNonReadable { get { return texture; } }
		public AssetBundle assetBundle { get { return isDone && m_bytes != null ? AssetBundle.Open(m_bytes, m_url) : null; } }
		// The response's headers once they have come, names in capitals as Unity gives them
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
		{
			m_url = url;
			if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
			{
				m_fetch = Fetch(url, postData, headers, cacheFile);
				return;
			}
			string path = LocalPath(url);
			try
			{
				if (path != null && File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else m_error = path != null ? "Couldn't open file " + path : "not available";
			}
			catch (Exception e) { m_error = e.Message; }
		}

		async System.Threading.Tasks.Task Fetch(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
		{
			try
			{
				var request = new System.Net.Http.HttpRequestMessage(postData == null ? System.Net.Http.HttpMethod.Get : System.Net.Http.HttpMethod.Post, url);
				if (postData != null) request.Content = new System.Net.Http.ByteArrayContent(postData);
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				using (var response = await s_http.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
				{
					m_length = response.Content.Headers.ContentLength ?? -1;
					var received = new Dictionary<string, string>();
					foreach (var h in System.Linq.Enumerable.Concat(response.Headers, response.Content.Headers))
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					responseHeaders = received;
					var data = new MemoryStream();
					using (Stream body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
					{
						var buffer = new byte[16384];
						int n;
						while ((n = await body.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
						{
							data.Write(buffer, 0, n);
							System.Threading.Interlocked.Add(ref m_received, n);
						}
					}
					if (!response.IsSuccessStatusCode)
					{
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
						return;
					}
					m_bytes = data.ToArray();
					if (cacheFile != null)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
						File.WriteAllBytes(cacheFile, m_bytes);
					}
				}
			}
			catch (Exception e) { m_error = e.Message; }
		}

		static string LocalPath(string url)
		{
			if (string.IsNullOrEmpty(url)) return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7));
			return url.Contains("://") ? null : url;
		}

		/// The bundle at url from the download cache when that version is there, else downloaded and cached.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string file = Caching.FileOf(url, version);
			return File.Exists(file) ? new WWW(file) : new WWW(url, null, null, file);
		}
		public void Dispose() { m_bytes = null; }
	}

	/// A bundle is a zip archive of assets in their plain form: <name>.txt or .bytes give a TextAsset,
	/// other entries a blank placeholder of the asked art type (a .wav clip as long as its data).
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
			// Asked for any object: the art its file's kind is (a .wav a clip, as Resources.Load gives)
			string art;
			if (type == typeof(Object) && Resources.s_artFiles.TryGetValue(ext, out art)) type = typeof(Object).Assembly.GetType("UnityEngine." + art);
			if ((ext == ".txt" || ext == ".bytes") && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(m_entries[key]) { name = stem };
			if (ext == ".png" && type.IsAssignableFrom(typeof(Texture2D))) { var t = new Texture2D(2, 2) { name = stem }; t.LoadImage(m_entries[key]); return t; }
			if (type != typeof(Object) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = (Object)Activator.CreateInstance(type);
				o.name = stem;
				// A clip of a WAV file lasts its data at the header's byte rate (silent art is still as long)
				byte[] data = m_entries[key];
				if (o is AudioClip clip && ext == ".wav" && data.Length > 44) clip.length = (data.Length - 44) / (float)BitConverter.ToInt32(data, 28);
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

	/// The download cache: what LoadFromCacheOrDownload fetched, a file per address and version
	/// under the application's cache folder.
	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return File.Exists(FileOf(url, version)); }

		internal static string FileOf(string url, int version)
		{
			byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(url ?? ""));
			return Path.Combine(Application.temporaryCachePath, "Caching", Convert.ToHexString(hash) + "_" + version);
		}
	}
}
