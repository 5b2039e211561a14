using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The asset patch: the bundles (art and voices) the game fetches beside its install. This game
/// ships every asset with it, so the patch finds nothing to fetch and no bundle to download.
/// Smooth loading counts the screens that play an animation while the patch runs.
/// </summary>
public class PatchManager
{
	public const string BUNDLE_URL_PREFS = "BundleURL_";
	public const string GIRL_VOICE_DOWNLOAD_PREFS = "GirlVoiceDownload_";
	private const string VOICE_BUNDLE_PREFIX = "Sound/Voice/vo";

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

	public static bool IsSmoothLoading
	{
		get { return smoothLoadingCount > 0; }
	}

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

	public IEnumerator Initialize(Action<bool, string> callback)
	{
		bLowDevice = GameData.Instance != null && GameData.Instance.IsLowMemoryDevice;
		totalDownloadFileSize = 0;
		currentDownloadFilePos = 0;
		patchAvailable = GetDownloadPatchSize() > 0;
		callback(true, "initialized");
		yield break;
	}

	/// <summary>Bytes the patch would add to the install.</summary>
	public double GetInstallSize()
	{
		return 0;
	}

	/// <summary>Bytes the patch would download.</summary>
	public double GetDownloadPatchSize()
	{
		return 0;
	}

	public IEnumerator Patch(Action<bool, string, float> callback)
	{
		bCheckedFirstPatchFile = true;
		callback(true, "complete", 1f);
		yield break;
	}

	public IEnumerator FinishPatch()
	{
		patchAvailable = false;
		yield break;
	}

	public double GetSize(string bundleName)
	{
		return 0;
	}

	public double GetNoPreDownloadVoiceSize()
	{
		return 0;
	}

	public double GetPatchVoiceSizeByCountryCode(CountryCode countryCode)
	{
		return 0;
	}

	/// <summary>No bundle is there to download, so the download fails.</summary>
	public IEnumerator DownloadBundle(string bundleName, Action<bool, string, float> callback)
	{
		callback(false, "no bundle " + bundleName, 0f);
		yield break;
	}

	/// <summary>The voices all ship with the game, so there is nothing left to fetch.</summary>
	public IEnumerator PatchVoiceAll(Action<bool, string, float> callback, bool onlyNoPreDownload)
	{
		callback(true, "complete", 1f);
		yield break;
	}

	/// <summary>Every voice ships with the game.</summary>
	public bool isPreDownloadVoice(string fileName)
	{
		return true;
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
