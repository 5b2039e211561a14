/*
 * Loads a car model and keeps decal objects in step with a list of DecalData. A camera renders
 * into a RenderTexture that is shown on the mini map and, each frame, assigned as carBody's
 * texture. Decals live in two parallel lists, where one index names both an entry's data and its
 * scene object, so add, update and remove always change both.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureMaker : MonoBehaviour {

	public Camera renderCamera;
	private RenderTexture renderTex;
	public GameObject car;
	public GameObject carBody;
	public GameObject body;
	public GameObject miniMap;
	public string carName;
	private string decalPath = "Image/etc/";
	public List<GameObject> decalObjectList = new List<GameObject>();
	public List<DecalData> decalList = new List<DecalData>();

	/// <summary>
	/// Runs the API in order: one decal is added at index 0, moved and shrunk from scale 200 to 50,
	/// then removed.
	/// </summary>
	void Start()
	{
		CameraSetting();
		LoadCar("Prefabs/Main/Car/AUDI_A3");
		AddDecal(new DecalData("effect1", new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(200.0f, 200.0f, 200.0f)));
		UpdateDecal(new DecalData("effect1", new Vector3(10.0f, 0.0f, 10.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(50.0f, 50.0f, 50.0f)), 0);
		RemoveAtDecal(0);
	}

	void CameraSetting()
	{
		renderTex = new RenderTexture(1024, 1024, 24);
		renderCamera.targetTexture = renderTex;
		renderCamera.Render();
		miniMap.renderer.material.mainTexture = renderTex;
	}

	public void LoadCar(string carName)
	{
		this.carName = carName;
		Object prefab = ResourceManager.Instance.Load(carName, null);
		if (prefab == null)
			return;

		GameObject carObject = null;
		carObject = Instantiate(prefab) as GameObject;
		carObject.transform.parent = car.transform;
		carObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		carObject.transform.localScale = new Vector3(256.0f, 256.0f, 256.0f);
		carObject.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);

		// Finds the child whose name contains "_body" and shows its own texture on body before
		// Update replaces carBody's texture with the render texture.
		carBody = Utility.FindChildObjectByName(carObject, "_body", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);
		body.renderer.material.mainTexture = carBody.renderer.material.GetTexture("_MainTex");
	}

	public void AddDecal(DecalData decal)
	{
		if (decal.textureName == null || decal.textureName.Equals(string.Empty))
			return;

		Object prefab = ResourceManager.Instance.Load("Prefabs/Decal/Decal", null);
		if (prefab == null)
			return;

		GameObject decalObject = null;
		// Transform values are set before parenting, so they act as world values, and Unity keeps
		// that world pose when the parent is assigned.
		decalObject = Instantiate(prefab) as GameObject;
		decalObject.transform.localPosition = decal.position;
		decalObject.transform.localRotation = Quaternion.Euler(decal.rotation.x, decal.rotation.y, decal.rotation.z);
		decalObject.transform.localScale = decal.scale;
		decalObject.transform.parent = gameObject.transform;
		decalObject.renderer.material.mainTexture = ResourceManager.Instance.Load(decalPath + decal.textureName, null) as Texture;

		// The lists grow only here, after the early returns, which keeps their indices aligned.
		decalList.Add(decal);
		decalObjectList.Add(decalObject);
	}

	public void AddDecalList(DecalData[] decal)
	{
		for (int i = 0; i < decal.Length; i++)
		{
			AddDecal(decal[i]);
		}
	}

	public void UpdateDecal(DecalData decal, int index)
	{
		if (index >= decalList.Count)
			return;
		if (index >= decalObjectList.Count)
			return;

		decalList[index] = decal;
		decalObjectList[index].transform.localPosition = decal.position;
		decalObjectList[index].transform.localRotation = Quaternion.Euler(decal.rotation.x, decal.rotation.y, decal.rotation.z);
		decalObjectList[index].transform.localScale = decal.scale;
		// A null or empty texture name keeps the current texture, while the transform is always
		// replaced.
		if (decal.textureName != null && !decal.textureName.Equals(string.Empty))
		{
			decalObjectList[index].renderer.material.mainTexture = ResourceManager.Instance.Load(decalPath + decal.textureName, null) as Texture;
		}
	}

	public void UpdateDecalList(DecalData[] decal, int startIndex)
	{
		for (int i = 0; i < decal.Length; i++)
		{
			// Array entry i goes to slot startIndex + i; for example, startIndex 2 with three
			// entries updates slots 2, 3 and 4.
			UpdateDecal(decal[i], i + startIndex);
		}
	}

	public void RemoveAtDecal(int index)
	{
		if (index >= decalList.Count)
			return;
		if (index >= decalObjectList.Count)
			return;

		decalList.RemoveAt(index);
		// Destroy takes effect later in the frame, so the object is read from the list before its
		// slot is removed.
		Destroy(decalObjectList[index]);
		decalObjectList.RemoveAt(index);
	}

	public void RemoveAllDecal()
	{
		decalList.Clear();
		for (int i = 0; i < decalObjectList.Count; i++)
		{
			Destroy(decalObjectList[i]);
		}
		decalObjectList.Clear();
	}

	public void SaveXMLDecalData(string name)
	{
	}

	public void LoadXMLDecalData(string name)
	{
	}

	public void SaveServerDecalData(string name)
	{
	}

	public void LoadServerDecalData(string name)
	{
	}

	void Update()
	{
		if (renderTex != null)
		{
			carBody.renderer.material.mainTexture = renderTex;
		}
	}
}
