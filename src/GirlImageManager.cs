/*
 * Produces the small portrait textures for each girl, either by rendering her live model or by
 * loading a pre-made asset. A one-time probe, stored in PlayerPrefs under a version-specific key,
 * decides per device between Static assets and Procedural rendering. In Procedural mode each
 * rendered cell is written as a PNG under persistentDataPath. Alongside it, a metadata string of
 * her dress, pattern, emotion and accessories is saved. A request renders again only when that
 * string differs from the stored one, and otherwise reads the cached file. Awake publishes the
 * singleton and purges image folders and keys from older layouts.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Brivavel;

public class GirlImageManager : MonoBehaviour
{
	/// <summary>
	/// Numeric values go into file names, asset paths and PlayerPrefs keys (GIRLMAIN_CELL becomes
	/// "_2"), so changing them orphans cached files. COUNT bounds the key-clearing loop.
	/// </summary>
	public enum IMAGE_TYPE
	{
		NONE = 0,
		GIRLMAIN_CELL = 2,
		GIRLGIFT_CELL = 3,

		COUNT = 4
	}
	/// <summary>
	/// Cached result of the probe, filled in by ICheckGirlImageComposeCap before either public
	/// coroutine branches on it.
	/// </summary>
	private GirlImageComposeType girlImageCompose;
	private bool useSavedFile = true;
	/// <summary>
	/// Subfolder of persistentDataPath that holds the rendered PNGs.
	/// </summary>
	private string imageDirString = "GirlImage2";
	/// <summary>
	/// Older folders that DeleteOldVersionFiles removes on start-up.
	/// </summary>
	private string[] oldImageDirStringArray = new string[] { "GirlImageManager", "GirlImage"};
	private static GirlImageManager _instance = null;
	public static GirlImageManager Instance { get { return _instance; } }
	public void SetUseSavedFile(bool _useSavedFile) { useSavedFile = _useSavedFile; }
	void Awake()
	{
		_instance = this;
		DeleteOldVersionFiles();
	}

	void OnDestroy() { _instance = null; }

	/// <summary>
	/// Appending the game version makes the probe run again after each version change.
	/// </summary>
	private string GirlImageComposeKey { get {return "GirlImageCompose_" + GameData.GetVersionString();} }
	/// <summary>
	/// Restores the stored mode. If it is undetermined, renders the main cell of each girl in a
	/// fixed list and measures how transparent it is. In a 180x180 render (32400 pixels), 29160 or
	/// more pixels with alpha below 5 count as a failed render. The first failure stops the loop
	/// and selects Static. A girl whose prefab fails to load leaves bCheck unchanged, so she is
	/// skipped. The outcome is persisted, so the probe runs once per version key.
	/// </summary>
	IEnumerator ICheckGirlImageComposeCap()
	{
		string key = GirlImageComposeKey;
		if (!PlayerPrefs.HasKey(key)) girlImageCompose = GirlImageComposeType.Undetermined;
		else girlImageCompose = (GirlImageComposeType)PlayerPrefs.GetInt(key);
		if (girlImageCompose == GirlImageComposeType.Undetermined)
		{
			int[] girlList = new int[]{20101,20102,20103,20104,20105,20106,20107};
			bool bCheck = true;
			foreach (int girlID in girlList)
			{
				MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
				Object obj = null;
				yield return  StartCoroutine(ResourceManager.Instance.ILoadAsync( "Girl/Girl_" + myGirlInfo.Girlid.ToString(), delegate(Object _obj, object param) { obj = _obj; }, false));
				if ( obj != null )
				{
					GameObject girlObject = GameObject.Instantiate(obj) as GameObject;
					UIGirl uiGirl = girlObject.GetComponent<UIGirl>();
					Texture2D texture = GetGirlImageTexture(uiGirl, IMAGE_TYPE.GIRLMAIN_CELL);
					GameObject.DestroyImmediate(girlObject);
					// Histogram of alpha values. Buckets 0 to 4 are summed below as
					// near-transparent.
					int[] colorTable = new int[256];
					for (int i=0; i<256; i++) colorTable[i] = 0;
					Color32[] colors = texture.GetPixels32();
					foreach (Color32 c in colors) colorTable[c.a]++; 
					GameObject.DestroyImmediate(texture);
					int count = 0;
					for (int i=0; i<5; i++) count += colorTable[i];
					float zeroRate = (float)count / (float)colors.Length;
					bCheck = zeroRate < 0.9f;
				}
				if (!bCheck) break;
			}
			girlImageCompose = bCheck ? GirlImageComposeType.Procedural : GirlImageComposeType.Static;
			PlayerPrefs.SetInt(key, (int)girlImageCompose);
		}
	}
	/// <summary>
	/// The callback's bool is true when the texture was just rendered and false when it came from a
	/// saved file or a static asset.
	/// </summary>
	public IEnumerator GetGirlImage(MyGirlInfo myGirlInfo, IMAGE_TYPE imageType, System.Action<Texture2D, bool> callback)
	{
		// Awaited so that girlImageCompose is determined before the path is chosen.
		yield return StartCoroutine(ICheckGirlImageComposeCap());

		if (girlImageCompose == GirlImageComposeType.Static)
		{
			LoadStaticGirlImage(myGirlInfo, imageType, callback);
		}
		else
		{
			if( CheckImageRenderNeeded(myGirlInfo, imageType) == true )
			{
				yield return StartCoroutine( IReloadImage(myGirlInfo, imageType, callback) );
			}
			else
			{
				yield return StartCoroutine( ILoadGirlImage(myGirlInfo, imageType, callback) );
			}
		}
	}

	/// <summary>
	/// Positions the girl's layer and renders her into a cell of fixed size. The main cell is
	/// 180x180 with a mask, and the gift cell is 312x260 unmasked. Any other type leaves
	/// renderTexture null, so the result is null. The caller owns the returned texture and must
	/// destroy it.
	/// </summary>
	public Texture2D GetGirlImageTexture(UIGirl uiGirl, GirlImageManager.IMAGE_TYPE imageType)
	{
		GirlImageBuilder builder = new GirlImageBuilder();
		int outputWidth = 4;
		int outputHeight = 4;
		int girlPosX = 0;
		int girlPosY = 0;
		Color bgColor = new Color(0, 0, 0, 0);
		RenderTexture renderTexture = null;
		Texture2D outputTexture = null;
		switch (imageType)
		{
			case IMAGE_TYPE.GIRLMAIN_CELL:
				uiGirl.SetTransformCenter(1f, 1f, false);
				outputWidth = 180;
				outputHeight = 180;
				// Negating the layer's x offset moves her back to the horizontal centre. The
				// vertical offset is shifted down 20 for the main cell and up 20 for the gift
				// cell.
				girlPosX = -(int)uiGirl.girlLayer.transform.localPosition.x;
				girlPosY = (int)uiGirl.girlLayer.transform.localPosition.y - 20;
				Texture girlMask = ResourceManager.Instance.Load("Image/etc/girlMaskCircle180") as Texture;
				builder.SetMask(girlMask);
				renderTexture = builder.Build(uiGirl, outputWidth, outputHeight, new Vector2(girlPosX, girlPosY), bgColor) as RenderTexture;
				break;
			case IMAGE_TYPE.GIRLGIFT_CELL:
				uiGirl.SetTransformCenter(1f, 1f, false);
				outputWidth = 312;
				outputHeight = 260;
				girlPosX = -(int)uiGirl.girlLayer.transform.localPosition.x;
				girlPosY = (int)uiGirl.girlLayer.transform.localPosition.y + 20;
				builder.SetMask(null);
				renderTexture = builder.Build(uiGirl, outputWidth, outputHeight, new Vector2(girlPosX, girlPosY), bgColor) as RenderTexture;
				break;
		}
		if (renderTexture != null)
		{
			outputTexture = CommonFunction.RenderTextureToTexture2D(renderTexture, outputWidth, outputHeight);
		}
		return outputTexture;
	}


	/// <summary>
	/// Re-renders every girl in the user's graph and reports progress as (i+1)/count, so the third
	/// of four girls reports 0.75. With skipIfImageExist, only the main-cell metadata is checked to
	/// decide whether to render.
	/// </summary>
	public IEnumerator ReloadAllImage(bool skipIfImageExist, System.Action<float> callback=null)
	{
		// Same awaited probe as in GetGirlImage; Static devices skip rendering entirely.
		yield return StartCoroutine(ICheckGirlImageComposeCap());
		if (girlImageCompose == GirlImageComposeType.Static) yield break;
		if (GameData.Instance.user != null)
		{
			GGraph girlGraph = GameData.Instance.user.Ggraph;
			if (girlGraph != null)
			{
				for (int i=0; i<girlGraph.GnodeCount; i++)
				{
					int girlID = girlGraph.GetGnode(i).GirlInfo.Girlid;
					MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo( girlID );
					if (!skipIfImageExist || CheckImageRenderNeeded(myGirlInfo, IMAGE_TYPE.GIRLMAIN_CELL) == true)
					{
						// NONE matches neither cell type, so both PNGs are written but no texture
						// is kept, and both are destroyed inside IReloadImage.
						yield return StartCoroutine( IReloadImage(myGirlInfo, IMAGE_TYPE.NONE, null) );
					}
					if (callback != null) callback((float)(i+1)/girlGraph.GnodeCount);
				}
			}
		}

		if (CommonFunction.CheckUnloadUnusedAssets(CommonFunction.UNLOAD_TYPE.RELOAD_ALL_GIRL_IMAGE))
		{
			yield return Resources.UnloadUnusedAssets(); 
		}
	}

	/// <summary>
	/// Loads a bundled asset named "{girlid}_{type}", for example "7_2" for girl 7's main cell. The
	/// callback gets false because nothing was rendered.
	/// </summary>
	public void LoadStaticGirlImage(MyGirlInfo myGirlInfo, IMAGE_TYPE imageType, System.Action<Texture2D, bool> callback)
	{
		string targetStr = myGirlInfo.Girlid.ToString() + "_" + ((int)imageType).ToString();
		Texture t = ResourceManager.Instance.Load("Image/GirlImage/" + targetStr) as Texture;
		if (callback != null) callback((Texture2D)t, false);
	}
	/// <summary>
	/// Key format is "G{girlid}_{type}". A null info yields just "G".
	/// </summary>
	private string MakeMetaKeyString(MyGirlInfo myGirlInfo, IMAGE_TYPE imageType)
	{
		string str = "G";
		if (myGirlInfo != null)
		{
			str += myGirlInfo.Girlid.ToString();
			str += "_" + ((int)imageType).ToString();
		}
		return str;
	}
	/// <summary>
	/// Builds the value compared against the stored one. It joins the dress static item ID, then
	/// the pattern name and colour, then an emotion code, then the four accessory static IDs. A
	/// visible, positive special dress takes precedence over the normal dress, and with neither the
	/// ID is -1. Love and Nervous both write Love's code, so switching between them does not
	/// trigger a render. Emotions outside the switch add nothing.
	/// </summary>
	private string MakeMetaString(MyGirlInfo myGirlInfo, IMAGE_TYPE imageType)
	{
		string str = string.Empty;
		if (myGirlInfo != null)
		{
			int dressItemID = -1;
			long girlItemID = -1;
			if (myGirlInfo.HasSpecialDressSlot == true && myGirlInfo.SpecialDressSlot > 0 && myGirlInfo.SpecialDressVisibleCheck == true)
			{
				girlItemID = myGirlInfo.SpecialDressSlot;
				dressItemID = GameData.Instance.GetSGirlItemIdByGirlItemID(girlItemID);
			}
			else if ( myGirlInfo.HasDressSlot == true && myGirlInfo.DressSlot > 0)
			{
				girlItemID = myGirlInfo.DressSlot;
				dressItemID = GameData.Instance.GetSGirlItemIdByGirlItemID(girlItemID);
			}
			str += dressItemID.ToString();

			GirlItemInfo girlItemInfo = GameData.Instance.GetGirlItemInfo(girlItemID);

			if( girlItemInfo != null)
			{
				if(girlItemInfo.HasPatternName == true)
				{
					str += "_" + girlItemInfo.PatternName.ToString();
				}
				if(girlItemInfo.HasPatternColor == true)
				{
					str += "_" + girlItemInfo.PatternColor.ToString();
				}
			}
			switch ((EnumEmotion)myGirlInfo.Emotion)
			{
				case EnumEmotion.Normal: str += "_" + ((int)EnumEmotion.Normal).ToString(); break;
				case EnumEmotion.Naked:  str += "_" + ((int)EnumEmotion.Naked).ToString(); break;
				case EnumEmotion.Love:
				case EnumEmotion.Nervous:  str += "_" + ((int)EnumEmotion.Love).ToString(); break;
			}
			str += "_" + GameData.Instance.GetSGirlItemIdByGirlItemID(myGirlInfo.AccessorySlot1);
			str += "_" + GameData.Instance.GetSGirlItemIdByGirlItemID(myGirlInfo.AccessorySlot2);
			str += "_" + GameData.Instance.GetSGirlItemIdByGirlItemID(myGirlInfo.AccessorySlot3);
			str += "_" + GameData.Instance.GetSGirlItemIdByGirlItemID(myGirlInfo.AccessorySlot4);
		}
		return str;
	}
	/// <summary>
	/// Result looks like "{persistentDataPath}/GirlImage2/{girlid}_{type}.png".
	/// </summary>
	private string MakeFileNameString(MyGirlInfo myGirlInfo, IMAGE_TYPE imageType)
	{
		string str = Application.persistentDataPath + "/" + imageDirString + "/";
		str += myGirlInfo.Girlid.ToString();
		str += "_" + ((int)imageType).ToString();
		str += ".png";
		return str;
	}
	/// <summary>
	/// A girl never rendered has no stored key, so the comparison reports a change and she is
	/// rendered.
	/// </summary>
	private bool CheckImageRenderNeeded(MyGirlInfo myGirlInfo, IMAGE_TYPE imageType)
	{
		string newMetaStr = MakeMetaString(myGirlInfo, imageType);
		string oldMetaStr = PlayerPrefs.GetString(MakeMetaKeyString(myGirlInfo, imageType));
		return !string.Equals(newMetaStr, oldMetaStr);
	}
	/// <summary>
	/// Builds a temporary UIGirl at z -1000 with her current face. It renders both cell types
	/// whatever type was requested and saves each PNG and its metadata. Only the requested type's
	/// texture survives, is handed to the callback and is owned by the caller. The other textures
	/// are destroyed. Each type has its own try block, so a failure in one still lets the other be
	/// written. Metadata is saved only after its file write returns, so a failed write forces a
	/// render next time. The callback runs even when the model could not be built, with a null
	/// texture.
	/// </summary>
	private IEnumerator IReloadImage(MyGirlInfo myGirlInfo, IMAGE_TYPE imageType, System.Action<Texture2D, bool> callback)
	{
		GameObject girlObject = null;
		Texture2D outputTexture = null;
		UIGirl uiGirl = null;
		yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(myGirlInfo.Girlid, myGirlInfo, null, null, false, false, delegate(UIGirl _uiGirl) {
			uiGirl = _uiGirl;
			if (uiGirl)
			{
				uiGirl.transform.localPosition = new Vector3(0f, 0f, -1000f);
				uiGirl.SetFaceByGirlInfo(myGirlInfo);
			}
		}));

		if (uiGirl)
		{
			if (Directory.Exists(Application.persistentDataPath + "/" + imageDirString + "/") == false)
			{
				Directory.CreateDirectory(Application.persistentDataPath + "/" + imageDirString + "/");
			}
			string fName = string.Empty;
			Texture2D tex = null;

			try
			{
				fName = MakeFileNameString(myGirlInfo, IMAGE_TYPE.GIRLMAIN_CELL);
				tex = GetGirlImageTexture(uiGirl, IMAGE_TYPE.GIRLMAIN_CELL);
				if (imageType == IMAGE_TYPE.GIRLMAIN_CELL) outputTexture = tex;
				File.WriteAllBytes(fName, tex.EncodeToPNG());
				PlayerPrefs.SetString(MakeMetaKeyString(myGirlInfo, IMAGE_TYPE.GIRLMAIN_CELL), MakeMetaString(myGirlInfo, IMAGE_TYPE.GIRLMAIN_CELL));
			} 
			catch(System.Exception e)
			{
			}
			if (tex != null && tex != outputTexture) GameObject.DestroyImmediate(tex);

			try
			{
				fName = MakeFileNameString(myGirlInfo, IMAGE_TYPE.GIRLGIFT_CELL);
				tex = GetGirlImageTexture(uiGirl, IMAGE_TYPE.GIRLGIFT_CELL);
				if (imageType == IMAGE_TYPE.GIRLGIFT_CELL) outputTexture = tex;
				File.WriteAllBytes(fName, tex.EncodeToPNG());
				PlayerPrefs.SetString(MakeMetaKeyString(myGirlInfo, IMAGE_TYPE.GIRLGIFT_CELL), MakeMetaString(myGirlInfo, IMAGE_TYPE.GIRLGIFT_CELL));
			}
			catch (System.Exception e)
			{
			}
			if (tex != null && tex != outputTexture) GameObject.DestroyImmediate(tex);

			GameObject.Destroy(uiGirl.gameObject);
		}
		if (callback != null) callback(outputTexture, true);
		yield return null;
	}

	/// <summary>
	/// Reads the whole cached PNG, looping because Read may return fewer bytes than asked. A short
	/// read only shows a notice and still decodes what was read. LoadImage resizes the 4x4
	/// placeholder to the PNG's size. A missing file falls back to rendering.
	/// </summary>
	private IEnumerator ILoadGirlImage(MyGirlInfo myGirlInfo, IMAGE_TYPE imageType, System.Action<Texture2D, bool> callback)
	{
		string fName = MakeFileNameString(myGirlInfo, imageType);
		Texture2D outputTexture = null;
		if (File.Exists(fName))
		{
			FileStream file = File.Open(fName, FileMode.Open, FileAccess.Read, FileShare.Read);

			byte[] bytes = new byte[file.Length];
			int readBytes = 0;
			while (readBytes < file.Length)
			{
				int n = file.Read(bytes, readBytes, (bytes.Length - readBytes));
				if (n <= 0) break;
				else readBytes += n;
			}
			if (readBytes != file.Length)
			{
				PopupManager.GetInstance().AddSimpleNotice("length : " + file.Length + " / readBytes : " + readBytes, 1f);
			}
			outputTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			outputTexture.LoadImage(bytes);
			yield return null;
			file.Close();
			if (callback != null) callback(outputTexture, false);
		}
		else
		{
			yield return StartCoroutine(IReloadImage(myGirlInfo, imageType, callback));
		}
	}

	/// <summary>
	/// Files are deleted first because DirectoryInfo.Delete() without arguments only removes an
	/// empty directory. Metadata keys are cleared only when at least one old folder existed, so the
	/// next requests render again.
	/// </summary>
	private void DeleteOldVersionFiles()
	{
		bool bExistOldImage = false;
		foreach (string dirStr in oldImageDirStringArray)
		{
			string path = Application.persistentDataPath + "/" + dirStr + "/";
			if (Directory.Exists(path))
			{
				bExistOldImage = true;
				DirectoryInfo dir = new DirectoryInfo(path);
				if (dir != null)
				{
					foreach (FileInfo fi in dir.GetFiles())
					{
						fi.Delete();
					}
					dir.Delete();
					dir = null;
				}
			}
		}
		if (bExistOldImage)
		{
			// delete all keys
			DeleteAllKeys();
		}
	}
	private void DeleteAllKeys()
	{
		List<int> basicGirlIDList = GameData.Instance.GetBasicGirlIDList();
		foreach (int girlID in basicGirlIDList)
		{
			for (int i = (int)IMAGE_TYPE.NONE+1; i < (int)IMAGE_TYPE.COUNT; ++i)
			{
				// A throwaway info carrying only the girl ID is enough, since MakeMetaKeyString
				// reads nothing else. The loop covers values 1 to 3.
				string str = MakeMetaKeyString(MyGirlInfo.CreateBuilder().SetGirlid(girlID).Build(), (IMAGE_TYPE)i);
				PlayerPrefs.DeleteKey(str);
			}
		}
	}
}
