/*
 * Fills a passenger bonus panel for one girl: the normal bonus, the special skill and the
 * assigned-vehicle effect, each with its own lock button. SetData stores the girl ID and writes
 * every label from game data. LockButtonProcess later uses that stored ID to pick a popup when a
 * lock button is clicked. A negative ID blanks the panel and turns those clicks into no-ops.
 */
using UnityEngine;
	
public class GirlBonusDesc : MonoBehaviour {
	
	public enum COLOR_TYPE
	{
		NORMAL,
		SKYBLUE
	}
	
	enum LOCK_TYPE
	{
		LOCK_NORMAL,
		LOCK_SPECIAL,
		LOCK_CAREFFECT
	}
	
	[SerializeField]
	private UILabel normalBonusTagLabel;
	
	[SerializeField]
	private UILabel specialBonusTagLabel;
	
	[SerializeField]
	private UILabel normalBonusLabel;
	
	[SerializeField]
	private UILabel specialBonusLabel;
	
	[SerializeField]
	private UILabel normalBonusDescLabel;
	
	[SerializeField]
	private UILabel specialBonusDescLabel;
	
	[SerializeField]
	private GameObject normalBonusLockButton;
	
	[SerializeField]
	private GameObject specialBonusLockButton;
	
	[SerializeField]
	private GameObject carEffectLockButton;
	
	[SerializeField]
	private UILabel carEffectValueLabel;
	
	[SerializeField]
	private UILabel carEffectDescLabel;
	
	[SerializeField]
	private GameObject detailObject;
	
	/// <summary>
	/// This stays -1 until SetData runs, and LockButtonProcess returns early for any value of -1 or
	/// less.
	/// </summary>
	private int girlID = -1;
	
	public Color defaultColor = Color.white;
	/// <summary>
	/// This grey is applied to descriptions whose bonus is not in effect.
	/// </summary>
	private Color lockedColor = new Color(108.0f / 255.0f, 108.0f / 255.0f, 108.0f / 255.0f, 1.0f);
	
	private bool usePeevishComment;
	
	/// <summary>
	/// This overload uses the user's current car for the passenger and vehicle-effect lookups.
	/// </summary>
	public void SetData(int girlID, bool _usePeevishComment = false) {
		SetData(girlID, GameData.Instance.user.UserInfo.Currentcar, _usePeevishComment);
	}
	
	public void SetData(int _girlID, int carID, bool _usePeevishComment = false) {
		girlID = _girlID;
		usePeevishComment = _usePeevishComment;
		
		// A negative ID clears every value, shows "-" in the descriptions, and hides all lock
		// buttons and the detail view.
		if(girlID < 0) {
			normalBonusLabel.text = string.Empty;
			specialBonusLabel.text = string.Empty;
			normalBonusDescLabel.text = "-";
			specialBonusDescLabel.text = "-";
			
			carEffectValueLabel.text = string.Empty;
			carEffectDescLabel.text = "-";
			
			normalBonusLockButton.SetActive(false);
			specialBonusLockButton.SetActive(false);
			carEffectLockButton.SetActive(false);
			detailObject.SetActive(false);
		}
		else {
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
			S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
			
			int familiarityLevel = GameData.Instance.GetFamiliarityLevel(girlID);
			bool isExpanded = GameData.Instance.GetIsGirlLimitExpanded(girlID);
			
			int calculatedBonusValue = 0;
			// The bonus is locked while the limit is not expanded and familiarity is below 2. In
			// that case the value shown is the level-2 bonus, which acts as a preview, and no
			// current total is printed.
			if(!isExpanded && familiarityLevel < 2) {
				normalBonusLabel.text = string.Empty;
				
				calculatedBonusValue = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 2, 1));
			}
			else {
				// The shown total joins the passenger bonus for the given car with the item
				// bonus. The "+#;-#;+0" format prints 5 as "+5", -3 as "-3" and 0 as "+0".
				int currentBonus = 
					CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, carID))
																		+ CommonFunction.CalculatePerformance(GameData.Instance.GetItemBonus(girlID));

				normalBonusLabel.text = currentBonus.ToString("+#;-#;+0");
				
					calculatedBonusValue = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, familiarityLevel, 1));
			}
			
			string normalColorString = calculatedBonusValue.ToString();
			Color normalColor = defaultColor;
			
			// This is the same lock test as above. Locked text is grey, while unlocked text gets
			// the value wrapped in the highlight color.
			if(!isExpanded && familiarityLevel < 2) {
				normalBonusDescLabel.color = lockedColor;
				normalColor = Color.white;	//disabled.. but need tag set color
			}
			else {
				normalBonusDescLabel.color = Color.white;
					normalColorString = CommonFunction.MakeNGUIColorString(normalColorString, new Color(255.0f / 255.0f, 103.0f / 255.0f, 255.0f / 255.0f));
			}
			
			// The attribute type chooses the text key. Any type other than 1 or 2 leaves the
			// normal description untouched.
			if(sGirlInfo.AttrType == 1) {
				// When emotion is 1 and the caller asked for it, the value is replaced by a
				// highlighted "0" with the peevish condition text.
				if(myGirlInfo.Emotion == 1 && usePeevishComment) {
					string bonusText = GameData.Instance.GetGameText("car_performance2");
					string peevishText = " 0(" + GameData.Instance.GetGameText("peevish_condition") + ")";
					
					bonusText = CommonFunction.MakeNGUIColorString(bonusText, normalColor);
					peevishText = CommonFunction.MakeNGUIColorString(peevishText, new Color(255.0f / 255.0f, 103.0f / 255.0f, 255.0f / 255.0f));
					
					normalBonusDescLabel.text = bonusText + peevishText;
				}
				else {
					string text = string.Format(GameData.Instance.GetGameText("battlemap_passenger_attr_type1"), normalColorString);
					text = CommonFunction.MakeNGUIColorString(text, normalColor);
					normalBonusDescLabel.text = text;
				}
			}
			else if(sGirlInfo.AttrType == 2) {
				string text = string.Format(GameData.Instance.GetGameText("battlemap_passenger_attr_type2"), normalColorString);
				text = CommonFunction.MakeNGUIColorString(text, normalColor);
				normalBonusDescLabel.text = text;
			}
			
			// The lock button shows for a locked bonus, and also for emotion 2 even when the bonus
			// is unlocked.
			if(!isExpanded && familiarityLevel < 2) {
				normalBonusLockButton.SetActive(true);
			}
			else if(myGirlInfo.Emotion == 2) {
				normalBonusLockButton.SetActive(true);
			}
			else {
				normalBonusLockButton.SetActive(false);
			}
			
			specialBonusLabel.text = string.Empty;
			//특수스킬 없음
			if(sGirlInfo.Skills <= 0) {
				specialBonusLockButton.SetActive(true);
				specialBonusDescLabel.text = "-";
				specialBonusDescLabel.color = lockedColor;
			}
			else if(!GameData.Instance.GetGirlHasSpecificSlotInGirlItem(girlID, new S_GirlItemInfo.Types.GIRLITEM_SLOT[]{S_GirlItemInfo.Types.GIRLITEM_SLOT.SPECIAL})) {//운전복이필요
				specialBonusLockButton.SetActive(true);
				// The text key is built from the skill number, so Skills 3 reads
				// "girl_special_skill_3".
				string text = string.Format(GameData.Instance.GetGameText("girl_special_skill_" + sGirlInfo.Skills), sGirlInfo.SkillFactor.ToString());
				specialBonusDescLabel.text = text;
				specialBonusDescLabel.color = lockedColor;
			}
			else if(myGirlInfo.SpecialDressSlot <= 0) {//착용해제됨
				specialBonusLockButton.SetActive(false);
				string text = string.Format(GameData.Instance.GetGameText("girl_special_skill_" + sGirlInfo.Skills), sGirlInfo.SkillFactor.ToString());
				specialBonusDescLabel.text = text;
				specialBonusDescLabel.color = lockedColor;
			}
			else {
				specialBonusLockButton.SetActive(false);
				string text = string.Format(GameData.Instance.GetGameText("girl_special_skill_" + sGirlInfo.Skills), CommonFunction.MakeNGUIColorString(sGirlInfo.SkillFactor.ToString(), new Color(255.0f / 255.0f, 103.0f / 255.0f, 255.0f / 255.0f)));
				text = CommonFunction.MakeNGUIColorString(text, normalColor);
				specialBonusDescLabel.text = text;
				specialBonusDescLabel.color = Color.white;
			}
			
			// The vehicle effect checks the carID passed in.
			CarInfo myCarInfo = GameData.Instance.GetCarInfo(carID);
			// The car's Cartype selects the static car data whose CarFlag is compared with the
			// girl's assigned vehicle.
			S_Car sCarInfo = GameData.Instance.GetCarType(myCarInfo.Cartype);
			
			if(sGirlInfo.HasAssignedVehicle) {
				// A single-bit flag maps to its bit position, so CarFlag 4 reads "car_flag_2".
				int carFlagBitIndex = GetFlagBitIndex(sCarInfo.CarFlag);
				string assignedCarText = GameData.Instance.GetContentText("car_flag_"+carFlagBitIndex);
				string assignedDescriptionText = string.Format(GameData.Instance.GetContentText("assigned_car"), assignedCarText);
				
				detailObject.GetComponent<CarEffectViewer>().SetData(assignedDescriptionText);
				
				// The effect applies only when the assigned vehicle equals this car's flag
				// exactly. In that case the detail view is shown and the value is printed with a
				// sign.
				if(sGirlInfo.AssignedVehicle == sCarInfo.CarFlag) {
					detailObject.SetActive(true);
					
					carEffectLockButton.SetActive(false);
					
					string coloredAssignedEffectValue = sGirlInfo.AssignedEffect.ToString();
					coloredAssignedEffectValue = CommonFunction.MakeNGUIColorString(coloredAssignedEffectValue, new Color(255.0f / 255.0f, 103.0f / 255.0f, 255.0f / 255.0f));
					
					carEffectDescLabel.color = Color.white;
					carEffectDescLabel.text = string.Format(GameData.Instance.GetGameText("battlemap_passenger_attr_type1"), coloredAssignedEffectValue);
					carEffectValueLabel.color = new Color(255.0f / 255.0f, 103.0f / 255.0f, 255.0f / 255.0f);
					carEffectValueLabel.text = sGirlInfo.AssignedEffect.ToString("+#;-#;+0");
				}
				else {
					// When the cars don't match, the effect text is grey and the value is empty.
					// This branch leaves the detail view as it was.
					carEffectLockButton.SetActive(true);
					carEffectDescLabel.text = string.Format(GameData.Instance.GetGameText("battlemap_passenger_attr_type1"), sGirlInfo.AssignedEffect.ToString());
					carEffectDescLabel.color = lockedColor;
					carEffectValueLabel.text = string.Empty;
				}
			}
			else {
				// A girl with no assigned vehicle shows the lock button, hides the detail view and
				// clears both texts.
				carEffectLockButton.SetActive(true);
				
				detailObject.SetActive(false);
				carEffectDescLabel.text = string.Empty;
				carEffectValueLabel.text = string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Returns the bit position of the flag, so each flag reads its own car_flag text.
	/// </summary>
	private int GetFlagBitIndex(int val) {
		// Counts right shifts until the value is 1 or less: 8 shifts to 4, 2, then 1, giving 3.
		// Zero, one and negative values all return 0.
		int i = 0;
		
		while(val > 1) {
			val = val >> 1;
			i++;
		}
		
		return i;
	}
	
	private void LockButtonProcess(LOCK_TYPE lockType) {
		// Nothing happens when there is no main scene UI manager or no girl has been set.
		if(MainsceneUIManager.GetInstance() == null) return;
		
		if(girlID <= -1) return;
		
		if(lockType == LOCK_TYPE.LOCK_NORMAL) {
			int familiarityLevel = GameData.Instance.GetFamiliarityLevel(girlID);
			
			// Only familiarity is checked here, so an expanded girl below level 2 still gets this
			// popup.
			if(familiarityLevel < 2) {
				// On the girl main scene only an OK button is offered. Elsewhere a second button
				// closes all popups and fades to that scene.
				if(MainsceneUIManager.GetInstance().GetCurrentSubSceneType() == SUB_SCENES.GIRLMAIN) {
					PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("popup_passenger_lock_familiarity"),
											  GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
				}
				else {
					PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("popup_passenger_lock_familiarity"),
												  GameData.Instance.GetGameText("popup_passenger_lock_go_date"), GameData.Instance.GetGameText("popup_common_ok"), (goDate) => {
							if(goDate) {
								PopupManager.GetInstance().CloseAllPopup();
								MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.GIRLMAIN, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
							}
						}, Vector3.zero);
				}
			}
		}
		else if(lockType == LOCK_TYPE.LOCK_SPECIAL) {
			S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
			
			if(sGirlInfo == null) return;
			
			//스킬이 있는 소녀인 경우
			if(sGirlInfo.Skills > 0) {
				PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("popup_passenger_lock_dress"),
												 GameData.Instance.GetGameText("popup_passenger_lock_buy_dress"), GameData.Instance.GetGameText("popup_common_ok"), (buyDress) => {
						if(buyDress) {//드레스 상점으로
							PopupManager.GetInstance().AddStorePopup(4, false);
						}
					}, Vector3.zero);
			}
			else {	//스킬이 없는 소녀인경우
				PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("prepare_for_update"), 1.0f);
			}
		}
		else if(lockType == LOCK_TYPE.LOCK_CAREFFECT) {
			
		}
	}
	
	/// <summary>
	/// These handlers map each lock button to its lock type.
	/// </summary>
	void OnClickNormalBonusLock() {
		LockButtonProcess(LOCK_TYPE.LOCK_NORMAL);
	}
	
	void OnClickSpecialBonusLock() {
		LockButtonProcess(LOCK_TYPE.LOCK_SPECIAL);
	}
	
	void OnClickCarEffect() {
		LockButtonProcess(LOCK_TYPE.LOCK_CAREFFECT);
	}
}
