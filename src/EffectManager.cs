/*
 * Starts the game's car effects (combination, reinforce, reinforce fail, gacha and area clear) and
 * shows their result popups. Each start hides the main scene's 3D background after saving its type
 * in bgTypeBackup, and makes LoadingDialog swallow touches. The matching completion method, passed
 * to the effect as its finish callback, restores the background and releases touches. Only one
 * background type is saved, so each start overwrites the previous one. The gacha starts play an
 * effect only for a container with a car; otherwise they open the reward popup directly. The
 * reward popups list cars then items and may offer a repurchase from a backed-up buy answer.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour {
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so Instance is null before Start runs and after
	/// destruction.
	/// </summary>
	private static EffectManager _instance	= null;

	private	Cubemap _cubemap = null;
	/// <summary>
	/// Loaded lazily on first access; ClearCubemap drops it so the next access loads it again.
	/// </summary>
	public	Cubemap cubemap {
		get { 
			if(_cubemap == null) { 
				_cubemap = ResourceManager.Instance.Load("Effect/Garage_Cubemap_Full") as Cubemap;
			}
			return _cubemap;
		}
	}

	MainsceneUIManager.BGTYPE bgTypeBackup;

	void Start() {
		GameData.Instance.metaDataState = null;

		_instance = this; 
	}

	public static EffectManager Instance {
		get { return _instance; }
	}

	void OnDestroy() {
		_cubemap = null;
		_instance = null;
	}

	public void ClearCubemap() {
		_cubemap = null;
	}

	private void SetMainSceneBGTypeToNone() {
		// In the Battle scene the global _SpecCube shader texture is pointed at the cubemap,
		// loading it if needed.
		if (Application.loadedLevelName.Equals ("Battle")) {
			Shader.SetGlobalTexture("_SpecCube", cubemap);
		}
		if (MainsceneUIManager.GetInstance () != null) {
			bgTypeBackup = MainsceneUIManager.GetInstance ().Get3DBackgroundType ();
			MainsceneUIManager.GetInstance ().Set3DBackgroundType (MainsceneUIManager.BGTYPE.NONE);
		}
	}

	/// <summary>
	/// Restores whatever SetMainSceneBGTypeToNone saved; before any save this is the enum's default
	/// value.
	/// </summary>
	private void RestoreMainSceneBGType() {
		if (MainsceneUIManager.GetInstance () != null) {
			MainsceneUIManager.GetInstance ().Set3DBackgroundType (bgTypeBackup);
		}
	}

	// 합체 이펙트 실행
	System.Action combinationCompleteCallback = null;
	/// <summary>
	/// The Combination instance is returned so the caller can hand it result data with
	/// SetResultPopupData.
	/// </summary>
	public Combination CombinationEffectStart(CarInfo carLeft, CarInfo carRight, CarInfo makeCar, System.Action _combinationCompleteCallback){
		SetMainSceneBGTypeToNone ();

		combinationCompleteCallback = _combinationCompleteCallback;

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (true);
		}

		// The far-off spawn position keeps the effect away from other scene content.
		GameObject combinationObj 	= (GameObject)GameObject.Instantiate (ResourceManager.Instance.Load ("Prefabs/Effect/combination_car"), new Vector3(-1000,-1000,-1000), Quaternion.identity) ;
		Combination combination		= combinationObj.GetComponent<Combination> ();

		// Combination calls this from its OnDestroy, so cleanup happens even when the effect is
		// skipped or aborted.
		combination.SetCallbackEffectFinish (CompletedCombinationEffect);
		combination.LoadCars (carLeft, carRight);
		combination.LoadMakeCar (makeCar);
		return combination;
	}

	// 합체 후처리
	public void CompletedCombinationEffect() {
		RestoreMainSceneBGType();

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (false);
		}

		if (combinationCompleteCallback != null) {
			combinationCompleteCallback ();
			// Cleared after the call, so a second completion does not invoke the caller's callback
			// again.
			combinationCompleteCallback = null;
		}
	}

	// 강화 이펙트 실행
	public Reinforce ReinforceEffectStart(CarInfo carTop, CarInfo makeCar){
		SetMainSceneBGTypeToNone();

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (true);
		}

		GameObject reinforceObj 	= (GameObject)GameObject.Instantiate (ResourceManager.Instance.Load("Prefabs/Effect/reinforce_car"), new Vector3(-1000,-1000,-1000), Quaternion.identity) ;
		Reinforce reinforce		= reinforceObj.GetComponent<Reinforce> ();

		reinforce.SetCallbackEffectFinish (CompletedReinforceEffect);
		reinforce.LoadCars (carTop);
		reinforce.LoadMakeCar (makeCar);

		return reinforce;
	}

	// 강화 후처리
	public void CompletedReinforceEffect() {
		RestoreMainSceneBGType();

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (false);
		}
		// 맥스 출력
		if (GameData.Instance.levelMaxBonusCar != null) {
			var cellData = new StoreResultCellData (GameData.Instance.levelMaxBonusCar, 0);
			List<StoreResultCellData> data = new List<StoreResultCellData> ();
			data.Add (cellData);

			PopupManager.GetInstance ().AddOneButtonCommonSPopup (OneButtonCommonPopup.TITLE_TYPE.TEXT, GameData.Instance.GetGameText ("max_level_bonus_car_title"), GameData.Instance.GetGameText ("max_level_bonus_car_notice"), GameData.Instance.GetGameText ("max_level_bonus_car_ok"), delegate { 
				PopupManager.GetInstance ().AddStoreResultPopup (data);
				GameData.Instance.levelMaxBonusCar = null;
			});
		}
	}

	// 강화 실패 이펙트 실행
	public Reinforce ReinforceFailEffectStart(CarInfo carTop, CarInfo makeCar){
		SetMainSceneBGTypeToNone();

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (true);
		}

		GameObject reinforceObj 	= (GameObject)GameObject.Instantiate (ResourceManager.Instance.Load("Prefabs/Effect/reinforce_car_fail"), new Vector3(-1000,-1000,-1000), Quaternion.identity) ;
		Reinforce reinforce		= reinforceObj.GetComponent<Reinforce> ();

		reinforce.SetCallbackEffectFinish (CompletedReinforceFailEffect);
		reinforce.LoadCars (carTop);
		reinforce.LoadMakeCar (makeCar);

		return reinforce;
	}

	// 강화 실패 후처리
	public void CompletedReinforceFailEffect() {
		RestoreMainSceneBGType();

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (false);
		}
	}

	// 가챠 이펙트 실행
	public void GachaEffectStart(StoreResultCellData makeCar, StoreResultCellData[] itemData, System.Action<bool> onComplete, bool isResultPopupSkip = false, bool isContainer = false, int containerGrade = 0){
		SetMainSceneBGTypeToNone();

		// The effect plays only for a container with a car; any other case goes straight to the
		// reward popup with isSkip false.
		if (isContainer && makeCar != null) {
			if (LoadingDialog.Instance != null) {
				LoadingDialog.Instance.SetSwallowTouch (true);
			}
			GameObject gachaObject = (GameObject)GameObject.Instantiate (ResourceManager.Instance.Load ("Prefabs/Effect/Gacha"), new Vector3 (-1000, -1000, -1000), Quaternion.identity);
			Gacha gacha = gachaObject.GetComponent<Gacha> ();

			// Gacha reports whether the player skipped, which decides whether the result popup can
			// be bypassed.
			gacha.SetCallbackEffectFinish (delegate(bool isSkip) {
				GachaRewardPopup (makeCar, itemData, onComplete, isResultPopupSkip, isSkip);
			});
			if (makeCar != null) {
				gacha.LoadMakeCar (makeCar);
			}
			gacha.LoadBox (itemData);
			gacha.SetContainer (containerGrade);
		} else {
			GachaRewardPopup(makeCar, itemData, onComplete, isResultPopupSkip, false);
		}
	}

	// 가챠 이펙트 실행
	public void NewGachaEffectStart(StoreResultCellData[] carData, StoreResultCellData[] itemData, System.Action<bool> onComplete, bool isResultPopupSkip, bool isContainer, int containerGrade){
		SetMainSceneBGTypeToNone();

		StoreResultCellData makeCar = null;
		// Only the first car drives the animation; with three cars, carData[0] is animated while
		// the popup still lists every non-null car.
		if (carData.Length > 0) {
			makeCar = carData[0];
		}

		if (isContainer && makeCar != null) {
			if (LoadingDialog.Instance != null) {
				LoadingDialog.Instance.SetSwallowTouch (true);
			}
			GameObject gachaObject = (GameObject)GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/Gacha"), new Vector3(-1000,-1000,-1000), Quaternion.identity) ;
			Gacha gacha		= gachaObject.GetComponent<Gacha> () ;
			gacha.SetCallbackEffectFinish(delegate(bool isSkip) {
				NewGachaRewardPopup (carData, itemData, onComplete, isResultPopupSkip, isSkip);
			});

			if (makeCar != null) {
				gacha.LoadMakeCar (makeCar);
			}
			gacha.LoadBox(itemData);
			gacha.SetContainer(containerGrade);
		} else {
			NewGachaRewardPopup (carData, itemData, onComplete, isResultPopupSkip, false);
		}
	}

	// 가챠결과 팝업실행
	public void RewardPopup(StoreResultCellData makeCar, StoreResultCellData[] itemData, int id, bool bShare) {
		List<StoreResultCellData> data = new List<StoreResultCellData>();
		if (makeCar != null) {
			data.Add(makeCar);
		}
		
		if (itemData != null) {
			for (int i = 0; i < itemData.Length; i++) {
				data.Add(itemData[i]);
			}
		}

		if (Application.loadedLevelName.Equals ("BeginScene")) {
			// In BeginScene the upper UI camera is turned back on so the popup is visible.
			MainsceneUIManager.GetInstance().GetUpperUICamera().SetActive(true);
		} else if (Application.loadedLevelName.Equals ("Battle")) {
		}

		PopupManager manager = PopupManager.GetInstance();
		if (manager != null) {
			var storeResultPopup = manager.AddStoreResultPopup(data) as StoreResultPopup;
			storeResultPopup.SetSocialData (id);
		}

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (false);
		}
	}

	// 가챠결과 팝업 마지막에 실행할 콜백
	public void GachaRewardPopup(StoreResultCellData makeCar, StoreResultCellData[] itemData, System.Action<bool> onComplete, bool isResultPopupSkip, bool isSkip) {
		RestoreMainSceneBGType();

		List<StoreResultCellData> data = new List<StoreResultCellData>();
		if (makeCar != null) {
			data.Add(makeCar);
		}

		if (itemData != null) {
			for (int i = 0; i < itemData.Length; i++) {
				data.Add(itemData[i]);
			}
		}
		if (Application.loadedLevelName.Equals ("BeginScene")) {
			MainsceneUIManager.GetInstance().GetUpperUICamera().SetActive(true);
		} else if (Application.loadedLevelName.Equals ("Battle")) {
		}

		// The popup is bypassed only when the player skipped and the caller allowed it; onComplete
		// then receives true directly. Otherwise the popup takes over onComplete.
		if (isSkip && isResultPopupSkip) {
			onComplete(isSkip);
		} else {
			PopupManager manager = PopupManager.GetInstance();
			if (manager != null) {
				var popup = manager.AddStoreResultPopup(data, onComplete, isSkip) as StoreResultPopup;

				// Repurchase offer: an answer with Buycount 3 and a displayed reward calls
				// ThisisAbleToPurchaseAgain(id, true); Buycount 1 calls it without the flag. The
				// backup is cleared even when the item has no sale price, so it affects only this
				// popup.
				var ans = GameData.Instance.backupBuyProductAns;
				if (ans != null) {
					var storeItem = GameData.Instance.GetStoreItem (ans.StoreItemId);
					if (storeItem != null && storeItem.HasSalePrice) {
						if (ans.Buycount > 1) {
							if (ans.RewardInfo.HasDisplay) {
								popup.ThisisAbleToPurchaseAgain (storeItem.Id, true);
							} else {
								popup.ThisisAbleToPurchaseAgain (storeItem.Id);
							}
						} else {
							popup.ThisisAbleToPurchaseAgain (storeItem.Id);
						}
					}
					GameData.Instance.backupBuyProductAns = null;
				}
			}
		}

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (false);
		}
	}

	// 가챠결과 팝업 마지막에 실행할 콜백
	public void NewGachaRewardPopup(StoreResultCellData[] carData, StoreResultCellData[] itemData, System.Action<bool> onComplete, bool isResultPopupSkip, bool isSkip) {
		RestoreMainSceneBGType();

		List<StoreResultCellData> data = new List<StoreResultCellData>();

		// Null cars are dropped here, while items are added as given.
		foreach (var car in carData) {
			if (car != null) {
				data.Add (car);
			}
		}

		if (itemData != null) {
			for (int i = 0; i < itemData.Length; i++) {
				data.Add(itemData[i]);
			}
		}
		if (Application.loadedLevelName.Equals ("BeginScene")) {
			MainsceneUIManager.GetInstance().GetUpperUICamera().SetActive(true);
		} else if (Application.loadedLevelName.Equals ("Battle")) {
		}

		if (isSkip && isResultPopupSkip) {
			onComplete(isSkip);
		} else {
			PopupManager manager = PopupManager.GetInstance();
			if (manager != null) {
				var popup = manager.AddStoreResultPopup(data, onComplete, isSkip) as StoreResultPopup;

				var ans = GameData.Instance.backupBuyProductAns;
				if (ans != null) {
					var storeItem = GameData.Instance.GetStoreItem (ans.StoreItemId);
					if (storeItem != null && storeItem.HasSalePrice) {
						if (ans.Buycount > 1) {
							if (ans.RewardInfo.HasDisplay) {
								popup.ThisisAbleToPurchaseAgain (storeItem.Id, true);
							} else {
								popup.ThisisAbleToPurchaseAgain (storeItem.Id);
							}
						} else {
							popup.ThisisAbleToPurchaseAgain (storeItem.Id);
						}
					}
					GameData.Instance.backupBuyProductAns = null;
				}
			}

		}

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (false);
		}
	}

	// 에리어 클리어 이펙트
	public Areaclear AreaclearEffectStart(GameObject carMain, GameObject carSub, System.Action onComplete) {
		SetMainSceneBGTypeToNone();

		if (MainsceneUIManager.GetInstance() != null) {
			MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);
		}

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (true);
		}

		GameObject obj = (GameObject)GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/areaclear"), new Vector3(-1000,-1000,-1000), Quaternion.identity) ;
		Areaclear effect	= obj.GetComponent<Areaclear>() ;

		effect.SetData (carMain, carSub, onComplete);
		return effect;
	}

	// 에리어 클리어 이펙트
	public void CompletedAreaclearEffect() {
		RestoreMainSceneBGType();

		if (LoadingDialog.Instance != null) {
			LoadingDialog.Instance.SetSwallowTouch (false);
		}
	}
}
