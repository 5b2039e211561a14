/*
 * Fills the judge result tab from resultData with both cars' nitro use and efficiency, the
 * player's and opponent's judgement counts, and one flag-chosen sprite per side. The constructor
 * caches the opponent grade object and registers the tab's labels and sprites with uiController,
 * so the name lookups in LoadTab depend on it having run with a non-null object. UnloadTab and
 * RefreshTab only toggle the tab's active state.
 */
using UnityEngine;

public class JudgeTab : BSResultTab {
	/// <summary>
	/// Kept from the constructor so LoadTab can hide the opponent's grade in a one-car result.
	/// </summary>
	GameObject							oppGradeObject;
	
	public JudgeTab(GameObject go) {
		if (go != null) {
			tabGO = go;
			
			oppGradeObject = tabGO.transform.FindChild("JudgeObject/OppObject/MyGradeObject/GradeObject").gameObject;
			
			uiController.LoadUI<UILabel>(tabGO);
			uiController.LoadUI<UISprite>(tabGO);
		}
		this._tabType = TabType.JUDGE;
	}
	
	public override void LoadTab() {
		tabGO.SetActive(true);
		
		UILabel uiMyNitroUseCountLabel = uiController.GetUI<UILabel>("MyUsedNitroLabel");
		// The integer nitro count is shown in decimal.
		uiMyNitroUseCountLabel.text = resultData.myNitroUseCount.ToString();
		
		UILabel uiMyNitroEffLabel = uiController.GetUI<UILabel>("MyNitroEffLabel");
		// Efficiency is shown with two decimals, so 1.456 becomes "1.46".
		uiMyNitroEffLabel.text = resultData.myNitroEff.ToString("F2");
		
		UILabel uiOppNitroUseCountLabel = uiController.GetUI<UILabel>("OppUsedNitroLabel");
		// A negative opponent value stands for no data and shows as "-"; opponent efficiency below
		// follows the same rule.
		uiOppNitroUseCountLabel.text = resultData.oppNitroUseCount >= 0 ? resultData.oppNitroUseCount.ToString() : "-";
		
		UILabel uiOppNitroEffLabel = uiController.GetUI<UILabel>("OppNitroEffLabel");
		uiOppNitroEffLabel.text = resultData.oppNitroEff >= 0f ? resultData.oppNitroEff.ToString("F2") : "-";
		
		UILabel uiMyMissPercentLabel = uiController.GetUI<UILabel>("MyMissPercentLabel");
		uiMyMissPercentLabel.text = resultData.missCount.ToString();

		UILabel uiMyBadPercentLabel = uiController.GetUI<UILabel>("MyBadPercentLabel");
		uiMyBadPercentLabel.text = resultData.badCount.ToString();

		UILabel uiMyGoodPercentLabel = uiController.GetUI<UILabel>("MyGoodPercentLabel");
		uiMyGoodPercentLabel.text = resultData.goodCount.ToString();

		UILabel uiMyGreatPercentLabel = uiController.GetUI<UILabel>("MyGreatPercentLabel");
		uiMyGreatPercentLabel.text = resultData.greatCount.ToString();
		
		UILabel uiMyPerfectPercentLabel = uiController.GetUI<UILabel>("MyPerfectPercentLabel");
		uiMyPerfectPercentLabel.text = resultData.perfectCount.ToString();
		
		UISprite uiMyCheckerSprite = uiController.GetUI<UISprite>("MyCheckerSprite");
		// The sprite is picked by bMyPS: "result_o_icon" when true, "result_x_icon" otherwise; the
		// opponent sprite below follows bOppPS the same way.
		uiMyCheckerSprite.spriteName = (resultData.bMyPS ? "result_o_icon" : "result_x_icon");
		
		UILabel uiOppMissPercentLabel = uiController.GetUI<UILabel>("OppMissPercentLabel");
		uiOppMissPercentLabel.text = MakeCountString(resultData.oppMissCount);
		
		UILabel uiOppBadPercentLabel = uiController.GetUI<UILabel>("OppBadPercentLabel");
		uiOppBadPercentLabel.text = MakeCountString(resultData.oppBadCount);
		
		UILabel uiOppGoodPercentLabel = uiController.GetUI<UILabel>("OppGoodPercentLabel");
		uiOppGoodPercentLabel.text = MakeCountString(resultData.oppGoodCount);
		
		UILabel uiOppGreatPercentLabel = uiController.GetUI<UILabel>("OppGreatPercentLabel");
		uiOppGreatPercentLabel.text = MakeCountString(resultData.oppGreatCount);
		
		UILabel uiOppPerfectPercentLabel = uiController.GetUI<UILabel>("OppPerfectPercentLabel");
		uiOppPerfectPercentLabel.text = MakeCountString(resultData.oppPerfectCount);
		
		UISprite uiOppCheckerSprite = uiController.GetUI<UISprite>("OppCheckerSprite");
		uiOppCheckerSprite.spriteName = (resultData.bOppPS ? "result_o_icon" : "result_x_icon");
		
		// With one car the NoneLabel is enabled and the opponent's check sprite and grade object
		// are hidden; this runs last, after the opponent labels were already filled.
		if (resultData.isOneCar) {
			UILabel uiNoneLabel = uiController.GetUI<UILabel>("NoneLabel");
			uiNoneLabel.enabled = true;
			
			uiOppCheckerSprite.enabled = false;
			oppGradeObject.SetActive(false);
		}
	}
		
	public override void UnloadTab() {
		tabGO.SetActive(false);
	}
	
	public override void RefreshTab() {
		tabGO.SetActive(true);
	}
}
