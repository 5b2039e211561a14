/*
 * Shows the performance result tab: race times and their gap, top straight and corner speeds for
 * both cars, and a CarPerfComparer fed with both cars' attributes. LoadTab fills the labels, then
 * calls SetOptionByRaceType, which rewrites the time labels by raceType and battleMode, and then
 * SetOneCarState when only one car raced. SetComparerState works apart from that path: from a
 * TrackAttrAnalyzer it highlights attributes the track asks for, places warnings where the
 * opponent is ahead, and records in GameData.Instance.bSuitableTrack whether the track suited the
 * player's car.
 */
using UnityEngine;

public class PerfTab : BSResultTab {
	GameObject								detailObject;
	
	GameObject								oppObject;
	
	CarPerfComparer							perfComparer;
	
	public PerfTab(GameObject go) {
		if (go != null) {
			tabGO = go;
			
			// Labels and sprites are registered only under DetailObject, so GetUI in this class
			// finds names inside it.
			detailObject = tabGO.transform.FindChild("DetailObject").gameObject;
			perfComparer = tabGO.transform.FindChild("PerfComparer").GetComponent<CarPerfComparer>();
			
			oppObject = perfComparer.transform.FindChild("OppObject").gameObject;
			
			uiController.LoadUI<UILabel>(detailObject);
			uiController.LoadUI<UISprite>(detailObject);
		}
		this._tabType = TabType.PERF;
	}
	
	public override void LoadTab() {
		tabGO.SetActive(true);
		
		UILabel uiTimeGapLabel = uiController.GetUI<UILabel>("GapLabel");
		string strGap = string.Empty;
		// The gap appears only when the opponent finished with a non-negative time; e.g. timeGap
		// -1.5 gives "(-" plus the time string for 1.5 plus ")". Only a positive gap gets the red
		// tint, and zero or negative gets the cyan one.
		if (!resultData.isOppRetired && resultData.oppRaceTime >= 0f) {
			string strSub = (resultData.timeGap < 0d) ? "-" : "+";
			strGap = string.Format("({0}{1})", strSub, MakeTimeString(Mathf.Abs((float)resultData.timeGap), true));		
			if (resultData.timeGap > 0f) {
				uiTimeGapLabel.color = new Color(234f / 255f, 69f / 255f, 69f / 255f);
			} else {
				uiTimeGapLabel.color = new Color(153f / 255f, 1f, 1f);
			}
			uiTimeGapLabel.text = strGap;
		} else {
			uiTimeGapLabel.text = string.Empty;
		}
		UILabel uiMyTimeLabel = uiController.GetUI<UILabel>("MyTimeLabel");
		uiMyTimeLabel.text = MakeTimeString(resultData.myRaceTime);
		UILabel uiOppTimeLabel = uiController.GetUI<UILabel>("OppTimeLabel");
		uiOppTimeLabel.text = (resultData.isOppRetired) || (resultData.oppRaceTime < 0f) ?
								"-" : MakeTimeString(resultData.oppRaceTime);
		
		UILabel uiMyLinearSpdLabel = uiController.GetUI<UILabel>("MyLinearSpdLabel");
		uiMyLinearSpdLabel.text = string.Format("{0} km/h", resultData.myMaxLinearSpd.ToString("F1"));
		UILabel uiMyCornerSpdLabel = uiController.GetUI<UILabel>("MyCornerSpdLabel");
		uiMyCornerSpdLabel.text = string.Format("{0} km/h", resultData.myMaxCornerSpd.ToString("F1"));
		
		UILabel uiOppLinearSpdLabel = uiController.GetUI<UILabel>("OppLinearSpdLabel");
		// Opponent speeds below zero show as "-"; others get one decimal, e.g. 212.36 becomes
		// "212.4 km/h".
		uiOppLinearSpdLabel.text = resultData.oppMaxLinearSpd >= 0f ? 
									string.Format("{0} km/h", resultData.oppMaxLinearSpd.ToString("F1")) : "-";
		UILabel uiOppCornerSpdLabel = uiController.GetUI<UILabel>("OppCornerSpdLabel");
		uiOppCornerSpdLabel.text = resultData.oppMaxCornerSpd >= 0f ?
										string.Format("{0} km/h", resultData.oppMaxCornerSpd.ToString("F1")) : "-";
		
		if (perfComparer != null) {
			perfComparer.ShowComparer(true, resultData.myAttr, resultData.oppAttr, false);
		}
		
		// Runs after the time labels are set, so its values win; in battle modes 3 and 4 the gap
		// label keeps the text and colour set above, in other modes only the colour.
		SetOptionByRaceType();
		
		// Comes last so it hides the gap label and the opponent's comparer row after everything
		// else has written to them.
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
		UILabel uiTimeGapLabel = uiController.GetUI<UILabel>("GapLabel");
		uiTimeGapLabel.enabled = false;
		
		oppObject.SetActive(false);
	}
	
	protected override void SetOptionByRaceType() {
		UILabel uiMyTimeLabel = uiController.GetUI<UILabel>("MyTimeLabel");
		UILabel uiOppTimeLabel = uiController.GetUI<UILabel>("OppTimeLabel");
		UILabel uiTimeGapLabel = uiController.GetUI<UILabel>("GapLabel");
		UILabel uiTimeGapTagLabel = uiController.GetUI<UILabel>("RaceTimeTag");
		
		// The battleMode check comes second, so in modes 3 and 4 it replaces the tag text set for
		// raceType 3.
		if (resultData.raceType == 3) {
			uiTimeGapTagLabel.text = GameData.Instance.GetGameText("BS_RESULT_RunTimeTagLabel", null);
		}
		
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
			uiOppTimeLabel.text = resultData.isOppRetired || resultData.oppRaceTime<0f ? 
									"-" : MakeTimeString(resultData.oppRaceTime);
			string strGap = string.Empty;
			// Here the gap text depends only on isOppRetired: a retired opponent gets "-",
			// otherwise the signed gap is built as in LoadTab.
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
	
	public void SetComparerState(TrackAttrAnalyzer trackAttr)
	{
		// Each array lists MaxSpd, Acc, Stability and Drift in that order, so index i means the
		// same attribute in all three and matches comparer label i+1.
		int[] arrTrackAttr = new int[] {trackAttr.suitableCarAttr.AttribMaxSpd, trackAttr.suitableCarAttr.AttribAcc, trackAttr.suitableCarAttr.AttribStability, trackAttr.suitableCarAttr.AttribDrift};
		int[] arrPlayerAttr = new int[] {trackAttr.playerCarAttr.AttribMaxSpd, trackAttr.playerCarAttr.AttribAcc, trackAttr.playerCarAttr.AttribStability, trackAttr.playerCarAttr.AttribDrift};
		int[] arrOppAttr = new int[] {resultData.oppAttr.AttribMaxSpd, resultData.oppAttr.AttribAcc, resultData.oppAttr.AttribStability, resultData.oppAttr.AttribDrift};
		
		int iPerfPlayer = CommonFunction.CalculatePerformance(trackAttr.playerCarAttr);
		
		GameObject goNameObject = perfComparer.transform.Find("NameObject").gameObject;
		GameObject goWarningObject1 = perfComparer.transform.Find("ValueObject/AttrWarningObject1").gameObject;
		GameObject goWarningObject2 = perfComparer.transform.Find("ValueObject/AttrWarningObject2").gameObject;
		
		UILabel[] arrLabels = goNameObject.GetComponentsInChildren<UILabel>();
		
		if (!trackAttr.IsSuitable) {
			int iCount = 0;
			// An attribute is highlighted when the track's need is positive and above the player's
			// total performance times the TrackSuitableValue constant; e.g. with performance 1000
			// and a factor of 0.06 the bar is 60, so a need of 75 qualifies.
			for (int i = 0; i < 4; ++i) { 
				if (arrTrackAttr[i] > 0 && arrTrackAttr[i] > iPerfPlayer * (float)GameData.Instance.GetVConstNumber("TrackSuitableValue", 0.06))
				{
					arrLabels[i+1].fontSize = 26;
					arrLabels[i+1].color = new Color(104f / 255f, 171f / 255f, 1f);
					if (arrPlayerAttr[i] < arrOppAttr[i]) {
						// The first warning uses AttrWarningObject1 and every later one
						// AttrWarningObject2, moved to that attribute's label row.
						GameObject goWarning = iCount++ == 0 ? goWarningObject1 : goWarningObject2;
						
						goWarning.SetActive(true);
						
						goWarning.transform.localPosition = new Vector3(-458f, arrLabels[i+1].transform.localPosition.y, 0f);
						
						UILabel uiLabel = goWarning.GetComponentInChildren<UILabel>();
						// Set only where the player is below the opponent, so the bracketed
						// difference is negative, e.g. 40 against 55 gives "[-15]".
						uiLabel.text = string.Format("[{0}]", arrPlayerAttr[i]-arrOppAttr[i]);
					}
				}
			}
			
			GameData.Instance.bSuitableTrack = false;
		} else {
			// On a suitable track one total warning shows the player's overall performance minus
			// the opponent's, e.g. 820 and 790 give "[30]".
			GameObject goWarningObject = perfComparer.transform.Find("ValueObject/TotalWarningObject").gameObject;
			goWarningObject.SetActive(true);
			
			UILabel uiLabel = goWarningObject.GetComponentInChildren<UILabel>();
			
			int iCalPerfPlayer = CommonFunction.CalculatePerformance(trackAttr.playerCarAttr);
			int iCalPerfOpp = CommonFunction.CalculatePerformance(resultData.oppAttr);
			
			
			if (uiLabel != null) {
				uiLabel.text = string.Format("[{0}]", iCalPerfPlayer - iCalPerfOpp);
			}	
			
			GameData.Instance.bSuitableTrack = true;
		}
	}
}
