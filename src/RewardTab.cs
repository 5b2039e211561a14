/*
 * Fills the reward result tab: the car's mastery gauge and change, a grade sprite, three bonus
 * check sprites driven by bits of ClearRec.Flag, and coin, nitro, combo and ratio figures. The
 * constructor caches the children of RewardObject that SetOptionByRaceType later moves or toggles,
 * and registers the tab's labels and sprites for lookup by name. LoadTab reads both resultData and
 * GameData.Instance.battleResult, then calls SetOptionByRaceType to adapt the layout for raceType
 * 4 and 6.
 */
using UnityEngine;

public class RewardTab : BSResultTab {
	GameObject								rewardObject;
	GameObject								sponsorObject;
	GameObject								baseObject;
	GameObject								bonusObject;
	GameObject								nitroObject;
	GameObject								coinObject;
	GameObject								pointObject;
	
	public RewardTab(GameObject go) {
		if (go != null) {
			tabGO = go;
		}
		
		rewardObject = tabGO.transform.FindChild("RewardObject").gameObject;
		sponsorObject = rewardObject.transform.Find("SponsorObject").gameObject;
		baseObject = rewardObject.transform.Find("BaseObject").gameObject;
		nitroObject = rewardObject.transform.Find("RemainNitro").gameObject;
		coinObject = rewardObject.transform.Find("CoinObject").gameObject;
		pointObject = rewardObject.transform.Find("PointObject").gameObject;
		bonusObject = rewardObject.transform.Find("BonusObject").gameObject;
		
		uiController.LoadUI<UILabel>(tabGO);
		uiController.LoadUI<UISprite>(tabGO);
		
		this._tabType = TabType.REWARD;	
	}
	
	public override void LoadTab() {
		tabGO.SetActive(true);
			
		MsgBattleResultAns resultInfo = GameData.Instance.battleResult;
		CarInfo myCarInfo = GameData.Instance.battleResult.MyCarInfo;
		// Mastery over capacity gives the fill ratio, and zero capacity gives 0; e.g. 37 of 120 is
		// 0.308, shown as "30%" after flooring and used as the gauge fill.
		float iPercent = myCarInfo.MasteryCapacity == 0 ? 0 : (float)myCarInfo.Mastery / (float)myCarInfo.MasteryCapacity;
		
		UILabel uiMasteryPercentLabel = uiController.GetUI<UILabel>("MasteryPercentLabel");
		UISprite uiGaugeSprite = uiController.GetUI<UISprite>("GaugeSprite");
		UILabel uiMasteryLabel = uiController.GetUI<UILabel>("MasteryLabel");

		uiMasteryPercentLabel.text = ((int)Mathf.Floor(iPercent * 100f)) + "%";
		uiGaugeSprite.fillAmount = iPercent;
		// The format "+#;-#;+0" signs every value: 5 gives "+5", -3 gives "-3", 0 gives "+0";
		// without a delta the label shows "0".
		uiMasteryLabel.text = myCarInfo != null && myCarInfo.HasDeltaMastery ? myCarInfo.DeltaMastery.ToString("+#;-#;+0") : "0";
		// A positive delta makes this label fully transparent; zero, negative or missing car info
		// leaves it opaque.
		uiMasteryLabel.alpha = ( myCarInfo != null && myCarInfo.DeltaMastery > 0 ) ? 0f : 1f;
		
		UISprite uiGradeSprite = uiController.GetUI<UISprite>("GradeSprite");
		UILabel uiMasteryAddLabel = uiController.GetUI<UILabel>("AddMasteryLabel");
		// Grades 1, 2 and 4 pick a sprite; any other value, 3 included, hides the sprite instead.
		switch (resultData.raceGrade) {
			case 1:
			{
				uiGradeSprite.spriteName = "rating_s_s";
				break;
			}
			case 2:
			{
				uiGradeSprite.spriteName = "rating_s_a";
				break;
			}
			case 4:
			{
				uiGradeSprite.spriteName = "rating_s_b";
				break;
			}
			default:
			{
				uiGradeSprite.enabled = false;
				break;
			}
		}
		
		// For a win outside raceType 2 the added amount is the delta minus a constant read under
		// deltaMasteryD_WR for raceType 4 and deltaMasteryD otherwise; e.g. a delta of 7 and a
		// constant of 2 give "+5". Other results show "+0".
		if (resultData.isPlayerWin && resultData.raceType != 2) {
			int iSubValue = (resultData.raceType == 4) ? 
				(int)GameData.Instance.GetVConstNumber("deltaMasteryD_WR", 5.0) : 
				(int)GameData.Instance.GetVConstNumber("deltaMasteryD", 2.0);
			int iPrevGap = (myCarInfo != null && myCarInfo.HasDeltaMastery) ? myCarInfo.DeltaMastery : 0;
			uiMasteryAddLabel.text = (iPrevGap - iSubValue).ToString("+#;-#;+0");
		} else {
			uiMasteryAddLabel.text = "+0";
		}
		
		UISprite uiResultGradeSprite = uiController.GetUI<UISprite>("ResultGradeSprite");
		
		UISprite uiBonusBCheckSprite = uiController.GetUI<UISprite>("BonusBCheckSprite");
		UISprite uiBonusACheckSprite = uiController.GetUI<UISprite>("BonusACheckSprite");
		UISprite uiBonusSCheckSprite = uiController.GetUI<UISprite>("BonusSCheckSprite");
		
		SetGradeInfo();
		uiResultGradeSprite.alpha = 255f;
		
		// Each check sprite is switched on when either of its two flag bits is set (B: 4 or 256,
		// A: 2 or 128, S: 1 or 64); this method never switches them off.
		if ((resultInfo.ClearRec.Flag & 4) != 0) {
			uiBonusBCheckSprite.enabled = true;
		} else if ((resultInfo.ClearRec.Flag & 256) != 0) {
			uiBonusBCheckSprite.enabled = true;
		}
		
		if ((resultInfo.ClearRec.Flag & 2) != 0) {
			uiBonusACheckSprite.enabled = true;
		} else if ((resultInfo.ClearRec.Flag & 128) != 0) {
			uiBonusACheckSprite.enabled = true;
		}
		
		if ((resultInfo.ClearRec.Flag & 1) != 0) {
			uiBonusSCheckSprite.enabled = true;
		} else if ((resultInfo.ClearRec.Flag & 64) != 0) {
			uiBonusSCheckSprite.enabled = true;
		}
		
		UILabel uiBaseCoinLabel = uiController.GetUI<UILabel>("BaseCoinLabel");
		uiBaseCoinLabel.text = resultData.baseCoin.ToString();
		
		UILabel uiNitroCoinLabel = uiController.GetUI<UILabel>("NitroCoinLabel");
		uiNitroCoinLabel.text = resultData.nitroCoin.ToString();
		
		UILabel uiNitroCountLabel = uiController.GetUI<UILabel>("NitroCountLabel");
		uiNitroCountLabel.text = resultData.myLeftNitroCount.ToString();
		
		UILabel uiTotalCoinLabel = uiController.GetUI<UILabel>("TotalCoinLabel");
		// Without deltaInfo the total shows "0".
		if (resultData.deltaInfo != null) {
			uiTotalCoinLabel.text = resultData.deltaInfo.Coin.ToString();
		} else {
			uiTotalCoinLabel.text = "0";
		}
		
		UILabel uiComboLabel = uiController.GetUI<UILabel>("ComboLabel");
		uiComboLabel.text = resultData.maxComboCount.ToString();
		
		// Runs after the labels are filled; apart from the event point and sponsor labels it only
		// moves and toggles objects.
		SetOptionByRaceType();
		
		UILabel uiBonusRatioLabel = uiController.GetUI<UILabel>("BonusRatioLabel");
		// The ratio follows "X ", e.g. 1.5 gives "X 1.5".
		uiBonusRatioLabel.text = "X " + resultData.coinRatio.ToString();
	}
		
	public override void UnloadTab() {
		tabGO.SetActive(false);
	}
	
	public override void RefreshTab() {
		tabGO.SetActive(true);
	}
	
	protected override void SetOptionByRaceType()
	{
		UISprite uiPlusSprite = uiController.GetUI<UISprite>("PlusSprite");
		UISprite uiMulSprite	= uiController.GetUI<UISprite>("MulSprite");
		UISprite uiEqSprite	= uiController.GetUI<UISprite>("EqSprite");
		
		// Only raceType 6 and 4 change anything here; other values leave the layout untouched.
		switch(resultData.raceType) {		
			// Shows the point object, formats evtWinPoint with group separators (12345 gives
			// "12,345" in an English culture), and moves the back sprite, combo object and reward
			// rows to fixed local positions.
			case 6:
			{				
				UILabel uiEventPointLabel = uiController.GetUI<UILabel>("EventPointLabel");
				if (uiEventPointLabel != null) {
					uiEventPointLabel.text = resultData.evtWinPoint.ToString("N0");
				}
				
				UISprite uiBackSprite = uiController.GetUI<UISprite>("BackSprite");
				uiBackSprite.height = 312;
				uiBackSprite.transform.localPosition = new Vector3(111f, -34f, 0f);
				
				GameObject goMaxCombo = tabGO.transform.Find("ResultBonusObject/MaxComboObject").gameObject;
				goMaxCombo.transform.localPosition = new Vector3(111f, -27f, 0f);
				
				pointObject.SetActive(true);
				
				rewardObject.transform.localPosition = new Vector3(432f, 136f, 0f);
				baseObject.transform.localPosition = new Vector3(-13f, -24f, 0f);
				nitroObject.transform.localPosition = new Vector3(-13f, -97f, 0f);
				bonusObject.transform.localPosition = new Vector3(-13f, -210f, 0f);
				coinObject.transform.localPosition = new Vector3(-13f, -288f, 0f);
				
				uiPlusSprite.transform.localPosition = new Vector3(-6f, -53f, 0f);
				uiMulSprite.transform.localPosition = new Vector3(-6f, -174, 0f);

				break;
			}
			case 4:
			{
				// Replaces the nitro and bonus rows with the sponsor row, shows the sponsor bonus
				// when deltaInfo exists, hides the multiply sign and shifts the plus and equals
				// signs.
				UILabel uiSponsorBonusLabel = uiController.GetUI<UILabel>("SponsorBonusLabel");
				UILabel uiSponsorBonusTagLabel = uiController.GetUI<UILabel>("SponsorBonusTagLabel");
				
				if (resultData.deltaInfo != null && uiSponsorBonusLabel != null) {
					uiSponsorBonusLabel.text = resultData.deltaInfo.SponsorBonus.ToString("N0");
				}
				
				// When the tag label is missing neither branch writes to it.
				if (resultData.isPlayerWin && uiSponsorBonusTagLabel != null) {
					// A win gets the win text in green and any other result the lose text in red.
					uiSponsorBonusTagLabel.text = GameData.Instance.GetGameText("battle_result_sponsor_win", null);
					uiSponsorBonusTagLabel.color = new Color(170f / 255f, 220f / 255f, 0f);
				} else if (uiSponsorBonusTagLabel != null) {
					uiSponsorBonusTagLabel.text = GameData.Instance.GetGameText("battle_result_sponsor_false", null);
					uiSponsorBonusTagLabel.color = new Color(234f / 255f, 96f / 255f, 96f / 255f);
				}
				
				nitroObject.SetActive(false);
				bonusObject.SetActive(false);
				
				sponsorObject.SetActive(true);
				
				uiPlusSprite.transform.localPosition = new Vector3(-6f, -53f, 0f);
				uiMulSprite.enabled = false;
				uiEqSprite.transform.localPosition = new Vector3(-6f, -217f, 0f);
				
				break;
			}
		}
	}
}
