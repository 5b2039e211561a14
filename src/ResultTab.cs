/*
 * Runs the post-race result screen. Start builds four tab controllers from the tabs array, in the
 * order total, performance, judgement, reward, and takes the UITab on the same object, so
 * SetResultTab only works after Start. SetResultTab resets the shared BSResultTab.resultData. On a
 * loss it runs a dummy race through trackAttr to pick the opening tab and a warning. It then fills
 * the car cells and plays the record animation side by side and focuses that tab. FocusTab keeps
 * UITab, the car-cell layout and each tab's bEnable in step, and OnDestroy clears the shared
 * BSResultTab data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene component whose serialized fields are the result screen's widgets; the player and opponent
/// car cells are shared by all four tabs and rearranged per tab.
/// </summary>
internal class ResultTab : MonoBehaviour
{
	/// <summary>
	/// Needs at least four entries: Start reads indexes 0 to 3 and wraps each in the tab class for
	/// that position.
	/// </summary>
	[SerializeField]
	private GameObject[] tabs;
	[SerializeField]
	private GameObject playerCarCell;
	[SerializeField]
	private UILabel playerNameLabel;
	[SerializeField]
	private UITexture playerCarTexture;
	[SerializeField]
	private StarBar playerCarStarBar;
	[SerializeField]
	private UILabel playerCarLevelLabel;
	[SerializeField]
	private UILabel playerCarPerformanceLabel;
	[SerializeField]
	private UISprite playerCarWinSprite;
	[SerializeField]
	private UISprite playerCarLoseSprite;
	[SerializeField]
	private GameObject playerMasteryObject;
	[SerializeField]
	private UISprite playerMasteryGaugeSprite;
	[SerializeField]
	private UILabel playerMasteryPercentLabel;
	[SerializeField]
	private UILabel playerMasteryDeltaLabel;
	[SerializeField]
	private GameObject opponentCarCell;
	[SerializeField]
	private GameObject oppUnlockObject;
	[SerializeField]
	private GameObject oppLockObject;
	[SerializeField]
	private UILabel opponentNameLabel;
	[SerializeField]
	private UITexture opponentCarTexture;
	[SerializeField]
	private StarBar opponentCarStarBar;
	[SerializeField]
	private UILabel opponentCarLevelLabel;
	[SerializeField]
	private UILabel opponentCarPerformanceLabel;
	[SerializeField]
	private UISprite opponentCarWinSprite;
	[SerializeField]
	private UISprite opponentCarLoseSprite;
	[SerializeField]
	private UISprite resultGradeSprite;
	[SerializeField]
	private UISprite bonusBCheckSprite;
	[SerializeField]
	private UISprite bonusACheckSprite;
	[SerializeField]
	private UISprite bonusSCheckSprite;
	[SerializeField]
	private UISprite newRecordSprite;
	[SerializeField]
	private GameObject rewardBubble;
	[SerializeField]
	private UILabel coinLabel;
	[SerializeField]
	private GameObject warningObject;
	[SerializeField]
	private UISprite perfWarn;
	[SerializeField]
	private UISprite gradeWarn;
	[SerializeField]
	private TrackAttrAnalyzer trackAttr;

	/// <summary>
	/// Tab shown first; stays at its default 0 unless the dummy-race callback in CalcDummyRecord
	/// sets it to JUDGE or PERF.
	/// </summary>
	private int startTab;
	private UITab uiTab;

	/// <summary>
	/// Local position of the opponent cell on the Total tab; the Performance and Judgement tabs
	/// move it to otherTabPos, further right at x 446.
	/// </summary>
	private Vector3 totalTabPos = new Vector3(160, 82, 0);
	private Vector3 otherTabPos = new Vector3(446, 82, 0);

	/// <summary>
	/// -1 means nothing is focused yet, so the first FocusTab call with any non-negative id passes
	/// the early return.
	/// </summary>
	private int focusingTabID = -1;

	/// <summary>
	/// Order matters: RunTrackAnalyzer reads index 1 as the PerfTab.
	/// </summary>
	private List<BSResultTab> tabList = new List<BSResultTab>();

	/// <summary>
	/// Repeating the current id does nothing. focusingTabID is set before RefreshCarCell because
	/// that method switches on it. Then exactly the tab whose tabType matches gets bEnable true.
	/// </summary>
	public void FocusTab(int _tabType)
	{
		if (focusingTabID == _tabType)
			return;

		focusingTabID = _tabType;
		uiTab.FocusTab(_tabType);
		RefreshCarCell();

		BSResultTab.TabType tabID = (BSResultTab.TabType)_tabType;
		foreach (BSResultTab tab in tabList)
		{
			tab.bEnable = tabID == tab.tabType;
		}
	}

	private void Awake()
	{

	}

	private void Start()
	{
		// Index i of tabs becomes the i-th controller, so the inspector order of tabs must match
		// total, perf, judge, reward.
		tabList.Add(new TotalTab(tabs[0]));
		tabList.Add(new PerfTab(tabs[1]));
		tabList.Add(new JudgeTab(tabs[2]));
		tabList.Add(new RewardTab(tabs[3]));

		uiTab = GetComponent<UITab>();
	}

	public void SetResultTab()
	{
		StartCoroutine(ISetResultTab());
	}
	/// <summary>
	/// Coroutine behind SetResultTab. Only the dummy race is awaited, so startTab is final before
	/// RunTrackAnalyzer and FocusTab read it. SetCarCell and IRaceRecordAnimation are started
	/// without waiting and run while the tab is already focused.
	/// </summary>
	IEnumerator ISetResultTab()
	{
		var result = GameData.Instance.battleResult;

		// Before calculating result, clear the resultData structure.
		BSResultTab.resultData.InitData();

		// Bonus races get no reward tab; every other mode shows the coin bubble instead.
		if(result.RaceType == (int)BATTLE_MODE.BONUS) // BonusMode
			uiTab.DisableButton((int)BSResultTab.TabType.REWARD);
		else
			ShowRewardBubble();

		// On a win no dummy race runs and startTab keeps its default.
		if (!result.IsPlayerWin) // if player lose
		{
			yield return StartCoroutine(CalcDummyRecord());
			if (startTab == (int)BSResultTab.TabType.PERF)
				RunTrackAnalyzer();
		}

		StartCoroutine(SetCarCell());
		StartCoroutine(IRaceRecordAnimation());

		FocusTab(startTab);

		yield return null;
	}

	/// <summary>
	/// Maps the clicked button's object name to a tab; any unrecognized name falls back to TOTAL.
	/// </summary>
	public void ClickTab(GameObject go)
	{
		BSResultTab.TabType type = BSResultTab.TabType.TOTAL;

		if (go.name == "TOTAL")
			type = BSResultTab.TabType.TOTAL;
		else if (go.name == "PERF")
			type = BSResultTab.TabType.PERF;
		else if (go.name == "JUDGE")
			type = BSResultTab.TabType.JUDGE;
		else if (go.name == "REWARD")
			type = BSResultTab.TabType.REWARD;

		FocusTab((int)type);
	}

	/// <summary>
	/// Waits for the result sub-scene's transition before animating. The scene comes from the
	/// battle UI when a BattleManager exists and from the main-scene UI otherwise; if it is not
	/// found the animation starts at once. Nothing runs when the result has no clear record.
	/// </summary>
	protected IEnumerator IRaceRecordAnimation()
	{
		BS_RESULT scene = null;
		if (BattleManager.Instance != null)
			scene = UIManager.GetInstance().GetSubScene((int)BATTLE_SUB_SCENES.BS_RESULT) as BS_RESULT;
		else
			scene = MainsceneUIManager.GetInstance().GetSubScene((int)SUB_SCENES.BS_RESULT) as BS_RESULT;
		if (scene != null)
		{
			while (!scene.bSceneTransDone)
			{
				yield return null;
			}
		}

		var result = GameData.Instance.battleResult;

		if (result.HasClearRec)
		{
			bool isNewRecord = false;

			// Result Grade
			if (result.ClearRec.HasGrade)
			{
				resultGradeSprite.GetComponent<TweenAlpha>().PlayCustom(true);
				resultGradeSprite.GetComponent<TweenScale>().PlayCustom(true);
				// The 0.3 s pauses here and after the B and A bonuses stagger the marks one after
				// another; the S mark is last, so it needs no pause.
				yield return new WaitForSeconds(0.3f);
			}

			// Bonus B flag
			if ((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.BestTime) != 0)
			{
				isNewRecord = true;
				bonusBCheckSprite.enabled = true;
				bonusBCheckSprite.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
				bonusBCheckSprite.alpha = 0.0f;

				iTween.ScaleTo(bonusBCheckSprite.gameObject, iTween.Hash(
					"x", 0.8f,
					"y", 0.8f,
					"easeType", iTween.EaseType.easeInOutBounce,
					"time", 0.6f
					));
				TweenAlpha.Begin(bonusBCheckSprite.gameObject, 0.3f, 1f);
				yield return new WaitForSeconds(0.3f);
			}
			else if ((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.TimeLimit) != 0)
			{
				bonusBCheckSprite.enabled = true;
			}

			// Bonus A flag
			if ((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.BestDamage) != 0)
			{
				isNewRecord = true;
				bonusACheckSprite.enabled = true;
				bonusACheckSprite.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
				bonusACheckSprite.alpha = 0.0f;

				iTween.ScaleTo(bonusACheckSprite.gameObject, iTween.Hash(
					"x", 0.8f,
					"y", 0.8f,
					"easeType", iTween.EaseType.easeInOutBounce,
					"time", 0.6f
					));
				TweenAlpha.Begin(bonusACheckSprite.gameObject, 0.3f, 1f);
				yield return new WaitForSeconds(0.3f);
			}
			else if ((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.NoDamage) != 0)
			{
				bonusACheckSprite.enabled = true;
			}

			// Bonus S flag
			if ((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.BestAccident) != 0)
			{
				isNewRecord = true;
				bonusSCheckSprite.enabled = true;
				bonusSCheckSprite.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
				bonusSCheckSprite.alpha = 0.0f;

				iTween.ScaleTo(bonusSCheckSprite.gameObject, iTween.Hash(
					"x", 0.8f,
					"y", 0.8f,
					"easeType", iTween.EaseType.easeInOutBounce,
					"time", 0.6f
					));
				TweenAlpha.Begin(bonusSCheckSprite.gameObject, 0.3f, 1f);
			}
			else if ((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.NoAccident) != 0)
			{
				bonusSCheckSprite.enabled = true;
			}

			// The new-record badge appears only if at least one of the three best-type flags was
			// set.
			newRecordSprite.gameObject.SetActive(isNewRecord);
		}
	}

	/// <summary>
	/// Nothing is shown when deltaInfo is null. The coin count is formatted with group separators,
	/// for example 12345 becomes "12,345" under an English culture.
	/// </summary>
	void ShowRewardBubble()
	{
		if (BSResultTab.resultData.deltaInfo != null)
		{
			rewardBubble.SetActive(true);
			coinLabel.text = BSResultTab.resultData.deltaInfo.Coin.ToString("N0");
		}
	}

	/// <summary>
	/// Ids outside the four tab types, such as the initial -1, leave the layout unchanged. Only the
	/// Total tab shows the mastery gauge, and the Reward tab hides the opponent cell.
	/// </summary>
	public void RefreshCarCell()
	{
		switch (focusingTabID)
		{
		case (int)BSResultTab.TabType.TOTAL: //Total Tab
			opponentCarCell.SetActive(true);
			opponentCarCell.transform.localPosition = totalTabPos;
			playerMasteryObject.SetActive(true);
			break;
		case (int)BSResultTab.TabType.PERF: //Performance Tab
			opponentCarCell.SetActive(true);
			opponentCarCell.transform.localPosition = otherTabPos;
			playerMasteryObject.SetActive(false);
			break;
		case (int)BSResultTab.TabType.JUDGE: //Judgement Tab
			opponentCarCell.SetActive(true);
			opponentCarCell.transform.localPosition = otherTabPos;
			playerMasteryObject.SetActive(false);
			break;
		case (int)BSResultTab.TabType.REWARD: //Reward Tab
			opponentCarCell.SetActive(false);
			playerMasteryObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Fills both car cells. The player's car is rendered to a texture first and the opponent's
	/// afterwards, each awaited in turn. The global directional-lighting flag is switched off while
	/// they render and restored at the end.
	/// </summary>
	public IEnumerator SetCarCell()
	{
		var result = GameData.Instance.battleResult;

		CarInfo userCarInfo = GameData.Instance.GetCarInfo(result.MyCarInfo.Carid);

		// show only my own car during tutorial battle
		if (BattleManager.Instance != null && BattleManager.Instance.battleMode == BATTLE_MODE.TUTORIAL)
			userCarInfo = result.MyCarInfo;

		S_Car userCar = GameData.Instance.GetCarType(userCarInfo.Cartype);

		bool isPlayerWin = result.IsPlayerWin;

		bool bOldGlobalUseCustomDirectionalLighting = CarColor.GlobalUseCustomDirectionalLighting;
		CarColor.GlobalUseCustomDirectionalLighting = false;
		CarImageManager carImageManager = CarImageManager.Instance;
		playerNameLabel.text = GameData.Instance.user.UserInfo.Charname;
		if (userCar != null)
		{
			if (result.MyCarInfo.HasGrade)
				playerCarStarBar.SetNumStar(result.MyCarInfo.Grade);
			else
				playerCarStarBar.SetNumStar(userCar.Grade);

			if (result.MyCarInfo.HasUpgradeLevel)
				playerCarLevelLabel.text = "Lv." + result.MyCarInfo.UpgradeLevel;
			else
				playerCarLevelLabel.text = "Lv." + userCarInfo.UpgradeLevel;

			int passengerID = result.HasPassenger ? result.Passenger.GirlInfo.Girlid : -1;
			CarAttributes attr = GameData.Instance.GetCarTotalAttribute(userCarInfo.Carid, passengerID, true, true,
				result.HasPassenger, result.HasPassenger, true, result.HasPassenger);
			// When the result carries attributes, adding them to an all-zero set replaces the
			// locally computed totals, and FinalAttr is preferred over Attributes.
			if (result.MyCarInfo.HasAttributes)
			{
				CarAttributes attrZero = CarAttributes.CreateBuilder()
					.SetAttribAcc(0)
					.SetAttribCommon(0)
					.SetAttribDrift(0)
					.SetAttribMaxSpd(0)
					.SetAttribStability(0).Build();
				attr = CommonFunction.SumAttributes(attrZero,
					result.MyCarInfo.HasFinalAttr ? result.MyCarInfo.FinalAttr : result.MyCarInfo.Attributes);
			}

			playerCarPerformanceLabel.text = CommonFunction.CalculatePerformance(attr).ToString();
			// The performance text is tinted pink when a passenger rode along, since the
			// passenger's bonus is included.
			playerCarPerformanceLabel.color = result.HasPassenger ? new Color(1.0f, 0.4f, 1.0f, 1.0f) : Color.white;

			playerCarWinSprite.enabled = isPlayerWin;
			playerCarLoseSprite.enabled = !isPlayerWin;

			playerMasteryObject.SetActive(true);
			// A capacity of 0 gives 0% instead of a division by zero. Example: Mastery 45 of
			// capacity 60 gives 0.75, shown as "75%" and a gauge fill of 0.75.
			float percent = userCarInfo.MasteryCapacity == 0 ? 0.0f : (float)userCarInfo.Mastery / (float)userCarInfo.MasteryCapacity;
			playerMasteryPercentLabel.text = ((int)Mathf.Floor(percent * 100.0f)) + "%";
			playerMasteryGaugeSprite.fillAmount = percent;
			// The custom format always signs the value: 12 becomes "+12", -3 becomes "-3", and 0
			// becomes "+0". A missing delta shows "0".
			playerMasteryDeltaLabel.text = result.HasMyCarInfo && result.MyCarInfo.HasDeltaMastery ? result.MyCarInfo.DeltaMastery.ToString("+#;-#;+0") : "0";
			// A positive mastery gain starts with the label fully transparent; otherwise it is
			// opaque.
			playerMasteryDeltaLabel.alpha = result.HasMyCarInfo && result.MyCarInfo.DeltaMastery > 0 ? 0.0f : 1.0f;

			if (carImageManager != null) {
				yield return StartCoroutine(carImageManager.IRenderCarToTexture(result.MyCarInfo, (tex) =>
					{
						if (tex != null)
						{
							playerCarTexture.mainTexture = tex;
							playerCarTexture.enabled = true;
						}
					}, 268, 178, 25.0f/255.0f, 122.0f/255.0f));
			}
		}

		// In one-car results the opponent cell shows its lock state and none of its details are
		// filled in.
		if (!BSResultTab.resultData.isOneCar)
		{
			if (result.HasOpponentCarInfo)
			{
				if (result.HasOpponentUserInfo)
					opponentNameLabel.text = result.OpponentUserInfo.Charname;
				else
					GameData.Instance.GetCarNameWithPostfix(result.OpponentCarInfo, opponentNameLabel);
				
				opponentCarStarBar.SetNumStar(result.OpponentCarInfo.Grade);
				// An opponent without an upgrade level is shown as "Lv.1".
				opponentCarLevelLabel.text = "Lv."+ (result.OpponentCarInfo.HasUpgradeLevel ? result.OpponentCarInfo.UpgradeLevel : 1);

				opponentCarPerformanceLabel.text = CommonFunction.CalculatePerformance(result.OpponentCarInfo.Attributes).ToString();

				opponentCarWinSprite.enabled = !isPlayerWin;
				opponentCarLoseSprite.enabled = isPlayerWin;

				if (carImageManager != null) {
					yield return StartCoroutine(carImageManager.IRenderCarToTexture(result.OpponentCarInfo, (tex) =>
						{
							if (tex != null)
							{
								opponentCarTexture.mainTexture = tex;
								opponentCarTexture.enabled = true;
							}
						}, 268, 178, 25.0f / 255.0f, 122.0f / 255.0f));
				}
			}
			oppLockObject.SetActive(false);
		}
		else
		{
			oppLockObject.SetActive(true);
			oppUnlockObject.SetActive(false);
		}
		CarColor.GlobalUseCustomDirectionalLighting = bOldGlobalUseCustomDirectionalLighting;
	}

	/// <summary>
	/// Builds TrackData for the battle's track and runs a dummy race between the two attribute sets
	/// in resultData. If the player's car was faster, the loss points to the Judgement tab and its
	/// grade warning; otherwise to the Performance tab and its performance warning. The warning
	/// sprite follows its tab's on/off callbacks, but only while warningObject is active.
	/// </summary>
	IEnumerator CalcDummyRecord()
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;

		TrackData trackData = ScriptableObject.CreateInstance<TrackData>();
		TrackInfo trackInfo = GameData.Instance.GetRaceTrack(battleInfo.Track);
		trackData.Set(trackInfo);

		yield return trackAttr.StartCoroutine(trackAttr.StartDummyRace(trackInfo.TrackId,
			trackData,
			BSResultTab.resultData.myAttr,
			BSResultTab.resultData.oppAttr,
			(myCarFaster) =>
			{
				warningObject.SetActive(true);
				if (myCarFaster)
				{
					uiTab.RegisterOnOffCallback((int)BSResultTab.TabType.JUDGE, () => {
						if (warningObject.activeSelf)
							gradeWarn.gameObject.SetActive(true);
					}, () => {
						if (warningObject.activeSelf)
							gradeWarn.gameObject.SetActive(false);
					});
					startTab = (int)BSResultTab.TabType.JUDGE;
				}
				else
				{
					uiTab.RegisterOnOffCallback((int)BSResultTab.TabType.PERF, () => {
						if (warningObject.activeSelf)
							perfWarn.gameObject.SetActive(true);
					}, () => {
						if (warningObject.activeSelf)
							perfWarn.gameObject.SetActive(false);
					});
					startTab = (int)BSResultTab.TabType.PERF;
				}
			}));
	}

	/// <summary>
	/// Compares both cars on the track, and both completion callbacks hand trackAttr to the
	/// PerfTab. It is started without being awaited, so the Performance tab may show before the
	/// analysis finishes.
	/// </summary>
	void RunTrackAnalyzer()
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		RaceInfo raceInfo = battleInfo.RaceInfo;

		TrackData trackData = ScriptableObject.CreateInstance<TrackData>();
		TrackInfo trackInfo = GameData.Instance.GetRaceTrack(battleInfo.Track);
		trackData.Set(trackInfo);

		System.Action action = () =>
		{
			var perfTab = tabList[1] as PerfTab;
			perfTab.SetComparerState(trackAttr);
		};

		trackAttr.StartCoroutine(trackAttr.AnalyzeTrack(raceInfo.Track.TrackId,
			trackData,
			BSResultTab.resultData.myAttr,
			BSResultTab.resultData.oppAttr,
			action, action));
	}

	/// <summary>
	/// resultData and the other shared tab data are reached through the BSResultTab type and would
	/// carry over to the next result screen, so they are cleared here.
	/// </summary>
	void OnDestroy()
	{
		BSResultTab.ClearData();
	}
}
