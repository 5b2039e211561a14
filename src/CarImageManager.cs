/*
 * Caches rendered car images as PNG files under temporaryCachePath/dirString, with the car type,
 * colour, decal, plate, size, background greys and render texture number encoded in each file
 * name. Start makes sure the folder exists, deletes older cache folders and rebuilds imageRecords
 * by decoding the file names. IRenderCarToTexture looks for a matching record and returns its file
 * through the callback. If there is no usable file, IRenderCarToTextureInternal loads the car
 * prefab and renders it with carCamera into a temporary RenderTexture. It hands the result to the
 * callback, then saves it one frame later and adds a record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarImageManager : MonoBehaviour
{
	/// <summary>
	/// Filename is not part of the encoded name; InitializeImageRecords and the render path fill it
	/// in after decoding or encoding.
	/// </summary>
	public class CarImageEntry
	{
        public int CarType;
        public int ColorTableIndex;
        public int DecalIndex;
        public string PlateName;
        public int ImageWidth;
        public int ImageHeight;
        public int TopColor;
        public int BottomColor;
        public int RenderTextureNumber;

        public string Filename;
        public string CarName;

        /// <summary>
        /// Matches on CarName, the model name taken from the car type, rather than on CarType. It
        /// ignores PlateName and Filename, so entries that differ only in those count as equal.
        /// </summary>
        public bool Equals(CarImageEntry e)
        {
            return (CarName == e.CarName &&
                    ColorTableIndex == e.ColorTableIndex &&
                    DecalIndex == e.DecalIndex &&
                    ImageWidth == e.ImageWidth &&
                    ImageHeight == e.ImageHeight &&
                    TopColor == e.TopColor &&
                    BottomColor == e.BottomColor &&
                    RenderTextureNumber == e.RenderTextureNumber);
        }

		/// <summary>
		/// Expects "type_color_decal_plate_w_h_top_bot[_rt].PNG" with an upper-case extension. Any
		/// other suffix, too few parts or a number that fails to parse gives null. The plate must
		/// not contain '_', because the name is split on it.
		/// </summary>
		public static CarImageEntry Decode(string encoded)
		{
            CarImageEntry entry = null;
			try {
	            if(!encoded.EndsWith(".PNG")) {
		            return null;
	            }
				// remnove .PNG
				encoded = encoded.Substring(0, encoded.Length - 4);

				string[] vars = encoded.Split('_');
                int CarType = Convert.ToInt32(vars[0]);
                int ColorTableIndex = Convert.ToInt32(vars[1]);
                int DecalIndex = Convert.ToInt32(vars[2]);
				string PlateName = vars[3];
                int ImageWidth = Convert.ToInt32(vars[4]);
                int ImageHeight = Convert.ToInt32(vars[5]);
                int TopColor = Convert.ToInt32(vars[6]);
                int BottomColor = Convert.ToInt32(vars[7]);
                // Eight-part names decode with RenderTextureNumber 0.
                int RenderTextureNumber = 0;
                if (9 <= vars.Length)
                {
                    RenderTextureNumber = Convert.ToInt32(vars[8]);
                }

				S_Car carType = GameData.Instance.GetCarType (CarType);
				// An unknown car type leaves CarName empty, and such an entry then matches only
				// searches whose car type is also unknown.
				string ModelFolder = (carType != null) ? carType.ModelHigh : string.Empty;

                entry = new CarImageEntry()
                {
					CarType = CarType,
                    ColorTableIndex = ColorTableIndex,
                    DecalIndex = DecalIndex,
					PlateName = PlateName,
                    ImageWidth = ImageWidth,
                    ImageHeight = ImageHeight,
                    TopColor = TopColor,
                    BottomColor = BottomColor,
                    RenderTextureNumber = RenderTextureNumber,
                    CarName = ModelFolder
                };
			} catch (Exception) {
			}

			return entry;
		}

		/// <summary>
		/// Returns an empty string for a null entry or an unknown car type. Otherwise it always
		/// writes all nine parts, so Decode can read the name back.
		/// </summary>
		public static string Encode(CarImageEntry entry)
		{
			if (entry == null)
			{
				return string.Empty;
			}
			
			int CarType = entry.CarType;
			S_Car carType = GameData.Instance.GetCarType (CarType);
			
			if (carType == null) {
				return string.Empty;
			}
			
            int ColorTableIndex = entry.ColorTableIndex;
            int DecalIndex = entry.DecalIndex;
			string PlateName = entry.PlateName;

            string filename = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}_{7}_{8}.PNG",
                                            CarType, ColorTableIndex, DecalIndex, PlateName,
                                            entry.ImageWidth, entry.ImageHeight,
                                            entry.TopColor, entry.BottomColor, entry.RenderTextureNumber);
            return filename;
		}
	}
	
	/// <summary>
	/// Name of the cache folder under Application.temporaryCachePath; changing it switches the
	/// cache location.
	/// </summary>
	private string dirString = "CarImageManager5";

	public string GetDirString()
	{
		return dirString;
	}
	
	/// <summary>
	/// Creates the new folder but does not reload imageRecords, which still describe the files of
	/// the old folder.
	/// </summary>
	public void SetDirString( string _dirString )
	{
		dirString = _dirString;
		
		var rootDir = RootDirectory;

		if (!System.IO.Directory.Exists(rootDir)) 
		{ 
			System.IO.Directory.CreateDirectory(rootDir);
		}
	}
	
	public Camera carCamera;
	public Transform carPosition;
	private GameObject carGO;
	public List<CarImageEntry> imageRecords;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null outside this component's
    /// lifetime.
    /// </summary>
    private static CarImageManager _instance = null;

    private string RootDirectory
    {
        get
        {
            return (Application.temporaryCachePath + "/" + dirString);
        }
    }

    public static CarImageManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // The folder must exist before InitializeImageRecords lists it, because GetFiles throws on
        // a missing directory.
        CheckDirectoryExist();
		InitializeImageRecords ();
    }

    void OnDestroy()
    {
        _instance = null;
    }

	/// <summary>
	/// Skips .meta files and any name Decode rejects, and keeps the on-disk name as Filename.
	/// </summary>
	private void InitializeImageRecords()
	{
        imageRecords = new List<CarImageEntry>();
		System.IO.DirectoryInfo rootDir = new System.IO.DirectoryInfo (RootDirectory);
		
		if (rootDir == null)
		{
			return;
		}
		
		System.IO.FileInfo[] files = rootDir.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly);
		foreach (System.IO.FileInfo file in files)
		{
			if (file.Name.ToLower().EndsWith(".meta"))
				continue;
			
			CarImageEntry entry = CarImageEntry.Decode(file.Name);
            if (entry == null)
            {
                continue;
            }
            entry.Filename = file.Name;
			imageRecords.Add(entry);
		}
	}

	private UnityEngine.Object loadedCarObject
	{
		get;
		set;
	}

	/// <summary>
	/// carLoadStartTime and carModelLoaded track the current batch of distinct models loaded for
	/// CheckSystemUsage.
	/// </summary>
	private float carLoadStartTime = 0.0f;
	private List<string> carModelLoaded = new List<string>();

	/// <summary>
	/// Colours in 0..1 become 0..255 by rounding up, so 0.5 becomes 128. renderTextureNumber comes
	/// from game config with a default of 0; it is part of the key, so changing it makes every old
	/// file miss.
	/// </summary>
	public IEnumerator IRenderCarToTexture(CarInfo carInfo, System.Action<Texture> callback, int width, int height, float topColor = 0.0f, float botColor = 0.0f)
    {
		int topColorInt = Mathf.CeilToInt(topColor * 255.0f);
		int botColorInt = Mathf.CeilToInt(botColor * 255.0f);

		S_Car carType = GameData.Instance.GetCarType (carInfo.Cartype);
		string carName = (carType != null) ? carType.ModelHigh : string.Empty;
        int renderTextureNumber = (int)GameData.Instance.GetVConstNumber("renderTextureNumber", 0);
        var searchEntry = new CarImageEntry
        {
			CarType = carInfo.Cartype,
			ColorTableIndex = carInfo.ColorIndex,
			DecalIndex = carInfo.DecalIndex,
			PlateName = carInfo.PlateName,
			ImageWidth = width,
			ImageHeight = height,
			TopColor = topColorInt,
			BottomColor = botColorInt,
			
			CarName = carName,
            RenderTextureNumber = renderTextureNumber
        };

		// Only the first matching record is used. If its file is gone, the loop breaks and the car
		// is rendered again, which adds another record.
		foreach (var entry in imageRecords)
		{
            if (!searchEntry.Equals(entry))
            {
                continue;
            }

			searchEntry.Filename = entry.Filename;

			if (searchEntry.Filename != null)
			{
                string fullName = RootDirectory + "/" + searchEntry.Filename;
				
                if (System.IO.File.Exists(fullName))
				{
					// read bytes and load and return
					System.IO.FileStream file = System.IO.File.Open(fullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					byte[] readBytes = new byte[file.Length];
					int byteToRead = 0;
					// Reads until the whole file is in, and stops early on a zero-length read. A
					// short read shows a notice but still decodes whatever bytes arrived.
					while(byteToRead < file.Length)
					{
						int n = file.Read(readBytes, byteToRead, readBytes.Length - byteToRead);
						if (n <= 0)
						{
							break;
						}
						byteToRead += n;
					}

					if (byteToRead != file.Length)
					{
						PopupManager.GetInstance().AddSimpleNotice(string.Format("length : {0} / readBytes : {1}", file.Length, byteToRead), 1);
					}

					file.Close();
					Texture2D outputTexture = null;

					// The 4x4 size is a placeholder that LoadImage replaces with the PNG's own
					// size. Apply(false, true) then drops the CPU-side copy, which makes the
					// texture unreadable afterwards.
					outputTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
					outputTexture.LoadImage(readBytes);
					outputTexture.Apply(false, true);
					if( callback != null )
					{
						callback(outputTexture);
					}
					
					yield break;
				}
                break;
			}
		}

		// Reached when no record matched or the matched file was missing.
		yield return StartCoroutine(IRenderCarToTextureInternal(searchEntry, carInfo, false, callback));
	}

	private void CheckSystemUsage(CarImageEntry entry)
	{
		if (entry == null)
		{
			return;
		}

		S_Car carType = GameData.Instance.GetCarType (entry.CarType);
		
		// Don't unload
		if (SystemInfo.systemMemorySize >= 1024)
		{
			return;
		}
		
		// new entry
		if (carModelLoaded.Count == 0 || Time.realtimeSinceStartup - carLoadStartTime >= 5f)
		{
			carLoadStartTime = Time.realtimeSinceStartup;
			carModelLoaded.Clear();
		}
		
		if (carModelLoaded.IndexOf(carType.ModelHigh) == -1)
		{
			carModelLoaded.Add(carType.ModelHigh);
		}
		
		// Unloads assets once 5 distinct models load within 5 seconds of the first one in a batch.
		// The clock starts when the list is empty or the 5 seconds have passed.
		if( Time.realtimeSinceStartup - carLoadStartTime < 5f && carModelLoaded.Count >= 5)
		{
			// unload + clear
			carLoadStartTime = 0;
			carModelLoaded.Clear();
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// The search entry from IRenderCarToTexture is rendered and then stored as a new record.
	/// </summary>
	private IEnumerator IRenderCarToTextureInternal(CarImageEntry entry, CarInfo carInfo, bool useOpaque, System.Action<Texture> callback)
	{
		CheckSystemUsage(entry);

		Texture2D outputTexture = null;
		
		if (entry != null)
		{
			// Removes any car left from an earlier render, so only one car sits under carPosition.
			if (carGO != null)
			{
				GameObject.Destroy(carGO);
			}
			
            // Turns the stored 0..255 values back into grey levels for the background plane's
            // corners, top and bottom.
            float bpTopColor = entry.TopColor / 255.0f;
            float bpBotColor = entry.BottomColor / 255.0f;
	
			S_Car carType = GameData.Instance.GetCarType (entry.CarType);
			
			UnityEngine.Object loadedObject = null;
			// Waits for the prefab at Car/Prefab/{ModelHigh}/{ModelHigh}_MAIN. If the load fails,
			// loadedObject stays null and rendering is skipped.
			yield return ResourceManager.Instance.StartCoroutine( ResourceManager.Instance.ILoadAsync( "Car/Prefab/" + carType.ModelHigh + "/" + carType.ModelHigh + "_MAIN",
                                                                   (UnityEngine.Object obj, object param) => { loadedObject = obj; },
                                                                   false, null, null ));

			if (loadedObject != null)
			{	
				carGO = GameObject.Instantiate(loadedObject) as GameObject;
				try {
					carGO.name = "CAR";
					carGO.transform.parent = carPosition;
					carGO.transform.localScale = Vector3.one;
					carGO.transform.localPosition = Vector3.zero;
					carGO.transform.localRotation = Quaternion.identity;

					CarColor carColorGO = carGO.GetComponent<CarColor>();
					
					if (carColorGO != null)
					{
						carColorGO.SetColor(carInfo);
						carColorGO.SetNumPlateText(GameData.Instance.GetCarPlateName(carInfo));
						carColorGO.SetDecal (carInfo);
					}
					
            		// The background colour and viewport rect are overridden only for this render
            		// and are restored right after Render.
            		Color bgColorBackup = carCamera.backgroundColor;
					carCamera.backgroundColor = Color.clear;
					
					BackgroundPlane bp = carCamera.GetComponent<BackgroundPlane>();
					
					if (null != bp)
					{
                        bp.topLeftColor = new Color(bpTopColor, bpTopColor, bpTopColor, 1.0f);
                        bp.topRightColor = new Color(bpTopColor, bpTopColor, bpTopColor, 1.0f);
                        bp.btmLeftColor = new Color(bpBotColor, bpBotColor, bpBotColor, 1.0f);
                        bp.btmRightColor = new Color(bpBotColor, bpBotColor, bpBotColor, 1.0f);

                        bp.setMeshColors();
					}
	
					Rect rectBackup = carCamera.rect;
					carCamera.rect = new Rect(0, 0, 1, 1);
	
					// The temporary target has the entry's pixel size and a 24-bit depth buffer.
					// It is released after being copied into a Texture2D.
					RenderTexture renderTexture = RenderTexture.GetTemporary(entry.ImageWidth, entry.ImageHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
					renderTexture.filterMode = FilterMode.Bilinear;
					renderTexture.useMipMap = false;
					renderTexture.generateMips = false;
					carCamera.targetTexture = renderTexture;
					carCamera.Render();
					carCamera.targetTexture = null;
					
					carCamera.backgroundColor = bgColorBackup;
					carCamera.rect = rectBackup;
					outputTexture = CommonFunction.RenderTextureToTexture2D(renderTexture, entry.ImageWidth, entry.ImageHeight);
					RenderTexture.ReleaseTemporary(renderTexture);
				} catch (Exception) {
				} finally {
					if (carGO != null) {
						GameObject.DestroyImmediate(carGO);
						carGO = null;
					}
				}
				
				loadedCarObject = null;
			}
		}
		
		// The callback gets null when the prefab failed to load or rendering threw.
		if( callback != null )
		{
			callback( outputTexture );
		}

		// Saving waits one frame after the callback. The entry is then added even when
		// outputTexture is null and no file was written, so a later lookup finds the missing file
		// and renders again.
		yield return null;

		if (entry != null)
		{
			string filename = CarImageEntry.Encode(entry);
			SaveTextureToPath (outputTexture, filename);
			
			entry.Filename = filename;
			imageRecords.Add(entry);
		}
	}

	/// <summary>
	/// Write and encode errors, including a null texture, are ignored.
	/// </summary>
	private void SaveTextureToPath(Texture2D texture, string filename)
	{
        try
        {
            System.IO.File.WriteAllBytes(RootDirectory + "/" + filename, texture.EncodeToPNG());
        }
        catch (Exception)
        { }
	}
	
	/// <summary>
	/// Deletes the CarImageManager, CarImageManager2 and CarImageManager3 sibling folders, leaving
	/// only the current dirString folder.
	/// </summary>
	private void CheckDirectoryExist()
	{
		var rootDir = RootDirectory;
		
		if (!System.IO.Directory.Exists(rootDir)) 
		{ 
			System.IO.Directory.CreateDirectory(rootDir);
		}


		// remove unneeded old version CarImageManager files
		string dirPath = Application.temporaryCachePath + "/CarImageManager";
		RemoveDirectoryIfExist(dirPath);

		dirPath = Application.temporaryCachePath + "/CarImageManager2";
		RemoveDirectoryIfExist(dirPath);

		dirPath = Application.temporaryCachePath + "/CarImageManager3";
		RemoveDirectoryIfExist(dirPath);
	}
	
	/// <summary>
	/// Deletes only the top-level files and then calls the non-recursive DirectoryInfo.Delete,
	/// which throws if any subfolder remains.
	/// </summary>
	private void RemoveDirectoryIfExist(string dir)
	{
		if (System.IO.Directory.Exists(dir)) 
		{ 
			System.IO.DirectoryInfo oldDir = new System.IO.DirectoryInfo(dir);
			if (oldDir != null)
			{
				foreach(System.IO.FileInfo oldFile in oldDir.GetFiles()) 
				{
					oldFile.Delete();
				}					
				
				oldDir.Delete();
				oldDir = null;
			}		
		}
	}
}
