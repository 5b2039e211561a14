using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset patch: the bundles (art and voices) the game fetches beside its install from the patch
/// address. The patch list there ("patchlist.txt") holds a line a bundle: its name, version and size,
/// then the names of the assets it holds; every listed bundle is registered with
/// ResourceManager.AddBundleData. Art bundles and the pre-download voices are fetched at patch time,
/// the other voices per girl on request. Smooth loading counts the screens that play an animation
/// while the patch runs.
/// </summary>
public class PatchManager
{
	public const string BUNDLE_URL_PREFS = "BundleURL_";
	public const string GIRL_VOICE_DOWNLOAD_PREFS = "GirlVoiceDownload_";
	private const string VOICE_BUNDLE_PREFIX = "Sound/Voice/vo";
	private const string PRE_DOWNLOAD_VOICE_PREFIX = "Sound/Voice/PreDownload/";
	private const string PATCH_LIST_PREFS = "PatchList";

	/// <summary>The patch address (ending in "/"); the start points it at the file server.</summary>
	public static string patchURL = string.Empty;

	private static readonly PatchManager instance = new PatchManager();

	public static PatchManager Instance
	{
		get { return instance; }
	}

	private static int smoothLoadingCount = 0;

	public bool patchAvailable = false;
	public bool duringValidate = false;
	public float validateProgress = 0f;
	public bool bLowDevice = false;
	public bool bCheckedFirstPatchFile = false;
	public ulong totalDownloadFileSize = 0;
	public ulong currentDownloadFilePos = 0;

	private class Bundle
	{
		public string name;
		public int version;
		public double size;
		public List<string> assets = new List<string>();
	}

	private readonly List<Bundle> bundles = new List<Bundle>();

	public static void EnterSmoothLoading()
	{
		++smoothLoadingCount;
	}

	public static void ExitSmoothLoading()
	{
		if (smoothLoadingCount > 0)
			--smoothLoadingCount;
	}

	public static void ResetSmoothLoading()
	{
		smoothLoadingCount = 0;
	}

	/// <summary>Reads the patch list and registers its bundles; the callback tells whether it was read.</summary>
	public IEnumerator Initialize(Action<bool, string> callback)
	{
		bLowDevice = GameData.Instance != null && GameData.Instance.IsLowMemoryDevice;
		totalDownloadFileSize = 0;
		currentDownloadFilePos = 0;
		bundles.Clear();
		if (string.IsNullOrEmpty(patchURL))
		{
			patchAvailable = false;
			callback(false, "no patch address");
			yield break;
		}
		WWW www = new WWW(patchURL + "patchlist.txt");
		yield return www;
		if (www.error != null)
		{
			patchAvailable = false;
			callback(false, www.error);
			yield break;
		}
		PlayerPrefs.SetString(PATCH_LIST_PREFS, www.text);
		foreach (Bundle bundle in Parse(www.text))
		{
			bundles.Add(bundle);
			ResourceManager.Instance.AddBundleData(bundle.name, BundleURL(bundle), bundle.version);
		}
		foreach (Bundle bundle in ToPatch())
			totalDownloadFileSize += (ulong)bundle.size;
		patchAvailable = totalDownloadFileSize > 0;
		callback(true, "initialized");
	}

	/// <summary>The bundles of a patch list: "NAME VERSION SIZE ASSET..." a line.</summary>
	private static List<Bundle> Parse(string patchList)
	{
		List<Bundle> list = new List<Bundle>();
		foreach (string line in patchList.Split('\n'))
		{
			string[] words = line.Trim().Split(' ');
			if (words.Length < 3)
				continue;
			Bundle bundle = new Bundle { name = words[0], version = int.Parse(words[1]), size = double.Parse(words[2]) };
			for (int i = 3; i < words.Length; i++)
				bundle.assets.Add(words[i]);
			list.Add(bundle);
		}
		return list;
	}

	private static string BundleURL(Bundle bundle)
	{
		return patchURL + bundle.name + ".zip";
	}

	private static bool IsVoice(Bundle bundle)
	{
		return bundle.name.StartsWith(VOICE_BUNDLE_PREFIX);
	}

	/// <summary>The bundles the patch fetches that are not in the data folder at their version.</summary>
	private List<Bundle> ToPatch()
	{
		return bundles.FindAll(b => !IsVoice(b) && PlayerPrefs.GetInt(b.name, -2) != b.version);
	}

	/// <summary>The voice bundles of a language not yet fetched at their version.</summary>
	private List<Bundle> VoicesToFetch(CountryCode countryCode, bool onlyNoPreDownload)
	{
		return bundles.FindAll(b => b.name.StartsWith("Sound/Voice/") && b.name.EndsWith("/" + countryCode)
			&& !(onlyNoPreDownload && b.name.StartsWith(PRE_DOWNLOAD_VOICE_PREFIX)) && PlayerPrefs.GetInt(b.name, -2) != b.version);
	}

	private static double SizeOf(List<Bundle> list)
	{
		double size = 0;
		foreach (Bundle bundle in list)
			size += bundle.size;
		return size;
	}

	/// <summary>Bytes the patch would add to the install.</summary>
	public double GetInstallSize()
	{
		return SizeOf(ToPatch());
	}

	/// <summary>Bytes the patch would download.</summary>
	public double GetDownloadPatchSize()
	{
		return SizeOf(ToPatch());
	}

	/// <summary>Fetches each bundle of the patch, with progress; "complete" at the end.</summary>
	public IEnumerator Patch(Action<bool, string, float> callback)
	{
		List<Bundle> list = ToPatch();
		bCheckedFirstPatchFile = true;
		callback(true, "version", 0f);
		currentDownloadFilePos = 0;
		foreach (Bundle bundle in list)
		{
			string error = null;
			yield return Fetch(bundle, delegate(float progress)
			{
				callback(true, bundle.name, (currentDownloadFilePos + (float)bundle.size * progress) / Mathf.Max(1f, totalDownloadFileSize));
			}, delegate(string e) { error = e; });
			if (error != null)
			{
				callback(false, error, (float)currentDownloadFilePos / Mathf.Max(1f, totalDownloadFileSize));
				yield break;
			}
			currentDownloadFilePos += (ulong)bundle.size;
		}
		callback(true, "complete", 1f);
	}

	/// <summary>
	/// Fetches a bundle into the download cache (where SoundManager plays voices from) and the data
	/// folder (where ResourceManager loads from), and notes its version and address.
	/// </summary>
	private IEnumerator Fetch(Bundle bundle, Action<float> progress, Action<string> failed)
	{
		using (WWW www = WWW.LoadFromCacheOrDownload(BundleURL(bundle), bundle.version))
		{
			while (!www.isDone)
			{
				progress(www.progress);
				yield return null;
			}
			if (www.error != null)
			{
				failed(www.error);
				yield break;
			}
			System.IO.File.WriteAllBytes(ResourceManager.Instance.dataPath + "/" + bundle.name.Replace("/", "_"), www.bytes);
		}
		PlayerPrefs.SetInt(bundle.name, bundle.version);
		PlayerPrefs.SetString(BUNDLE_URL_PREFS + bundle.name, BundleURL(bundle));
		if (IsVoice(bundle))
			PlayerPrefs.SetInt(GIRL_VOICE_DOWNLOAD_PREFS + GetGirlIdInBundleName(bundle.name), 1);
		PlayerPrefs.Save();
		progress(1f);
	}

	public IEnumerator FinishPatch()
	{
		patchAvailable = false;
		PlayerPrefs.Save();
		yield break;
	}

	public double GetSize(string bundleName)
	{
		Bundle bundle = bundles.Find(b => b.name == bundleName);
		return bundle == null ? 0 : bundle.size;
	}

	public double GetNoPreDownloadVoiceSize()
	{
		return SizeOf(VoicesToFetch(Locale.GetVoiceCountryCode(), true));
	}

	public double GetPatchVoiceSizeByCountryCode(CountryCode countryCode)
	{
		return SizeOf(VoicesToFetch(countryCode, false));
	}

	/// <summary>Fetches a voice bundle, with progress; "complete" at the end.</summary>
	public IEnumerator DownloadBundle(string bundleName, Action<bool, string, float> callback)
	{
		Bundle bundle = bundles.Find(b => b.name == bundleName);
		if (bundle == null)
		{
			callback(false, "no bundle " + bundleName, 0f);
			yield break;
		}
		string error = null;
		yield return Fetch(bundle, delegate(float progress) { callback(true, bundleName, progress); }, delegate(string e) { error = e; });
		callback(error == null, error ?? "complete", error == null ? 1f : 0f);
	}

	/// <summary>Fetches every voice bundle of the voice language not yet cached (the pre-download ones too unless asked not).</summary>
	public IEnumerator PatchVoiceAll(Action<bool, string, float> callback, bool onlyNoPreDownload)
	{
		List<Bundle> list = VoicesToFetch(Locale.GetVoiceCountryCode(), onlyNoPreDownload);
		double total = Math.Max(1, SizeOf(list)), done = 0;
		foreach (Bundle bundle in list)
		{
			bool ok = true;
			yield return DownloadBundle(bundle.name, delegate(bool success, string message, float progress)
			{
				ok = success;
				if (success)
					callback(true, bundle.name, (float)((done + bundle.size * progress) / total));
				else
					callback(false, message, (float)(done / total));
			});
			if (!ok)
				yield break;
			done += bundle.size;
		}
		callback(true, "complete", 1f);
	}

	/// <summary>Whether the voice is one of the pre-download bundles (fetched with the patch); before this
	/// start's patch list is read (the greeting at the login), the list of the last patch.</summary>
	public bool isPreDownloadVoice(string fileName)
	{
		List<Bundle> known = bundles.Count > 0 ? bundles : Parse(PlayerPrefs.GetString(PATCH_LIST_PREFS, string.Empty));
		return known.Exists(b => b.name.StartsWith(PRE_DOWNLOAD_VOICE_PREFIX) && b.assets.Contains(fileName));
	}

	/// <summary>The girl id of a voice bundle "Sound/Voice/vo{girl id}/...".</summary>
	public string GetGirlIdInBundleName(string bundleName)
	{
		if (!bundleName.StartsWith(VOICE_BUNDLE_PREFIX))
			return string.Empty;
		string rest = bundleName.Substring(VOICE_BUNDLE_PREFIX.Length);
		int slash = rest.IndexOf('/');
		return slash < 0 ? rest : rest.Substring(0, slash);
	}
}
