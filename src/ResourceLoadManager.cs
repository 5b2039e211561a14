using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads images from the web for the screens, one coroutine per request, keeping the ones asked
/// for with the cache type.
/// </summary>
public class ResourceLoadManager : MonoBehaviour
{
	private static ResourceLoadManager instance;
	private Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

	public static ResourceLoadManager GetInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("ResourceLoadManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<ResourceLoadManager>();
		}
		return instance;
	}

	/// <summary>
	/// The callback gets the texture and true, or null and false when the address gave nothing.
	/// </summary>
	public void GetWWW(string url, Action<Texture2D, bool> callback, eWWWType type)
	{
		Texture2D cached;
		if (type == eWWWType.WEB_HTTP_CACHE && cache.TryGetValue(url, out cached))
		{
			callback(cached, true);
			return;
		}
		StartCoroutine(ILoad(url, callback, type));
	}

	private IEnumerator ILoad(string url, Action<Texture2D, bool> callback, eWWWType type)
	{
		WWW www = new WWW(url);
		yield return www;

		bool ok = string.IsNullOrEmpty(www.error) && www.bytes.Length > 0;
		Texture2D tex = ok ? www.texture : null;
		if (ok && type == eWWWType.WEB_HTTP_CACHE)
			cache[url] = tex;
		www.Dispose();
		callback(tex, ok);
	}
}
