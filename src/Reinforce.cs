/*
 * Drives a car reinforcement effect: it loads cars asynchronously under the carTop and makeCar
 * anchors, dresses them with colour and decals with headlights off, and can fast-forward its
 * animators. Start and OnDestroy raise and lower GameData.Instance.effectCount as a pair, and the
 * finish callback set through SetCallbackEffectFinish fires from OnDestroy, so it runs whenever
 * this object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Reinforce : MonoBehaviour
{

	[SerializeField]
	Animator animatorCamera;

	[SerializeField]
	Animator animatorGear;

	[SerializeField]
	Animator animatorGearDummy;

    [SerializeField]
    GameObject[] effect;

    public GameObject carTop;

    public GameObject makeCar;

	string carPath = "Prefabs/Main/Car/";

	public delegate void CallbackEffectFinish(); 
	private CallbackEffectFinish callback;

    private Popup popup;

    IEnumerator Start()
	{
        GameData.Instance.effectCount++;
        yield return null;
    }

	public void SetCallbackEffectFinish(CallbackEffectFinish callback)
	{
		this.callback = callback;
	}

	public void LoadCars(CarInfo carTopData)
	{
		if (carTopData == null)
		{
			// Missing top-car data ends the effect at once by destroying this object, which still
			// fires the finish callback.
			Destroy(gameObject);
			return;
		}

		StartCoroutine(LoadCar(carTop, carTopData, (car) => {
			car.transform.rotation = Quaternion.Euler(90, 0.0f, 0);
		}));
    }

    public void LoadMakeCar(CarInfo makeCarData)
    {
        StartCoroutine(LoadCar(makeCar, makeCarData, (car) =>
        {
            car.transform.rotation = Quaternion.Euler(0, 270.0f, 0);
        }));
    }

    void OffHeadLight(GameObject target)
    {
        var headLights = Utility.FindChildObjectsByName(target, "headlight_", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);
        foreach (var headlight in headLights)
        {
            headlight.SetActive(false);
            // The mesh renderer is switched off as well as the object, so it stays hidden even if
            // the object is activated later.
            var renderer = headlight.GetComponent<MeshRenderer>();
            if (renderer)
            {
                renderer.enabled = false;
            }
        }
    }

	IEnumerator LoadCar(GameObject parent, CarInfo carInfo, System.Action<GameObject> carCallback){
		GameObject carObject = null;
		Object carPrefab = null;
		// The load runs on ResourceManager's coroutine and this waits for it; the lambda only
		// captures the loaded object.
		yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(carInfo.MainPrefabPath(), (_obj, param) => { carPrefab = _obj; }, false));
		if (carPrefab != null)
        {
            GameObject carObj = Instantiate(carPrefab) as GameObject;
			if (carObj != null){
				carObj.transform.parent = parent.transform;
				carObj.transform.localScale = Vector3.one;
				carObj.transform.localPosition = Vector3.zero;
				
				OffHeadLight(carObj);

				var carColor = carObj.GetComponent<CarColor>();
				if (carColor){
					carColor.SetColor(carInfo);
					carColor.SetDecal(carInfo);
					carColor.SetNumPlateText(string.Empty);
				}
				carObject = carObj;
			}
		}

		// carCallback also runs when loading or instantiation fails, and then receives null.
		if (carCallback != null){
			carCallback(carObject);
		}
	}

	public void EffectSkip()
	{
		// Speed 100 plays the camera and gear animations a hundred times faster so they reach
		// their end almost at once.
		animatorCamera.speed = 100;
		animatorGear.speed = 100;
		animatorGearDummy.speed = 100;
        if (effect != null)
        {
            for (int i = 0; i < effect.Length; i++)
            {
                effect[i].SetActive(false);
            }
        }
		CompletedReinforceEffect();
	}

	public void CompletedReinforceEffect()
	{
		
	}

    void OnDestroy()
    {
        GameData.Instance.effectCount--;
        if (popup != null)
            popup.Close(true);

        callback();
    }
}
