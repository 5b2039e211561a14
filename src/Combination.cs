/*
 * Drives one car-combination effect: it loads two source cars and the resulting car under their
 * anchor objects, lets the effect's animators play, then shows a store result popup and destroys
 * itself. Start raises GameData.effectCount and adds a skip button that calls EffectSkip;
 * OnDestroy lowers the count, closes that popup and invokes the finish callback. Any path that
 * destroys the object therefore runs the finish callback, including the early exit in ILoadCars.
 * SetCallbackEffectFinish must be called before destruction, and SetResultPopupData before
 * CompletedCombinationEffect, which reads resultCarInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Combination : MonoBehaviour {
	private string carPath = "Prefabs/Main/Car/";
	[SerializeField]
	private Animator animatorCamera;
	// Effect
	[SerializeField]
	private Animator animatorGear;
	[SerializeField]
	private Animator animatorGearDummy;
	[SerializeField]
	private Animator animatorMakeCar;

	[SerializeField]
	private GameObject[] effect;

	public GameObject carLeft;
	public GameObject carRight;
	public GameObject makeCar;

	public delegate void CallbackEffectFinish ();
	/// <summary>
	/// Invoked from OnDestroy, so it fires once per destroyed effect, whether the effect finished,
	/// was skipped or aborted.
	/// </summary>
	CallbackEffectFinish callback = null;

	/// <summary>
	/// Skip button popup created in Start; OnDestroy closes it so the button never outlives the
	/// effect.
	/// </summary>
	Popup popup = null;

	/// <summary>
	/// Assigned only by SetResultPopupData and read when the effect completes to build the result
	/// popup.
	/// </summary>
	CarInfo resultCarInfo;
	S_Car resultScar = null;

	private IEnumerator Start() {
		GameData.Instance.effectCount++;

		var _popupManager = PopupManager.GetInstance ();
		if (_popupManager != null) {
			// Pressing the button runs EffectSkip, which ends the effect right away.
			popup = _popupManager.AddSkipButtonPopup (gameObject, EffectSkip);
		}
		yield return null;
	}

	// 이펙트 마지막에 실행할 콜백
	public void SetCallbackEffectFinish(CallbackEffectFinish callback) {
		this.callback = callback;
	}

	public void LoadCars(CarInfo carLeftData, CarInfo carRightData) {
		StartCoroutine (ILoadCars (carLeftData, carRightData));
	}

	/// <summary>
	/// Both cars load in parallel coroutines; this method does not wait for them to finish.
	/// </summary>
	IEnumerator ILoadCars(CarInfo carLeftData, CarInfo carRightData) {
		if (carLeftData == null || carRightData == null) {
			// A missing car aborts the whole effect, and the destroy still runs OnDestroy and so
			// the finish callback.
			Destroy (gameObject);
			yield return null;
			yield break;
		}
		StartCoroutine (LoadCar (carLeft, carLeftData, delegate(GameObject car) {
			// Yaw 270 here and 90 for the right car gives the two cars opposite headings.
			car.transform.rotation = Quaternion.Euler (0, 270, 0);
			}));
				
		StartCoroutine (LoadCar (carRight, carRightData, delegate(GameObject car) {
			car.transform.rotation = Quaternion.Euler (0, 90, 0);
			}));
	}

	public void LoadMakeCar(CarInfo makeCarInfo) {
		StartCoroutine (LoadCar (makeCar, makeCarInfo, delegate(GameObject car) {
			car.transform.rotation = Quaternion.Euler (0, 270, 0);
		}));
	}

	// Headlights 자식들 guiTexture Object 및 mesh Renderer를 검색 및 Setting
	void OffHeadLight(GameObject target) {
		// Matches every child whose name contains "headlight_"; each is deactivated and, if it has
		// a MeshRenderer, that renderer is disabled too.
		GameObject[] headLights = Utility.FindChildObjectsByName (target, "headlight_", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);

		for (int i = 0; i < headLights.Length; i++) {
			headLights [i].SetActive (false);
			MeshRenderer meshRenderer = headLights [i].GetComponent<MeshRenderer> ();
			if (meshRenderer) {	// mesh느 존재하면 끕니다..
				meshRenderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Loads the car prefab at the path from carInfo, parents the instance to parent at local
	/// origin with unit scale, turns off headlights and applies color, decal and an empty plate.
	/// carCallback receives the instance, or null when the load or the cast to GameObject fails.
	/// </summary>
	IEnumerator LoadCar(GameObject parent, CarInfo carInfo, System.Action<GameObject> carCallback) {
		GameObject carObject = null;
		var carPath = carInfo.MainPrefabPath ();

		// AssetBundle 내에 Prefab 파일
		Object _object = null;
		// Yielding on ResourceManager's coroutine means the code below runs only after the load
		// callback has set _object.
		yield return ResourceManager.Instance.StartCoroutine (
			ResourceManager.Instance.ILoadAsync(carPath, (Object _obj, System.Object param) => { _object = _obj; }));

		if (_object != null) {
			GameObject carObj = GameObject.Instantiate(_object) as GameObject;
			if(carObj != null) {
				carObj.transform.parent 		= parent.transform ;
				carObj.transform.localScale 	= Vector3.one ;
				carObj.transform.localPosition 	= Vector3.zero ;

				OffHeadLight(carObj);
				CarColor carColor = carObj.GetComponent<CarColor>() ;
				if(carColor) {
					carColor.SetColor(carInfo);
					carColor.SetDecal(carInfo);
					carColor.SetNumPlateText(string.Empty);
				}
				carObject = carObj;
			}
		}

		if (carCallback != null) {
			carCallback (carObject);
		}
	}

	public void EffectSkip() {
		// Speed 100 makes the animators race to their end while the effect objects are hidden and
		// completion is triggered at once.
		animatorCamera.speed = 100;
		animatorGear.speed = 100;
		animatorGearDummy.speed = 100;
		animatorMakeCar.speed = 100;

		if (effect != null) {
			for (int i = 0; i < effect.Length; i++) {
				effect [i].SetActive (false);
			}
		}

		CompletedCombinationEffect ();
	}

	// 결과 팝업 데이터 셋팅 
	public void SetResultPopupData(MsgCombineCarAns msg) {
		resultCarInfo = msg.ResultCarInfo;
		resultScar = GameData.Instance.GetCarType (resultCarInfo.Cartype);
	}

	// 합체 이펙트 완료되면 
	public void CompletedCombinationEffect () {
		string carName = GameData.Instance.GetCarNameWithPostfix (resultCarInfo);

		// The popup lists exactly one entry: the result car.
		StoreResultCellData cellData = new StoreResultCellData (resultCarInfo, 0);
		List<StoreResultCellData> _data = new List<StoreResultCellData> ();
		_data.Add (cellData);

		PopupManager.GetInstance ().AddStoreResultPopup (_data);

		if (gameObject != null) {
			// Destroying runs OnDestroy, which releases the count, the skip popup and the finish
			// callback.
			Destroy(gameObject);
		}
	}

	void OnDestroy () {
		GameData.Instance.effectCount--;

		if (popup != null) {
			popup.Close (true);
		}

		callback ();
	}
}
