/*
 * Shows the current passenger girl: a UIGirl object, her name, familiarity level, rarity stars and
 * a pink car performance bonus, or clears all of these when no girl info is given. LoadGirl is a
 * coroutine that swaps the displayed UIGirl, fills the header, and then fills the collapsible
 * passenger detail panel through SetPassengerDetailWindow, which shows the heart gauge and bonus
 * text in more detail. The button handlers toggle that panel and open a selection popup that sends
 * the chosen girl ID to the server under a network loading dialog. uiGirl is the only state kept
 * between calls, and it decides whether a reload can be skipped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GirlWindow : MonoBehaviour {
	[SerializeField] private UIPanel girlPanel;
	[SerializeField] private UILabel girlNameLabel;
	[SerializeField] private UILabel girlFamiliarityLabel;
	[SerializeField] private UILabel girlAttributesBonusLabel;
	[SerializeField] private GirlRarityBar girlRarityBar;
	[SerializeField] private UISprite girlFamiliarityBGSprite;
	[SerializeField] private GameObject passengerDetailButton;
	[SerializeField] private GameObject noPassengerObject;
	[SerializeField] private UISprite passengerDetailButtonSprite;
	[SerializeField] private GameObject passengerDetailObject;
	[SerializeField] private HeartGauge passengerDetailHeartGauge;
	[SerializeField] private UILabel passengerDetailNormalBonusLabel;
	[SerializeField] private UILabel passengerDetailSpecialBonusLabel;
	[SerializeField] private UILabel passengerLabel;
	[SerializeField] private UILabel familiarityTagLabel;
	[SerializeField] private UILabel normalBonusTagLabel;
	[SerializeField] private UILabel specialBonusTagLabel;
	[SerializeField] private UILabel otherGirlButtonLabel;
	[SerializeField] private UILabel noPassengerLabel;

	private UIGirl uiGirl;

	/// <summary>
	/// Fills the fixed caption labels with localized text once; the per-girl labels are set by
	/// LoadGirl.
	/// </summary>
	private void Start() {
		passengerLabel.text					= GameData.Instance.GetGameText("girlwindow_passenger");
		familiarityTagLabel.text			= GameData.Instance.GetGameText("girlwindow_familiarity");
		normalBonusTagLabel.text			= GameData.Instance.GetGameText("girlwindow_normal_bonus");
		specialBonusTagLabel.text			= GameData.Instance.GetGameText("girlwindow_special_bonus");
		otherGirlButtonLabel.text			= GameData.Instance.GetGameText("girlwindow_other_girl_button");
		noPassengerLabel.text				= GameData.Instance.GetGameText("girlwindow_no_Passenger");
	}

	//--------------------UI생성--------------------
	public IEnumerator LoadGirl(MyGirlInfo girlInfo, S_GirlInfo sGirlInfo) {
		// When the same girl is already shown, nothing is rebuilt or refreshed, including the
		// detail panel.
		if (uiGirl != null
		&& girlInfo != null
		&& uiGirl.girlID == girlInfo.Girlid) {
			yield break;
		}

		// 딜레이 시간을 줄이기 위해 생성된 객체삭제
		if (uiGirl != null) {
			// The old UIGirl is destroyed before the new one is requested, and the stars and bonus
			// text are reset so stale values do not show while loading.
			Destroy(uiGirl.gameObject);
			uiGirl = null;
			girlRarityBar.SetNumStar(0);
			girlRarityBar.SetStarColor(0);
			girlAttributesBonusLabel.text = string.Empty;
		}

		// A null sGirlInfo means no passenger is set, and the else branch then clears the header.
		if (sGirlInfo != null) {
			passengerDetailButton.SetActive(true);
			noPassengerObject.SetActive(false);

			// 객체 생성
			yield return ResourceManager.Instance.StartCoroutine(
				UIGirl.IMakeUIGirl(
				girlInfo.Girlid, girlInfo, null,
				girlPanel.transform,
				false,
				false,
				(UIGirl _uiGirl) => {
					// Runs when IMakeUIGirl finishes; the outer coroutine yields on that nested
					// coroutine, so it waits here. The result may be null, hence the check below.
					uiGirl = _uiGirl;
					if (uiGirl) {
						uiGirl.SetTransformCenter(0.9f, 0.9f, false);

						Vector3 pos = uiGirl.transform.localPosition;
						uiGirl.transform.localPosition = pos;

						// One above the panel depth so the girl draws over the window's own
						// widgets.
						uiGirl.SetDepth(girlPanel.depth + 1);
						uiGirl.SetDragEnable(true);
						uiGirl.SetScrollViewHeight(500);
						uiGirl.SetFaceByGirlInfo(null);
					}
				}
			));
			// 친밀도
			int familiarityLevel;
			float familiarityBarRate;
			GameData.Instance.CalculateFamiliarity(girlInfo.Girlid, out familiarityLevel, out familiarityBarRate);
			girlFamiliarityBGSprite.enabled = true;

			// 기본보너스
			girlNameLabel.text = GameData.Instance.GetContentText(sGirlInfo.Name);
			girlFamiliarityLabel.text = familiarityLevel.ToString();

			// The header bonus adds the girl's passenger bonus for the user's current car to her
			// item bonus, each converted by CalculatePerformance.
			int passengerBonus = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlInfo.Girlid, GameData.Instance.user.UserInfo.Currentcar)) + CommonFunction.CalculatePerformance(GameData.Instance.GetItemBonus(girlInfo.Girlid));

			Color pinkColor = new Color(255 / 255f, 102 / 255f, 255 / 255f, 1f);
			string passengerNormalBonusString;
			// Emotion 1 or 2 replaces the number with "+0" followed by the localized condition
			// text.
			if (girlInfo.Emotion == 1 || girlInfo.Emotion == 2) {
				StringBuilder sb = new StringBuilder();
				string emotionKey = (girlInfo.Emotion == 1) ? "peevish_condition" : "block_condition";
				sb.AppendFormat("+0 ({0})", GameData.Instance.GetGameText(emotionKey));
				passengerNormalBonusString = sb.ToString();
				passengerNormalBonusString = CommonFunction.MakeNGUIColorString(passengerNormalBonusString, pinkColor);

				girlAttributesBonusLabel.text = GameData.Instance.GetGameText("car_performance") + " " + passengerNormalBonusString;
			}
			else {
				// The custom format forces a sign: 12 gives "+12", -3 gives "-3" and 0 gives "+0".
				passengerNormalBonusString = passengerBonus.ToString("+#;-#;+0");
				passengerNormalBonusString = CommonFunction.MakeNGUIColorString(passengerNormalBonusString, pinkColor);

				girlAttributesBonusLabel.text = GameData.Instance.GetGameText("car_performance") + " " + passengerNormalBonusString;
			}

			girlRarityBar.SetData(girlInfo);

			girlAttributesBonusLabel.text = GameData.Instance.GetGameText("car_performance") + " " + passengerNormalBonusString;
		}
		else {// 여자아이를 설정하지 않은 경우
			passengerDetailButton.SetActive(false);
			noPassengerObject.SetActive(true);
			
			girlFamiliarityBGSprite.enabled = false;
			
			girlNameLabel.text = string.Empty;
			girlFamiliarityLabel.text = string.Empty;
			
			girlRarityBar.SetNumStar(0);
			girlRarityBar.SetStarColor(0);
			girlAttributesBonusLabel.text = string.Empty;
		}
		// Runs for both branches, but it returns at once when either info is null, so the detail
		// panel keeps its previous text in that case.
		SetPassengerDetailWindow(girlInfo, sGirlInfo);
		yield return null;
	}

	private void SetPassengerDetailWindow(MyGirlInfo girlInfo, S_GirlInfo sGirlInfo) {
		if (girlInfo == null || sGirlInfo == null)
			return;

		// 친밀도
		passengerDetailHeartGauge.SetFamiliarity(girlInfo.Girlid, girlInfo.Familiarity);
		// 기본보너스
		if (girlInfo != null
		&& sGirlInfo != null
		&& GameData.Instance.GetPassengerBonusIsActivated()) {
			// Unlike the header, this figure excludes the item bonus and is printed without a
			// forced plus sign.
			int passengerBonus = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlInfo.Girlid, GameData.Instance.user.UserInfo.Currentcar));
			string passengerBonusString = passengerBonus.ToString();

			Color pinkColor = new Color(255 / 255f, 102 / 255f, 255 / 255f, 1f);
			passengerBonusString = CommonFunction.MakeNGUIColorString(passengerBonusString, pinkColor);
			// AttrType picks the localized template for the bonus; any value other than 1 or 2
			// leaves the label's earlier text.
			if (sGirlInfo.AttrType == 1) {
				passengerDetailNormalBonusLabel.text = string.Format(GameData.Instance.GetGameText("battlemap_passenger_attr_type1"), passengerBonusString);
			}
			else if (sGirlInfo.AttrType == 2) {
				passengerDetailNormalBonusLabel.text = string.Format(GameData.Instance.GetGameText("battlemap_passenger_attr_type2"), passengerBonusString);
			}

			// 스페셜보너스
			int girlID = girlInfo.Girlid;
			passengerDetailSpecialBonusLabel.text = "-";
			// The special bonus is grey when the girl has no skill, lacks a special dress slot, or
			// has a slot value that is not positive; only a filled slot shows it in white with a
			// pink factor.
			if (sGirlInfo.Skills <= 0) {// 스킬이 없을 경우
				passengerDetailSpecialBonusLabel.text = "-";
				passengerDetailSpecialBonusLabel.color = new Color(108 / 255f, 108 / 255f, 108 / 255f);
			}
			else if (!GameData.Instance.GetGirlHasSpecificSlotInGirlItem(girlID, S_GirlItemInfo.Types.GIRLITEM_SLOT.SPECIALDRESS) || girlInfo.SpecialDressSlot <= 0) {
				// The template key is built from the skill number, so Skills 3 reads
				// "girl_special_skill_3".
				string specialBonus = string.Format(GameData.Instance.GetGameText("girl_special_skill_" + sGirlInfo.Skills), sGirlInfo.SkillFactor);
				passengerDetailSpecialBonusLabel.text = specialBonus;
				passengerDetailSpecialBonusLabel.color = new Color(108 / 255f, 108 / 255f, 108 / 255f);
			}
			else {
				string specialBonus = string.Format(GameData.Instance.GetGameText("girl_special_skill_" + sGirlInfo.Skills),
																CommonFunction.MakeNGUIColorString(sGirlInfo.SkillFactor.ToString(), new Color(255 / 255f, 102 / 255f, 255 / 255f, 1f)));
				passengerDetailSpecialBonusLabel.text = specialBonus;
				passengerDetailSpecialBonusLabel.color = new Color(1f, 1f, 1f, 1f);
			}
		}
		else {
			passengerDetailNormalBonusLabel.text = "-";
			passengerDetailSpecialBonusLabel.text = "-";
		}
	}

	#region passengerDetailWindow
	private  void ShowPassengerDetailWindow(bool isShow) {
		passengerDetailObject.SetActive(isShow);
		// The button sprite is mirrored while the panel is open, which marks its open or closed
		// state.
		passengerDetailButtonSprite.flip = (isShow) ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
	}
	private  void OnClickSelectPassenger() {
		// The popup returns the picked girl ID. The request is sent first, then a 10 second
		// network loading dialog starts, and its timeout calls NetworkTimeout(false).
		PopupManager.GetInstance().AddPassengerSelectPopup((int girlID) => {
			Session.Instance._.Send(
				MsgSelectPassengerReq.CreateBuilder()
					.SetPassenger(girlID)
				.Build()
			);
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => {
				GameData.Instance.NetworkTimeout(false);
			});
		});
	}

	private void OnClickPassengerDetail() {
		ShowPassengerDetailWindow(!passengerDetailObject.activeSelf);
	}
	private  void OnClickPassengerDetailWindowClose() {
		ShowPassengerDetailWindow(false);
	}
	#endregion
}
