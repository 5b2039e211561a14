/*
 * Draws a girl's familiarity as a heart gauge with percent and level labels, and runs the paid
 * familiarity boost UI around it. The SetFamiliarity overloads resolve a level and fill rate
 * through GameData and all end in the four-argument form. That form stores girlID, updates the
 * bar, decides whether boost mode applies and rebuilds the boost markers. The animation coroutines
 * step familiarity over time through the same setters and fire a level-change pulse plus an
 * optional callback. Clicking boost sends an info request; its answer arrives through GameEvent
 * only between Enter and Exit, and leads to a cash confirmation, the boost request, and then a
 * refresh or an error popup.
 */
using System;
using System.Collections;
using UnityEngine;

public class HeartGauge : MonoBehaviour {
	[SerializeField] private UISprite gaugeSprite;
	[SerializeField] private UISprite bonusGaugeSprite;
	[SerializeField] private UILabel percentLabel;
	[SerializeField] private GameObject familiarityObject;
	[SerializeField] private UILabel familiarityLabel;
	[SerializeField] private UISprite level2Sprite;
	[SerializeField] private UISprite level3Sprite;
	[SerializeField] private UISprite level4Sprite;
	[SerializeField] private UILabel level1Label;
	[SerializeField] private UILabel level2Label;
	[SerializeField] private UILabel level3Label;
	[SerializeField] private UILabel level4Label;

	[SerializeField] private GameObject boostObject;
	[SerializeField] private GameObject barSpritesObject;	// 부스트바가 깔려 있는 객체
	[SerializeField] private UISprite boostGaugeSprite;
	[SerializeField] private UISprite boostBarSprite;		// 부스트바가 끝나는 지점 표시
	[SerializeField] private GameObject boostButton;		// 부스트 미활성시 나타나는 버튼
	[SerializeField] private GameObject boostStateButton;	// 부스트 활성시 나타나는 버튼
	[SerializeField] private GameObject boostStateWindowObject;	// 부스트 상태 표시창
	[SerializeField] private UILabel boostStateLabel;		// 부스트 상태 표시창에 부착된 텍스트 라벨

	/// <summary>
	/// Level-change callback shared by both animation coroutines; each start overwrites it, so only
	/// the latest animation's callback is called.
	/// </summary>
	private System.Action<int, int> iCallback;

	/// <summary>
	/// Stays -1 until a SetFamiliarity or SetBonusFamiliarity call; OnClick and the boost requests
	/// use the last stored ID.
	/// </summary>
	private int girlID = -1;
	private bool useBoostMode = false;
	private bool isBoostOn = false;	// 부스트 성공 여부

	/// <summary>
	/// The boost answers reach this gauge only after this subscription; Exit and OnDestroy remove
	/// it, and removing a handler that was never added does nothing.
	/// </summary>
	public void Enter() {
		GameEvent.onFMBoostAns		+= OnFMBoostAns;
		GameEvent.onFMBoostInfoAns += OnFMBoostInfoAns;
	}

	public void Exit() {
		GameEvent.onFMBoostAns		-= OnFMBoostAns;
		GameEvent.onFMBoostInfoAns -= OnFMBoostInfoAns;
	}

	private void OnDestroy() {
		GameEvent.onFMBoostAns		-= OnFMBoostAns;
		GameEvent.onFMBoostInfoAns -= OnFMBoostInfoAns;
	}

	/// <summary>
	/// Uses the familiarity GameData holds for the girl.
	/// </summary>
	public void SetFamiliarity(int _girlID, bool _useBoostMode = false) {
		int familiarityLevel = 1;
		float familiarityBarRate = 0.0f;
		GameData.Instance.CalculateFamiliarity(_girlID, out familiarityLevel, out familiarityBarRate);
		SetFamiliarity(_girlID, familiarityLevel, familiarityBarRate, _useBoostMode);
	}

	/// <summary>
	/// Converts a raw familiarity value, so callers can show values other than the stored one, as
	/// the animations do.
	/// </summary>
	public void SetFamiliarity(int _girlID, int familiarity, bool _useBoostMode = false) {
		int familiarityLevel = 1;
		float familiarityBarRate = 0.0f;
		GameData.Instance.CalculateFamiliarity(_girlID, familiarity, out familiarityLevel, out familiarityBarRate);
		SetFamiliarity(_girlID, familiarityLevel, familiarityBarRate, _useBoostMode);
	}

	public void SetFamiliarity(int _girlID, int familiarityLevel, float familiarityBarRate, bool _useBoostMode = false) {
		girlID = _girlID;
		gaugeSprite.fillAmount = familiarityBarRate;
		// The rate is truncated, not rounded: 0.456 shows "45%".
		percentLabel.text = ((int)(familiarityBarRate * 100)).ToString() + "%";
		familiarityLabel.text = familiarityLevel.ToString();

		// 친밀도 4인 경우 그리고 다이아 사용해서 등급제한을 풀은 경우에는 부스터 기능 못씀
		if (GameData.Instance.GetIsGirlLimitExpanded(girlID) || GameData.Instance.GetFamiliarityLevel(girlID) >= 4) {
			_useBoostMode = false;
		}

		// UseBoostMode must run before SetBoostInfo, because SetBoost acts only when the
		// useBoostMode flag set there is true.
		ShowBoostStateWindow(false);
		UseBoostMode(_useBoostMode);
		SetBoostInfo();
	}

	private void SetBoostInfo() {
		MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
		if (girlInfo != null && sGirlInfo != null) {
			// A boost counts only if it started at the girl's current rarity; a boost from another
			// rarity shows the normal state.
			if (girlInfo.HasFmBoost
			&& girlInfo.FmBoost.FmBoostStartRarity == girlInfo.Rarity) {    // 호감도 부스트
				SetBoost(true);
				if(boostStateLabel != null) {
					// The description shows the success count plus one, so 2 recorded successes
					// display 3.
					boostStateLabel.text = string.Format(GameData.Instance.GetGameText("boost_fm_desc"), (girlInfo.FmBoost.BoostFamiliarityCount + 1).ToString());
				}

				// 이미 부스트바가 설치되어 있을 경우에는 삭제한 다음 새로 설치
				if(barSpritesObject != null && boostBarSprite != null) {
					// Old markers are removed first so repeated refreshes do not stack duplicates.
					DeleteBoostBar();

					// PVE에서 부스트 성공한 횟수만큼 표시
					int gaugeWidth = boostGaugeSprite.width;

					// One marker per recorded success, each a clone of boostBarSprite placed under
					// barSpritesObject so DeleteBoostBar can find it later.
					int barCount = girlInfo.FmBoost.BoostFamiliarityCount;
					for(int i = 0; i < barCount; ++i) {
						// 0.0 ~ 1.0 사이 값으로 구해진다
						GameObject obj = Instantiate(boostBarSprite.gameObject) as GameObject;
						obj.transform.parent = barSpritesObject.transform;
						obj.transform.localScale = Vector3.one;
						int familiarityLevel = 1;
						float familiarityBarRate = 0.0f;
						GameData.Instance.CalculateFamiliarity(girlID, girlInfo.FmBoost.GetBoostFamiliarity(i), out familiarityLevel, out familiarityBarRate);
						// The marker's x is the fill rate of that boost familiarity times the
						// gauge width: a rate of 0.25 on a 200 pixel gauge gives x = 50.
						int uiPos = (int)(familiarityBarRate * gaugeWidth);
						obj.transform.localPosition = new Vector3(uiPos, 0, 0);
						obj.SetActive(true);
					}
				}
			}
			else {
				SetBoost(false);
			}
		}
	}

	// 이미 부스트바가 설치되어 있을 경우에는 삭제
	private void DeleteBoostBar() {
		// Walks from the last child down; Unity's Destroy takes effect at the end of the frame, so
		// the children are still counted during the loop.
		for(int i = barSpritesObject.transform.childCount - 1; i >= 0; --i) {
			Destroy(barSpritesObject.transform.GetChild(i).gameObject);
		}
	}

	public void SetFamiliarityWithAnimation(float duration, int _girlID, int startFamiliarity, int endFamiliarity) {
		StartCoroutine(BarAnimation(duration, _girlID, startFamiliarity, endFamiliarity));
	}

	public IEnumerator BarAnimation(float duration,int _girlID, int startFamiliarity, int endFamiliarity, System.Action<int, int> _iCallback = null) {
		iCallback = _iCallback;

		// Progress is measured against RealTime.time each frame, so a slow frame jumps ahead
		// instead of stretching the animation.
		float startTime = RealTime.time;
		int beforeLevel = GameData.Instance.GetFamiliarityLevel(_girlID, startFamiliarity);
		int afterLevel = 0;
		while(RealTime.time - startTime <= duration) {
			// Lerp from 100 to 300 over 1 second gives 200 at 0.5 s, cast down to an int; each
			// step passes false, so boost mode is turned off.
			int currentFamiliarity = (int)Mathf.Lerp(startFamiliarity, endFamiliarity, (RealTime.time - startTime) / duration);
			SetFamiliarity(_girlID, currentFamiliarity, false);
			afterLevel = GameData.Instance.GetFamiliarityLevel(_girlID, currentFamiliarity);
			// A jump over several levels in one frame fires one effect spanning both ends, not one
			// effect per level.
			if(beforeLevel != afterLevel) {
				RunLevelChangeEffect(beforeLevel, afterLevel);
				beforeLevel = afterLevel;
			}
			yield return null;
		}
		// The loop can stop short of the target, so the exact end value and any last level change
		// are applied after it.
		SetFamiliarity(_girlID, endFamiliarity, false);
		afterLevel = GameData.Instance.GetFamiliarityLevel(_girlID, endFamiliarity);
		if(beforeLevel != afterLevel) {
			RunLevelChangeEffect(beforeLevel, afterLevel);
			beforeLevel = afterLevel;
		}
	}

	private void RunLevelChangeEffect(int beforeLevel, int afterLevel) {
		if(iCallback != null) {
			iCallback(beforeLevel, afterLevel);
		}
		// The familiarity label object scales to 2x and back once; levels 2 to 4 also pulse their
		// own sprite, and level 1 has none.
		TweenScale scale = TweenScale.Begin(familiarityObject, 0.2f, new Vector3(2, 2, 1));
		scale.from = Vector3.one;
		scale.style = UITweener.Style.PingPongOnce;
		scale.PlayCustom(true);

		GameObject tempObj = null;
		switch(afterLevel) {
			case 2:
			tempObj = level2Sprite.gameObject;
			break;
			case 3:
			tempObj = level3Sprite.gameObject;
			break;
			case 4:
			tempObj = level4Sprite.gameObject;
			break;
		}

		if(tempObj != null) {
			scale = TweenScale.Begin(tempObj, 0.2f, new Vector3(2, 2, 1));
			scale.from = Vector3.one;
			scale.style = UITweener.Style.PingPongOnce;
			scale.PlayCustom(true);
		}
	}

	public void SetBonusFamiliarity(int _girlID, int familiarity) {
		// Does nothing unless a bonus gauge sprite is assigned; it shares the percent and level
		// labels with the main gauge, so the setter called last decides their text.
		if(bonusGaugeSprite != null) {
			girlID = _girlID;
			int familiarityLevel = 1;
			float familiarityBarRate = 0.0f;
			GameData.Instance.CalculateFamiliarity(_girlID, familiarity, out familiarityLevel, out familiarityBarRate);
			bonusGaugeSprite.fillAmount = familiarityBarRate;
			percentLabel.text = ((int)(familiarityBarRate * 100)).ToString() + "%";
			familiarityLabel.text = familiarityLevel.ToString();
		}
	}

	public IEnumerator BonusBarAnimation(float duration, int _girlID, int startFamiliarity, int endFamiliarity, System.Action<int, int> _iCallback = null) {
		iCallback = _iCallback;

		float startTime = RealTime.time;
		int beforeLevel = GameData.Instance.GetFamiliarityLevel(_girlID, startFamiliarity);
		while(RealTime.time - startTime <= duration) {
			int currentFamiliarity = (int)Mathf.Lerp(startFamiliarity, endFamiliarity, (RealTime.time - startTime) / duration);
			SetBonusFamiliarity(_girlID, currentFamiliarity);
			int afterLevel = GameData.Instance.GetFamiliarityLevel(_girlID, currentFamiliarity);
			if(beforeLevel != afterLevel) {
				RunLevelChangeEffect(beforeLevel, afterLevel);
				beforeLevel = afterLevel;
			}
			yield return null;
		}
		// Applies the exact end value without a further level check.
		SetBonusFamiliarity(_girlID, endFamiliarity);
	}

	public void UseBoostMode(bool _useBoostMode) {
		// Boost mode is on only when it is requested and boostObject is assigned; otherwise it is
		// off.
		if(_useBoostMode && boostObject != null) {	// 부스터 기능 사용
			useBoostMode = true;
			if(boostObject != null) {
				boostObject.SetActive(true);
			}
		}
		else {	// 부스터 기능 미사용
			useBoostMode = false;
			if(boostObject != null) {
				boostObject.SetActive(false);
			}
		}
	}

	private void SetBoost(bool boostOn) {
		// 부스트 모드일 때만 작동
		if(useBoostMode) {
			if(boostOn) {
				boostGaugeSprite.enabled = true;
				boostButton.SetActive(false);
				boostStateButton.SetActive(true);
				barSpritesObject.SetActive(true);
				// The percent label is hidden while a boost is active and shown again otherwise.
				percentLabel.enabled = false;
			}
			else {
				boostGaugeSprite.enabled = false;
				boostButton.SetActive(true);
				boostStateButton.SetActive(false);
				barSpritesObject.SetActive(false);
				percentLabel.enabled = true;
			}
			// Both objects need a TweenAlpha component; the fade replays on every call.
			boostGaugeSprite.GetComponent<TweenAlpha>().PlayCustom(true);
			boostStateButton.GetComponent<TweenAlpha>().PlayCustom(true);
		}
	}

	public void ShowBoostStateWindow(bool isShow) {
		if(boostStateWindowObject != null) {
			boostStateWindowObject.SetActive(isShow);
		}
	}

	private bool GetIsBoostStateWindowShow() {
		if(boostStateWindowObject != null) {
			return boostStateWindowObject.activeSelf;
		}
		return false;
	}

	#region Callback
	private void OnClick() {
		// Opens the familiarity popup only after a girl has been set.
		if(girlID > -1) {
			PopupManager.GetInstance().AddFamiliarityPopup(girlID);
		}
	}

	private void OnClickBoost() {
		// The loading dialog starts before the send; if no answer comes within 10 seconds it calls
		// NetworkTimeout(false).
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => {
			GameData.Instance.NetworkTimeout(false);
		});
		Session.Instance._.Send(
			MsgFMBoostInfoReq.CreateBuilder()
				.SetGirlInfo(
					MyGirlInfo.CreateBuilder()
					.SetGirlid(girlID)
					.Build()
				)
			.Build()
		);
	}
	private void OnClickBoostState() {
		ShowBoostStateWindow(!GetIsBoostStateWindowShow());
	}

	private void OnClickBoostStateWindowClose() {
		ShowBoostStateWindow(false);
	}
	#endregion

	#region Network
	private void OnFMBoostInfoAns(MsgFMBoostInfoAns msg) {
		// Result 1 is success: the popup shows the girl's name and the DateCount from the answer,
		// and asks to spend msg.NeedCash in cash.
		if(msg.Result == 1) {
			S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlID);
			string girlNameString = GameData.Instance.GetContentText(girlInfo.Name);
			string girlAppellationString = GameData.Instance.GetGameText(girlInfo.Appellation + "A");
			string confirmString = string.Format(GameData.Instance.GetGameText("boost_fm_confirm"), girlNameString, girlAppellationString, msg.DateCount.ToString());

			PopupManager.GetInstance().AddMoneyUseConfirmPopup(confirmString, EnumCost.CASH, msg.NeedCash, (bool isOk) => {
				// Only an accepted confirmation sends the boost request, again under a loading
				// dialog.
				if(isOk) {
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => {
						GameData.Instance.NetworkTimeout(false);
					});

					Session.Instance._.Send(
						MsgFMBoostReq.CreateBuilder()
							.SetGirlInfo(
								MyGirlInfo.CreateBuilder()
								.SetGirlid(girlID)
								.Build()
							)
						.Build()
					);
				}
			});
		}
		else {
			ErrorHandling((EnumResult)msg.Result, msg.NeededPresentName, msg.NeededSGirlItemID);
		}
	}

	private  void OnFMBoostAns(MsgFMBoostAns msg) {
		// On success the markers and the label are rebuilt from GameData for the stored girlID.
		if(msg.Result == 1) {
			// 보스트 UI 화면 리프래시
			SetBoostInfo();
		}
		else {
			ErrorHandling((EnumResult)msg.Result, msg.NeededPresentName, msg.NeededSGirlItemID);
		}
	}

	private void ErrorHandling(EnumResult error, string neededPresentName, int neededSGirlItemID) {
		switch(error) {
			case EnumResult.FM_BOOST_NEED_SOMETHING:
				string confirmString = string.Empty;
				// 특정 선물이 필요한 경우
				if(!string.IsNullOrEmpty(neededPresentName)) {
					string presentName = neededPresentName;
					// HasLastCharacter on the name picks which of two localized texts is inserted
					// after it.
					string haveLastCharacter = GameData.Instance.GetGameText((CommonFunction.HasLastCharacter(presentName)) ? "internal_text_1" : "internal_text_2");
					confirmString = string.Format(GameData.Instance.GetGameText("boost_fm_need_give_gift"), presentName, haveLastCharacter);
				}
				// 특정 의상, 네일이 필요한 경우
				else if(neededSGirlItemID > 0) {
					S_GirlItemInfo girlItem = GameData.Instance.GetSGirlItemInfo(neededSGirlItemID);
					if(girlItem != null) {
						string girlItemString = GameData.Instance.GetContentText(girlItem.Name);
						string haveLastCharacter = GameData.Instance.GetGameText((CommonFunction.HasLastCharacter(girlItemString)) ? "internal_text_1" : "internal_text_2");
						confirmString = string.Format(GameData.Instance.GetGameText("boost_fm_need_give_gift"), girlItemString, haveLastCharacter);
					}
				}

				PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.ALERT, confirmString, GameData.Instance.GetGameText("popup_common_ok"), null, null);
				break;
			case EnumResult.NOT_ENOUGH_CASH:
				PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_cash"),
								GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"),
								(bool b) => {
									// The move button focuses the open store popup on tab 6, or
									// opens the store on that tab.
									if(b) {
										if(PopupManager.GetInstance().storePopup != null) {
											PopupManager.GetInstance().storePopup.SetTapFocus(6);
										} else {
											PopupManager.GetInstance().AddStorePopup(6, false);
										}
									}
								});
				break;
			default:
				// Any other result shows the enum name with a literal "Ok" button.
				PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.ALERT, error.ToString(), "Ok", null, null);
				break;
		}
	}
	#endregion
}
