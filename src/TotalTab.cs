/*
 * Fills the total result tab: best straight speeds, judgement counts, max combo, race times and
 * the time gap, plus a reward area whose form depends on raceType. LoadTab writes the speed and
 * count labels, then SetOptionByRaceType picks the reward layout, calls SetGradeInfo and rewrites
 * the time labels by battleMode. SetOneCarState runs last for one-car results.
 */
using UnityEngine;

public class TotalTab : BSResultTab {
	GameObject							rewardObject;
	GameObject							sponsorObject;
	GameObject							normalBg;
	GameObject							eventBg;
	GameObject							pointObject;
	GameObject							nitroObject;
	GameObject							expObject;
	
	public TotalTab(GameObject go) {
		if(go != null) {
			tabGO = go;
			rewardObject = tabGO.transform.FindChild("RewardObject").gameObject;
			sponsorObject = tabGO.transform.FindChild("SponsorObject").gameObject;
			normalBg = tabGO.transform.FindChild("BgObject/Normal").gameObject;
			eventBg = tabGO.transform.FindChild("BgObject/Event").gameObject;
			pointObject = rewardObject.transform.FindChild("PointObject").gameObject;
			nitroObject = rewardObject.transform.FindChild("NitroObject").gameObject;
			expObject = rewardObject.transform.FindChild("ExpObject").gameObject;
			uiController.LoadUI<UILabel>(tabGO);
			uiController.LoadUI<UISprite>(tabGO);
		}
		this._tabType = TabType.TOTAL;
	}
	
	public override void LoadTab() {
		tabGO.SetActive(true);
		
		UILabel uiMyStraightLabel = uiController.GetUI<UILabel>("UserBestStraightSpeedLabel");
		uiMyStraightLabel.text = string.Format("{0} km/h", resultData.myMaxSpd.ToString("F1"));
		
		UILabel uiOppStraightLabel = uiController.GetUI<UILabel>("OpponentBestStraightSpeedLabel");
		// A negative opponent speed shows as "-"; otherwise one decimal, e.g. 198.04 gives "198.0
		// km/h".
		uiOppStraightLabel.text = resultData.oppMaxSpd >= 0f ? 
			string.Format("{0} km/h", resultData.oppMaxSpd.ToString("F1")) : "-";
		
		UILabel uiMissLabel = uiController.GetUI<UILabel>("MissLabel");
		uiMissLabel.text = MakeCountString(resultData.missCount);
		
		UILabel uiBadLabel = uiController.GetUI<UILabel>("BadLabel");
		uiBadLabel.text = MakeCountString(resultData.badCount);
		
		UILabel uiGoodLabel = uiController.GetUI<UILabel>("GoodLabel");
		uiGoodLabel.text = MakeCountString(resultData.goodCount);
		
		UILabel uiGreatLabel = uiController.GetUI<UILabel>("GreatLabel");
		uiGreatLabel.text = MakeCountString(resultData.greatCount);
		
		UILabel uiPerfectLabel = uiController.GetUI<UILabel>("PerfectLabel");
		uiPerfectLabel.text = MakeCountString(resultData.perfectCount);
		
		UILabel uiMaxComboLabel = uiController.GetUI<UILabel>("ComboLabel");
		uiMaxComboLabel.text = MakeCountString(resultData.maxComboCount);
		
		SetOptionByRaceType();
		
		if (resultData.isOneCar) {
			SetOneCarState();
		}
	}
		
	public override void UnloadTab() {
		tabGO.SetActive(false);
	}
	
	public override void RefreshTab() {
		tabGO.SetActive(true);
	}
	
	protected override void SetOneCarState() {
		// Only the gap label is hidden; the opponent time label keeps whatever SetOptionByRaceType
		// wrote.
		UILabel uiTimeGapLabel = uiController.GetUI<UILabel>("TimeGapLabel");
		if (resultData.isOneCar) {
			uiTimeGapLabel.enabled = false;			
		}
	}
	
	protected override void SetOptionByRaceType() {
		UILabel uiMyTimeLabel = uiController.GetUI<UILabel>("UserTimeLabel");
		UILabel uiOppTimeLabel = uiController.GetUI<UILabel>("OpponentTimeLabel");
		UILabel uiTimeGapLabel = uiController.GetUI<UILabel>("TimeGapLabel");
		UILabel uiTimeGapTagLabel = uiController.GetUI<UILabel>("TimeGapTagLabel");
		
		// raceType 3 only retitles the gap tag, which the battleMode block below can retitle
		// again; types 3 and 4 skip SetRewardObject, and 4 shows the sponsor panel in place of the
		// reward object.
		if (resultData.raceType == 3) {
			uiTimeGapTagLabel.text = GameData.Instance.GetGameText("BS_RESULT_RunTimeTagLabel", null);
		}
		else if (resultData.raceType == 4) {
			rewardObject.SetActive(false);
			sponsorObject.SetActive(true);
			
			UILabel uiWinLabel = uiController.GetUI<UILabel>("WinLabel");
			UILabel uiBonusLabel = uiController.GetUI<UILabel>("SponsorBonusLabel");
			// Coin and sponsor bonus use "N0" group separators; without deltaInfo both labels keep
			// their current text.
			if (resultData.deltaInfo != null) {
				uiWinLabel.text = resultData.deltaInfo.Coin.ToString("N0");
				uiBonusLabel.text = resultData.deltaInfo.SponsorBonus.ToString("N0");
			}
			
			UILabel uiBonusTagLabel = uiController.GetUI<UILabel>("BonusTagLabel");
			string strGTKey = (resultData.isPlayerWin ? "battle_result_sponsor_win" : "battle_result_sponsor_false");
			uiBonusTagLabel.text = GameData.Instance.GetGameText(strGTKey, null);
			uiBonusTagLabel.color = (resultData.isPlayerWin ? new Color(170f / 255f, 220f / 255f, 0f) : new Color(234f / 255f, 96f / 255f, 96f / 255f));
		}
		else if (resultData.raceType == 6) {
			SetRewardObject();
			normalBg.SetActive(false);
			eventBg.SetActive(true);
			pointObject.SetActive(true);
			
			expObject.transform.localPosition = new Vector3(0f, 8f, 0f);
			nitroObject.transform.localPosition = new Vector3(0f, -18f, 0f);
			UISprite uiNitroSprite = uiController.GetUI<UISprite>("NitroSprite");
			// Sizes are scaled from their current values by 0.8 and truncated, so a width of 45
			// becomes 36.
			uiNitroSprite.width = (int)(uiNitroSprite.width * 0.8f);
			uiNitroSprite.height = (int)(uiNitroSprite.height * 0.8f);
			UISprite uiCoinIconSprite = uiController.GetUI<UISprite>("CoinIconSprite");
			uiCoinIconSprite.width = (int)(uiCoinIconSprite.width * 0.8f);
			uiCoinIconSprite.height = (int)(uiCoinIconSprite.height * 0.8f);			
		}
		else {
			SetRewardObject();
		}
		
		// Runs for every raceType, after the reward layout is chosen and before the time labels
		// are written.
		SetGradeInfo();
		
		// Battle mode 3 shows only the player's time, mode 4 shows chaseMyLeftDist and
		// chaseOppLeftDist with one decimal, and other modes show both times and the gap.
		if (resultData.battleMode == 3) {
			uiTimeGapTagLabel.text = GameData.Instance.GetGameText("BS_RESULT_RemainTimeTagLabel", null);
			uiMyTimeLabel.text = MakeTimeString(resultData.myRaceTime);
			uiOppTimeLabel.text = "-";
		}
		else if (resultData.battleMode == 4) {
			uiTimeGapTagLabel.text = GameData.Instance.GetGameText("BS_RESULT_RemainDistanceTagLabel", null);
			uiMyTimeLabel.text = resultData.chaseMyLeftDist.ToString("F1");
			uiOppTimeLabel.text = resultData.chaseOppLeftDist.ToString("F1");
		}
		else {
			uiMyTimeLabel.text = MakeTimeString(resultData.myRaceTime);
			uiOppTimeLabel.text = (resultData.isOppRetired) || (resultData.oppRaceTime < 0f) ? 
									"-" : MakeTimeString(resultData.oppRaceTime);
			string strGap = string.Empty;
			// A retired opponent gets "-". Otherwise the sign comes from timeGap, with zero
			// counted as "+", and the time string gets the absolute value, e.g. -2.25 gives "(-"
			// plus the string for 2.25 plus ")".
			if (!resultData.isOppRetired) {
				string strSub = (resultData.timeGap < 0d) ? "-" : "+";
				strGap = string.Format("({0}{1})", strSub, MakeTimeString(Mathf.Abs((float)resultData.timeGap), true));
			}
			else {
				strGap = "-";
			}
			uiTimeGapLabel.text = strGap;
		}
	}
}
