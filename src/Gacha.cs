/*
 * Plays a timed reward-reveal effect: Unity runs Start as a coroutine that waits, reveals the car
 * and item boxes, closes the skip popup, reports through the callback whether the player skipped,
 * and then destroys the object. Callers should set the callback, container texture, car and boxes
 * before the reveal at four seconds. The car loads asynchronously, so if it arrives after the
 * reveal it stays hidden. A shared effect counter goes up in Start and down in OnDestroy. Skipping
 * runs the same completion steps early.
 */
using UnityEngine;
using System.Collections;

public class Gacha : MonoBehaviour {

	//container
	[SerializeField]
	private Texture2D[] container;
	[SerializeField]
	private MeshRenderer	containerMeshRenderer;
	[SerializeField]
	private MeshRenderer	doorMeshRenderer;

	//Object Container
	public GameObject	makeCar;
	public GameObject[]	box;
	public GameObject[]	boxIcon;

	private System.Action<bool> callback;
	private SkipButtonPopup popup;

	private GameObject				car;
	/// <summary>
	/// Becomes true only in SkipGachaEffect and is the value handed to the callback.
	/// </summary>
	private bool					isSkip;
	
	private IEnumerator Start () {
		GameData.Instance.effectCount++;
		var popupManager = PopupManager.GetInstance();
		if(popupManager != null)
		{
			popup = popupManager.AddSkipButtonPopup(gameObject, SkipGachaEffect) as SkipButtonPopup;
		}

		yield return new WaitForSeconds(4.0f);
		ShowItem();
		yield return new WaitForSeconds(2.3f);
		CompletedGachaEffect();
		yield return new WaitForSeconds(1);
		
		// Clearing the callback after the call means the caller is notified once, whichever path
		// ends the effect.
		if(callback != null)
		{
			callback(isSkip);
			callback = null;
		}		
		Destroy(gameObject);	
	}
	
	public void SetCallbackEffectFinish(System.Action<bool> callback)
	{
		this.callback = callback;
	}

	public void LoadMakeCar(StoreResultCellData makeCarData)
	{
		if(makeCarData == null)
		{
			return;
		}

		StartCoroutine(LoadCar(makeCar, makeCarData, delegate(GameObject car) {
			this.car = car;
			car.transform.rotation = Quaternion.Euler(0, 80, 0);
			car.SetActive(false);
		}));
	}
	
	public void LoadBox(StoreResultCellData[] itemData)
	{
		if(itemData == null || itemData.Length <= 0)
		{
			for (int i = 0; i < box.Length; ++i)
			{
				Destroy(box[i]);
			}
			return ;
		}

		// Assumes box has at least as many entries as boxIcon. With 2 items and 3 icons, boxes 0
		// and 1 are hidden until ShowItem, and box 2 is destroyed.
		for (int i = 0; i < boxIcon.Length; ++i)
		{
			if(itemData.Length > i)
			{
				// The item's sprite field is parsed as the integer item type, so a non-numeric
				// value throws here.
				boxIcon[i].renderer.material.SetTexture("_MainTex", GameData.Instance.GetItemTexture(ItemInfo.CreateBuilder().SetItemtype(int.Parse(itemData[i].sprite)).Build()));
				box[i].SetActive(false);
				continue;
			}
			Destroy(box[i]);
		
		}	
	}
	
	public void SetContainer(int grade)
	{
		if(grade == 0)
		{
			return;
		}
		
		// Grade 1 uses container[0]. Grade 0 returns early and keeps the default texture.
		containerMeshRenderer.material.mainTexture = container[grade - 1];
		doorMeshRenderer.material.mainTexture = container[grade - 1];
	}	
	
	public void ShowItem()
	{		
		if(car != null)
		{
			car.SetActive(true);
		}
			
		for (int i = 0; i < boxIcon.Length ; ++i) 
		{			
			// Destroyed boxes compare equal to null in Unity, so they are skipped.
			if(box[i] != null)
			{
				box[i].SetActive(true);
			}
		}	
	}
	
	void OffHeadLight(GameObject target)
	{
		GameObject[] headLights = Utility.FindChildObjectsByName(target, "headlight_", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);
		
		foreach(GameObject item in headLights)
		{
			item.SetActive(false);
			
			MeshRenderer rend = item.GetComponent<MeshRenderer>();
			
			if(rend)
			{
				rend.enabled = false;
			}
		}
	}
	
	IEnumerator LoadCar(GameObject parent, StoreResultCellData carData, System.Action<GameObject> carCallback)
	{
		Object loadObj 	= null;
		// For a car named X, this loads "Car/Prefab/X/X_MAIN". loadObj stays null if nothing is
		// delivered, and then no car is created.
		yield	return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync("Car/Prefab/"+carData.name+"/"+carData.name+"_MAIN", (_obj, param) =>
		{
			loadObj			= _obj;
		}, false, null, null));
		
		if(loadObj != null)
		{
			GameObject carObj	= Instantiate(loadObj) as GameObject;
			if(carObj != null)
			{
				carObj.transform.parent			= parent.transform;
				carObj.transform.localScale		= Vector3.one;
				carObj.transform.localPosition	= Vector3.zero;
				
				OffHeadLight(carObj);
				
				CarInfo carInfo		= carData.carInfo;
				if(carInfo != null)
				{
					var carColorGO = carObj.GetComponent<CarColor>();
					if(carColorGO)
					{
						carColorGO.SetColor(carInfo);
						carColorGO.SetDecal(carInfo);
						// The number plate is shown blank.
						carColorGO.SetNumPlateText(string.Empty);
					}
				}
				
				if (carCallback!=null) carCallback(carObj);
			}
		}
		yield	return	null;
	}
	
	public void SkipGachaEffect()
	{
		isSkip = true;
		CompletedGachaEffect();
		if(callback != null)
		{
			callback (isSkip);
			callback = null;
		}
		if(gameObject != null)
		{
			Destroy(gameObject);
		}
	}
	
	public void CompletedGachaEffect()
	{
		if(popup != null)
		{
			popup.Close(true);
			popup = null;
		}
		
		if(LoadingDialog.Instance != null)
		{
			LoadingDialog.Instance.SetSwallowTouch(false);
		}		
	}

	void OnDestroy()
	{
		if (popup!=null) {
			popup.Clear();
		}
		// Balances the increment at the start of Start.
		GameData.Instance.effectCount--;
	}
}
