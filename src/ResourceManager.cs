/*
 * Loads assets by slash path, preferring asset bundles from a patch list and falling back to
 * Resources. AddBundleData registers bundle names with a URL and version, and a path resolves to
 * its nearest registered ancestor, e.g. "Sound/Voice/A/hello" with "Sound/Voice/A" registered
 * gives bundle "Sound/Voice/A" and asset "hello". A bundle is used only when the version stored in
 * PlayerPrefs under its name equals the registered one. Bundles come from files in
 * persistentDataPath or from Unity's WWW cache, and loaded bundles and objects sit in small
 * most-recently-used lists that evict from the tail.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ResourceManager : MonoBehaviour
{
		/// <summary>
		/// Keyed by bundle name without trailing slash; only the first URL and version given for a
		/// name are kept.
		/// </summary>
		public Dictionary<string, string> assetName2BundleURL;
		public Dictionary<string, int> assetName2BundleVersion;
		
		private static ResourceManager instance = null;
		public static ResourceManager Instance {
				get {
						return instance;
				}
		}
		
		protected void Awake ()
		{
				// Each Awake overwrites the static reference, so the most recently awakened
				// instance is the one Instance returns.
				instance = this;
				
				instance.Initialize ();
		}
		
		private void OnDestroy ()
		{
				instance = null;
		}
		
		public void Initialize ()
		{
				// Keeps the manager alive across scene loads.
				GameObject.DontDestroyOnLoad (gameObject);
				
		
				assetName2BundleURL = new Dictionary<string, string> ();
				assetName2BundleVersion = new Dictionary<string, int> ();

				// Bundle files are looked up under this folder.
				dataPath = Application.persistentDataPath; 
		}
		
		/// <summary>
		/// True once at least one bundle URL has been registered.
		/// </summary>
		public bool IsInitialized {
				get {
						return (assetName2BundleURL != null && assetName2BundleURL.Count > 0);
				}
		}
		private AssetBundle sharedBundle;
		public List<UnityEngine.Object> sharedBundleObjects;
		
		public void LoadSharedBundle ()
		{
				// The "shared" bundle is loaded once and all its objects stay referenced; later
				// calls return at once while that list is non-empty, and a missing file leaves the
				// list null.
				if (sharedBundleObjects != null && sharedBundleObjects.Count > 0)
						return;
				
				string url = "shared";
				sharedBundle = AssetBundle.CreateFromFile (dataPath + "/" + url.Replace ("/", "_"));
				if (sharedBundle == null)
						return;
				sharedBundleObjects = new List<UnityEngine.Object> ();
				foreach (UnityEngine.Object obj in sharedBundle.LoadAll()) {
						sharedBundleObjects.Add (obj);
				}
		}
		
		public void Update ()
		{
		}
		
		public void AddBundleData (string bundleName, string url, int version)
		{
				// Stripping a trailing slash makes names match the parent paths built by
				// GetParentPath, e.g. "Girl/A/" becomes "Girl/A".
				if (bundleName.EndsWith ("/"))
						bundleName = bundleName.Substring (0, bundleName.Length - 1);
				
				if (assetName2BundleVersion.ContainsKey (bundleName) == false)
						assetName2BundleVersion.Add (bundleName, version);
						
				if (assetName2BundleURL.ContainsKey (bundleName) == false) {
						assetName2BundleURL.Add (bundleName, url);
				} 
		}
		
		/// <summary>
		/// Stored inverted: IsLoadFromBundle is true while bLoadFromLocal is false.
		/// </summary>
		private static bool bLoadFromLocal = false;
		public static bool IsLoadFromBundle {
				get {
						return !bLoadFromLocal;
				}
				set {
						bLoadFromLocal = !value;
				}
		}

		public UnityEngine.Object Load (string name, Type type = null)
		{
				// A null from the bundle path, such as an unregistered asset or a bundle whose
				// stored version differs, leads to the Resources lookup.
				return LoadFromBundle (name, type) ?? LoadFromResources (name, type);
		}

		/// <summary>What no bundle of the patch list holds comes from Resources; a listed bundle not
		/// yet fetched (a voice not downloaded) gives nothing.</summary>
		private UnityEngine.Object LoadFromResources (string name, Type type)
		{
				// Walks from the full path up through every parent, e.g. "Girl/A/face", "Girl/A",
				// "Girl"; any registered name on that chain blocks the Resources fallback.
				for (string bundleName = name; bundleName != string.Empty; bundleName = GetParentPath (bundleName)) {
						if (assetName2BundleVersion.ContainsKey (bundleName))
								return null;
				}
				return Resources.Load (name, type ?? typeof(UnityEngine.Object));
		}
	
		public UnityEngine.Object[] LoadAll (string name, Type type)
		{
				// The name is used as the bundle name itself, with no parent-path lookup and no
				// version check.
				return LoadAllFromBundle (name, type);
		}

		public void LoadAsync (string name, Action<UnityEngine.Object, object> callback, bool usingUnityCache, object param = null, Type type = null)
		{
				StartCoroutine (ILoadAsync (name, callback, usingUnityCache, param, type));
		}
		
		public IEnumerator ILoadAsync (string name, Action<UnityEngine.Object, object> callback, bool usingUnityCache = false, object param = null, Type type = null)
		{
				// As Load: what no bundle holds comes from Resources
				Action<UnityEngine.Object, object> loaded = (obj, p) => callback (obj ?? LoadFromResources (name, type), p);
				// usingUnityCache picks Unity's WWW cache, keyed by the stored bundle URL;
				// otherwise the bundle file is read from dataPath.
				if(usingUnityCache)
				{
					yield return(StartCoroutine(ILoadFromBundle(name, loaded, param, type)));				
				}
				else
				{
					yield return(StartCoroutine(ILoadFromBundleManual(name, loaded, param, type)));					
				}
		}
		
		/// <summary>
		/// Returns null when nothing is registered, no ancestor is registered, or the version in
		/// PlayerPrefs differs; the default -2 means a bundle never stored matches only a
		/// registered version of -2.
		/// </summary>
		private UnityEngine.Object LoadFromBundle (string name, Type type)
		{
				if (assetName2BundleVersion.Count == 0)
						return null;
						
				if (type == null)
						type = typeof(UnityEngine.Object);
				// Paths under Prefabs/ and Girl/ are always loaded as GameObject, overriding the
				// given type.
				if (name.StartsWith ("Prefabs/") || name.StartsWith ("Girl/"))
						type = typeof(GameObject);
						
				string bundleName = name;
				while (bundleName != string.Empty) {
						if (assetName2BundleVersion.ContainsKey (bundleName))
								break;
						bundleName = GetParentPath (bundleName);
				}
				if (bundleName == string.Empty) {
						return null;
				}
				
				// The asset name is the last path segment; a name without a slash is used whole.
				string assetName = name.Substring (name.LastIndexOf ('/') + 1);
				
				if (PlayerPrefs.GetInt (bundleName, -2) == assetName2BundleVersion [bundleName]
				) {
						return LoadObjectFromCache (bundleName, assetName, type);
				}
		
				return null;
		}
		
		private UnityEngine.Object[] LoadAllFromLocal (string name, Type type)
		{
				return null;
		}
		
		private UnityEngine.Object[] LoadAllFromBundle (string name, Type type)
		{
				string bundleName = name;
				AssetBundle bundle = LoadBundleFromCache (bundleName);
				return bundle.LoadAll ();
		}
		
		private System.Collections.IEnumerator ILoadFromBundle (string name, Action<UnityEngine.Object, object> callback, object param, Type type)
		{
				string bundleName = name;
				while (bundleName != string.Empty) {
						if (assetName2BundleVersion.ContainsKey (bundleName))
								break;
						bundleName = GetParentPath (bundleName);
				}
				if (bundleName == string.Empty) {
						callback (null, param);
						yield break;
				}
				
				string assetName = name.Substring (name.LastIndexOf ('/') + 1);
				
				// Uses the URL last saved for this bundle in PlayerPrefs, not the one registered
				// by AddBundleData.
				string url = PlayerPrefs.GetString (PatchManager.BUNDLE_URL_PREFS + bundleName, string.Empty);
				int version = assetName2BundleVersion [bundleName];
				int cachingVersion = PlayerPrefs.GetInt (bundleName, -2);
				
				
				// Only a bundle Unity already holds in its cache at the expected version is
				// opened; every other case reports null to the callback.
				if (cachingVersion == version && !string.IsNullOrEmpty (url) && Caching.IsVersionCached (url, version)) {
						while (!Caching.ready) {
								yield return null;
						}
				
						if (lastLoadedAsyncBundleURL == url && lastLoadedAsyncBundle != null) {
							callback (lastLoadedAsyncBundle.Load(assetName, type), param);
							yield break;
						} else {
								using (WWW www = WWW.LoadFromCacheOrDownload (url, version)) {
										yield return www;
										if (www.error == null) {
												PlayerPrefs.SetInt (bundleName, version);
												PlayerPrefs.SetString (PatchManager.BUNDLE_URL_PREFS + bundleName, url);
												
												// Voice bundles other than pre-download ones also
												// set a per-girl downloaded flag through
												// PatchManager.
												if (bundleName.StartsWith ("Sound/Voice/") && !bundleName.Contains ("PreDownload")) {
														PlayerPrefs.SetInt (PatchManager.GIRL_VOICE_DOWNLOAD_PREFS + PatchManager.Instance.GetGirlIdInBundleName (bundleName), 1);
												}

												AssetBundle bundle = www.assetBundle;
												
												callback (bundle.Load (assetName, type), param);
												
												// The previous bundle is unloaded with false, which
												// keeps objects already loaded from it, after the
												// callback has taken its object from the new bundle.
												if(lastLoadedAsyncBundle != null)
													lastLoadedAsyncBundle.Unload(false);
												lastLoadedAsyncBundleURL = url;
												lastLoadedAsyncBundle = bundle;
										} else {
												callback (null, param);
										}
								}
						}
				} else {
						callback (null, param);
				}
	
	
				yield return null;
		}

		/// <summary>
		/// Reads the bundle file into memory and builds it with CreateFromMemory.
		/// manualBundleLoadingList holds names being loaded, so a second request for the same
		/// bundle waits frame by frame until the first removes the name.
		/// </summary>
		private System.Collections.IEnumerator ILoadFromBundleManual (string name, Action<UnityEngine.Object, object> callback, object param, Type type)
		{
				if (assetName2BundleVersion.Count == 0) {
						callback (null, param);
						yield break;
				}
				
				if (type == null)
						type = typeof(UnityEngine.Object);
				if (name.StartsWith ("Prefabs/") || name.StartsWith ("Girl/"))
						type = typeof(GameObject);
						
				string bundleName = name;
				while (bundleName != string.Empty) {
						if (assetName2BundleVersion.ContainsKey (bundleName))
								break;
						bundleName = GetParentPath (bundleName);
				}
				if (bundleName == string.Empty) {
						callback (null, param);
						yield break;
				}
				
				string assetName = name.Substring (name.LastIndexOf ('/') + 1);
				
				int version = assetName2BundleVersion [bundleName];
				int cachingVersion = PlayerPrefs.GetInt (bundleName, -2);
				
				if (cachingVersion == version) {
						if(manualBundleLoadingList == null){ manualBundleLoadingList = new List<string>(); }
						while(manualBundleLoadingList.Contains(bundleName))
						{
							yield return null;	
						}
						manualBundleLoadingList.Add(bundleName);
						
						AssetBundle bundle = null;
		
						LinkedListNode<BundleEntry> entry = null;
						// A hit moves the entry to the front, so the list runs from most to least
						// recently used.
						if (manualBundleCache.TryGetValue (bundleName, out entry)) {
								bundle = entry.Value.bundle;
								manualBundleList.Remove (entry);
								manualBundleList.AddFirst (entry);
								entry = null;
						} else {
								byte[] bytes = null;
								try {
										// A read failure such as a missing file reports null and
										// releases the name so waiting requests can continue.
										bytes = System.IO.File.ReadAllBytes (dataPath + "/" + bundleName.Replace ("/", "_"));
								} catch (Exception) {
										bytes = null;
								}
								if (bytes == null) {
										manualBundleLoadingList.Remove (bundleName);
										callback (null, param);
										yield break;
								}
								AssetBundleCreateRequest acr = AssetBundle.CreateFromMemory (bytes);
								yield return acr;

								if (acr != null && acr.isDone) {
										if (acr.assetBundle != null) {
												bundle = acr.assetBundle;
												if (bundle != null) {
														LinkedListNode<BundleEntry> cacheEntry = new LinkedListNode<BundleEntry> (new BundleEntry (bundleName, bundle));
														manualBundleList.AddFirst (cacheEntry);
														manualBundleCache.Add (cacheEntry.Value.name, cacheEntry);
														cacheEntry = null;
												}
										}
								}
						}
						// The flag lets only one coroutine trim at a time; above 10 cached bundles
						// the least recently used one is unloaded with false and dropped.
						while (isReorderingManualBundleList) {
								yield return null;
						}
						
						isReorderingManualBundleList = true;
						if (manualBundleCache.Count > 10) {
								LinkedListNode<BundleEntry> last = manualBundleList.Last;
								last.Value.bundle.Unload (false);
								manualBundleCache.Remove (last.Value.name);
								manualBundleList.RemoveLast ();
						}
						isReorderingManualBundleList = false;

						if (bundle != null)
						{
							callback (bundle.Load (assetName, type), param);
						}
						else
						{
							callback (null, param);							
						}
						
						
						if(manualBundleLoadingList.Contains(bundleName))
						{
							manualBundleLoadingList.Remove(bundleName);
						}
				} else {
						callback (null, param);
				}
		}
		
		private struct ObjEntry {
				public string name;
				public UnityEngine.Object obj;

				public ObjEntry(string n, UnityEngine.Object o)
				{
					name = n;
					obj = o;
				}
		}
		
		private struct BundleEntry {
				public string name;
				public AssetBundle bundle;

				public BundleEntry(string n, AssetBundle b)
				{
					name = n;
					bundle = b;
				}
		}
		
		private LinkedList<BundleEntry> manualBundleList = new LinkedList<BundleEntry>();
		private Dictionary<string, LinkedListNode<BundleEntry>> manualBundleCache = new Dictionary<string, LinkedListNode<BundleEntry>> ();
		private bool isReorderingManualBundleList = false;
		private string lastLoadedAsyncBundleURL = string.Empty;
		private List<string> manualBundleLoadingList;
		private AssetBundle lastLoadedAsyncBundle = null;
		
		/// <summary>
		/// Object cache keyed by bundle name and asset name joined without a separator, e.g.
		/// "Girl/A" and "face" give "Girl/Aface".
		/// </summary>
		private LinkedList<ObjEntry> objList = new LinkedList<ObjEntry> ();
		private Dictionary<string, LinkedListNode<ObjEntry>> objCache = new Dictionary<string, LinkedListNode<ObjEntry>> ();

		private LinkedList<BundleEntry> bundleList = new LinkedList<BundleEntry> ();
		private Dictionary<string, LinkedListNode<BundleEntry>> bundleCache = new Dictionary<string, LinkedListNode<BundleEntry>> ();

		private AssetBundle LoadBundleFromCache (string bundleName, bool isCompressed = false)
		{
				AssetBundle result;
				
				LinkedListNode<BundleEntry> entry = null;
				if (bundleCache.TryGetValue (bundleName, out entry)) {
						result = entry.Value.bundle;
						bundleList.Remove (entry);
						bundleList.AddFirst (entry);
				} else {
						// Files are named by the bundle path with slashes replaced by underscores,
						// e.g. "Sound/Voice/A" is read from dataPath + "/Sound_Voice_A".
						result = AssetBundle.CreateFromFile (dataPath + "/" + bundleName.Replace ("/", "_"));
						if (result != null) {
								LinkedListNode<BundleEntry> cacheEntry = new LinkedListNode<BundleEntry> (new BundleEntry (bundleName, result));
								bundleList.AddFirst (cacheEntry);
								bundleCache.Add (cacheEntry.Value.name, cacheEntry);
						}
				}
				
				// At most 500 bundles stay open; the tail, least recently used, is unloaded with
				// false and dropped.
				if (bundleCache.Count > 500) {
						LinkedListNode<BundleEntry> last = bundleList.Last;
						last.Value.bundle.Unload (false);
						bundleCache.Remove (last.Value.name);
						bundleList.RemoveLast ();
				}

				return result;
		}
		
		private UnityEngine.Object LoadObjectFromCache (string bundleName, string assetName, Type type)
		{
				string name = bundleName + assetName;
				
				UnityEngine.Object result = null;
				LinkedListNode<ObjEntry> entry = null;
				if (objCache.TryGetValue (name, out entry)) {
						result = entry.Value.obj;
						objList.Remove (entry);
						objList.AddFirst (entry);
				} else {
						AssetBundle bundle = LoadBundleFromCache (bundleName);
						if (bundle != null) {
								result = bundle.Load (assetName, type);
								if (result != null) {
										LinkedListNode<ObjEntry> cacheEntry = new LinkedListNode<ObjEntry> (new ObjEntry (name, result));
										objList.AddFirst (cacheEntry);
										objCache.Add (cacheEntry.Value.name, cacheEntry);
								}
						}
				}
				
				// At most three objects stay cached; evicting one only drops the reference, its
				// bundle stays open in bundleCache.
				if (objCache.Count > 3) {
						LinkedListNode<ObjEntry> last = objList.Last;
						objCache.Remove (last.Value.name);
						objList.RemoveLast ();
				}
				
				return result;
		}
		
		public string dataPath;
		
		[ContextMenu("UnloadUnusedAssets")]
		public void UnloadUnusedAssets ()
		{
				Resources.UnloadUnusedAssets ();
				GC.Collect ();
		}
		
		[ContextMenu("CleanupCache")]
		public void CleanupCache ()
		{
				// Iterates a copy of the list, unloads each cached bundle with false and empties
				// both caches plus the last async bundle; manualBundleCache is not cleared here.
				List<BundleEntry> cacheList = new List<BundleEntry> (bundleList);
				
				foreach (BundleEntry entry in cacheList) {
						entry.bundle.Unload (false);
				}
				bundleCache.Clear ();
				bundleList.Clear ();
				objCache.Clear ();
				objList.Clear ();
				
				if(lastLoadedAsyncBundle != null) lastLoadedAsyncBundle.Unload(false);
				lastLoadedAsyncBundle = null;
				lastLoadedAsyncBundleURL = string.Empty;
				

		}
		
		/// <summary>
		/// Returns the text before the last slash, or empty when there is none, e.g. "Girl/A/face"
		/// gives "Girl/A" and "Girl" gives empty; the empty string ends every ancestor walk.
		/// </summary>
		private string GetParentPath (string path)
		{
				int i = path.LastIndexOf ('/');
				if (i == -1)
						return string.Empty;
				else {
						return path.Substring (0, i);
				}
		}
		
		
		/*
		 * Coroutine
		 * */
		public IEnumerator ILoad (string name, bool isAsync, Action<UnityEngine.Object, object> callback, object param = null, Type type = null)
		{
				// isAsync is not read; the load is synchronous and the callback runs before the
				// first yield.
				callback (Load (name, type), param);
				yield return null;
		}

}
