/*
 * Renders car prefabs off-screen into textures and caches the results by PhotoInfo ID. On a cache
 * miss, GetPhoto hands a copy of the request to TakeAPicture. TakeAPicture spawns the car through
 * SetCar, renders camera3D into a temporary render texture, reads it back into a Texture2D and
 * removes the car again. carObject holds the car between these steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotoStudio : MonoBehaviour
{
	public Camera camera3D;
	public Camera camera2D;

	private GameObject carObject;

	// hash
	private Dictionary<string, PhotoInfo> photoDictionary;

	public enum PHOTOTYPE 
	{
		NONE = 0,
		GARAGECELL,
		OPPONENTCAR,
		COUNT
	};

	public static PhotoStudio GetInstance()
	{
		// Searches the scene for an object named PhotoStudio on every call.
		return GameObject.Find("PhotoStudio").GetComponent<PhotoStudio>();
	}

	void Awake()
	{
		photoDictionary = new Dictionary<string, PhotoInfo>();
	}

	void Destroy()
	{
	}

	public bool GetPhoto(PhotoInfo photoInfo, out PhotoInfo outPhotoInfo)
	{
		// On a hit, the cached PhotoInfo object itself is returned, so all callers asking with the
		// same ID share one texture.
		bool success = photoDictionary.TryGetValue(photoInfo.GetID(), out outPhotoInfo);

		// first check
		if (success)
			return true;

		// photo copy & save dictionary
		outPhotoInfo = new PhotoInfo(photoInfo);
		// The request is copied, so the caller's object never receives the photo or enters the
		// cache. Failed requests are not cached and are tried again on the next call.
		bool cr = TakeAPicture(outPhotoInfo);
		if (cr)
		{
 			photoDictionary.Add(outPhotoInfo.GetID(), outPhotoInfo);
			return true;
		}
		else
		{
			outPhotoInfo = null;
			return false;
		}
	}

	bool TakeAPicture(PhotoInfo photoInfo)
	{
		// A transparent background means only the car shows in the photo.
		camera3D.backgroundColor = new Color(0, 0, 0, 0);

		int textureWidth = 0, textureHeight = 0;

		switch(photoInfo.type)
		{
		case PHOTOTYPE.GARAGECELL:
			textureWidth = 270;
			textureHeight = 188;
			string prefix = "Prefabs/Main/Car/";
			SetCar(prefix + photoInfo.prefabName);
			SetCarColor(GameData.Instance.GetColorTable2(photoInfo.colorTableID, photoInfo.colorIndex));
	
			break;
		case PHOTOTYPE.OPPONENTCAR:
			textureWidth = 270;
			textureHeight = 188;
			break;
		// NONE and COUNT fail here without rendering anything.
		default:
			return false;
		}

		RenderTexture renderTexture = new RenderTexture(textureWidth, textureHeight, 24);
		renderTexture.filterMode = FilterMode.Bilinear;
		renderTexture.useMipMap = false;

		// take a picture start
		camera3D.enabled = true;
		camera3D.targetTexture = renderTexture;
		camera3D.Render();
		camera3D.targetTexture = null;
		camera3D.enabled = false;

		Texture2D tex = new Texture2D(textureWidth, textureHeight);

		// ReadPixels copies from the active render texture, so it is set before the read and reset
		// after it.
		RenderTexture.active = renderTexture;
		tex.ReadPixels(new Rect(0, 0, textureWidth, textureHeight), 0, 0, false);
		tex.Apply();
		RenderTexture.active = null;

		DestroyImmediate(renderTexture);
		// take a picture end

		photoInfo.photo = tex;

		// delete object
		DestroyImmediate(carObject);
		carObject = null;

		return true;
	}

	public void SetCar(string prefabName)
	{
		// Any previous car is removed first. If the prefab fails to load, carObject stays null.
		if (carObject != null)
		{
			DestroyImmediate(carObject);
			carObject = null;
		}

		Object prefab = ResourceManager.Instance.Load(prefabName);
		if (prefab != null)
		{
			carObject = GameObjectBrivavel.Instantiate(prefab) as GameObject;
			carObject.transform.parent = transform;
			carObject.transform.localScale = Vector3.one;
			carObject.transform.localPosition = Vector3.zero;
		}
	}

	public void SetCarColor(S_Color color)
	{
	}

	public void TestFunction(int textureWidth, int textureHeight, float x, float y, out Texture tex)
	{
		RenderTexture renderTexture = new RenderTexture(textureWidth, textureHeight, 24, RenderTextureFormat.ARGB32);
		renderTexture.filterMode = FilterMode.Bilinear;
		renderTexture.useMipMap = false;

		// take a picture start
		camera2D.enabled = true;
		camera2D.targetTexture = renderTexture;

		camera2D.Render();
		camera2D.targetTexture = null;
		camera2D.enabled = false;

		Texture2D texture = new Texture2D(textureWidth, textureHeight);

		RenderTexture.active = renderTexture;
		texture.ReadPixels(new Rect(0, 0, textureWidth, textureHeight), 0, 0, false);
		texture.Apply();
		RenderTexture.active = null;

		DestroyImmediate(renderTexture);
		// take a picture end

		tex = texture;
	}
}
