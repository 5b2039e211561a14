/*
 * Shows the world-tour matchmaking screen. The player's car, rank and win rate sit on one side,
 * the opponent chosen by the server on the other, with a countdown to the race. Enter subscribes
 * to the match-answer and match-result events, fills the player's panel and starts a loading bar
 * timed from the stored match end time. An answer resets that bar and the reward labels; a result
 * fills the opponent panel and starts a one-second countdown. The flag bReceiveBattleMatchResult
 * links the two: if the bar and an extra wait finish before a result has set it, a disconnect
 * error is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Announce.Types;
using UnityEngine;

public class SSMatching : SubScene
{
	[SerializeField] private UILabel worldTourEndTimeLabel;
	[SerializeField] private UILabel worldTourTitleLabel;
	[SerializeField] private UILabel worldTourTimeLabel;
	[SerializeField] private MapWindow mapWindow;

	[SerializeField] private UILabel myIdLabel;
	[SerializeField] private UILabel myGradeLabel;
	[SerializeField] private UILabel myLevelLabel;
	[SerializeField] private UILabel myWinLabel;
	[SerializeField] private UILabel myPerformanceLabel;

	[SerializeField] private UILabel enemyIdLabel;
	[SerializeField] private UILabel enemyGradeLabel;
	[SerializeField] private UILabel enemyLevelLabel;
	[SerializeField] private UILabel enemyWinLabel;
	[SerializeField] private UILabel enemyPerformanceLabel;

	[SerializeField] private UISprite enemyOffSprite;

	[SerializeField] private UISprite enemyLiveSprite;

	[SerializeField] private UILabel winTagLabel;
	[SerializeField] private UILabel performanceTagLabel;
	[SerializeField] private UILabel bonusTagLabel;
	[SerializeField] private UILabel pointTagLabel;
	[SerializeField] private UILabel pointWinTagLabel;
	[SerializeField] private UILabel pointLoseTagLabel;

	[SerializeField] private UILabel bonusLabel;
	[SerializeField] private UILabel pointWinLabel;
	[SerializeField] private UILabel pointLoseLabel;

	[SerializeField] private UILabel loadingTagLabel;
	[SerializeField] private UILabel newenumyButtonLabel;

	[SerializeField] private UILabel coinLabel;

	[SerializeField] private UILabel countDownLabel;

	[SerializeField] private GameObject enemyObject;

	[SerializeField] private GameObject loadingObject;

	[SerializeField] private UITexture myCarTexture;

	[SerializeField] private UITexture enemyCarTexture;

	[SerializeField] private UISprite myGradeSprite;
	[SerializeField] private UISprite enemyGradeSprite;
	[SerializeField] private UISprite loadingSprite;
	[SerializeField] private StarBar myGrade;
	[SerializeField] private StarBar enumyGrade;
	[SerializeField] private CarPerfComparer perfComparer;

	/// <summary>
	/// Whole seconds left before the race, set from a match result and lowered once a second by
	/// CountDown until it reaches zero.
	/// </summary>
	private int countDown;

	/// <summary>
	/// Computed once in Enter from the player's total attributes; EnemyDataLoad subtracts the
	/// opponent's four-attribute sum from it.
	/// </summary>
	private int myPerformanceSum;

	/// <summary>
	/// Set true only by BattleMatchResultCallback and cleared by LoadReflash and Enter;
	/// BonusBarAnimation reads it once, after its final wait, to decide whether to raise the
	/// disconnect error.
	/// </summary>
	private bool bReceiveBattleMatchResult = false;

	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	public override IEnumerator InitSubScene()
	{
		worldTourEndTimeLabel.text = GameData.Instance.GetGameText("world_tour_end_time");
		performanceTagLabel.text = GameData.Instance.GetGameText("matching_performance");
		bonusTagLabel.text = GameData.Instance.GetGameText("matching_bonus");
		pointTagLabel.text = GameData.Instance.GetGameText("matching_point");
		pointWinTagLabel.text = GameData.Instance.GetGameText("matching_point_win");
		pointLoseTagLabel.text = GameData.Instance.GetGameText("matching_point_lose");
		newenumyButtonLabel.text = GameData.Instance.GetGameText("matching_new_enumy_button");
		loadingTagLabel.text = GameData.Instance.GetGameText("matching_search");

		yield return null;
	}

	public override IEnumerator Enter(SubSceneParameter param = null)
	{

		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		FuelCreditGoldPanel.BUTTONTYPE buttonType = FuelCreditGoldPanel.BUTTONTYPE.PREV;
		string title = GameData.Instance.GetGameText("topbar_prev");
		FuelCreditGoldPanel.BARTYPE barType = FuelCreditGoldPanel.BARTYPE.DEFAULT;
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(buttonType, title, barType, this.gameObject, "OnClickBack");

		// Each of these three subscriptions is removed in Exit, so match messages stop reaching
		// this screen once it is left.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		GameEvent.battleMatchAnsCallback += this.BattleMatchAnsCallback;
		GameEvent.battleMatchResultCallback += this.BattleMatchResultCallback;

		WorldTourInfo woldTour = GameData.Instance.user.WorldTour;
		WorldTourRecord myWorldTour = GameData.Instance.user.MyWorldTour;


		CarInfo mycar = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
		S_Car sCar = GameData.Instance.GetCarType(mycar.Cartype);
		CarAttributes attr = GameData.Instance.GetCarTotalAttribute(GameData.Instance.user.UserInfo.Currentcar, GameData.Instance.user.UserInfo.PassengerGirl, true, true, true, true, true, true);
		// The same total-attribute call is repeated for the comparer in OnClickNewEnumy and
		// EnemyDataLoad; only here is it reduced to a single number and kept.
		myPerformanceSum = CommonFunction.CalculatePerformance(attr);

		myGrade.SetNumStar(sCar.Grade);

		myIdLabel.text = GameData.Instance.user.UserInfo.Charname;
		// A ranked tier shows the tier text followed by the grade number; an unranked record puts
		// the grade into the unrank format text instead.
		if (myWorldTour.RankTier != (int)WORLDTOUR_TIER.UNRANK) {
			myGradeLabel.text = GameData.Instance.GetGameText("world_tour_tier_" + myWorldTour.RankTier) + myWorldTour.RankTierGrade.ToString();
		} else {
			myGradeLabel.text = string.Format(GameData.Instance.GetGameText("world_tour_unrank"), myWorldTour.RankTierGrade.ToString());
		}
		myLevelLabel.text = "Lv." + mycar.UpgradeLevel;

		// For example, 3 wins and 1 loss give 3 / 4 * 100 = 75; with no games the division is 0/0
		// and gives no number, so the next line replaces the rate with 0.
		int winningRate = (int)(((float)myWorldTour.WinCount) / ((float)myWorldTour.WinCount + (float)myWorldTour.LoseCount) * 100f);
		if (myWorldTour.WinCount == 0 && myWorldTour.LoseCount == 0) winningRate = 0;
		myWinLabel.text = string.Format(GameData.Instance.GetGameText("world_race_win_rate"), winningRate.ToString());

		// The sprite name uses the tier minus one, so tier 3 selects "tier_2".
		myGradeSprite.spriteName = "tier_" + (myWorldTour.RankTier - 1);

		// Until a result arrives, the comparer is shown with the player's attributes and no
		// opponent.
		perfComparer.ShowComparer(true, attr, null);

		// The car image is rendered asynchronously and is assigned only when a texture comes back,
		// so the previous texture stays otherwise.
		StartCoroutine(this.LoadData(mycar, (tex) => {
			if (tex != null)
				this.myCarTexture.mainTexture = tex;
		}));

		this.SetData();

		this.MyDataLoad();
		this.LoadReflash();

		// Runs at once and then every second until Exit cancels it, replacing the raw end date
		// that SetData wrote.
		InvokeRepeating("ExpireTimeCheck", 0f, 1f);
		yield return null;

		// The match answer and result stored in GameData may have arrived before this screen
		// subscribed, so they are replayed here. The answer goes first because its LoadReflash
		// hides the opponent and clears the flag. Replaying the result after it fills the opponent
		// panel and sets the flag again.
		bReceiveBattleMatchResult = false;

		if (GameData.Instance.matchAns != null)
			BattleMatchAnsCallback(GameData.Instance.matchAns);
		if (GameData.Instance.matchResult != null)
			BattleMatchResultCallback(GameData.Instance.matchResult);
	}

	public override IEnumerator OnFinishSceneTransition()
	{
		GameData.Instance.SetAnnounceFilter(EnumPlace.WEEKLY_MATCHING);

		yield return null;
	}

	//---------------------------------------------------------------
	void SetData()
	{
		WorldTourInfo woldTour = GameData.Instance.user.WorldTour;
		WorldTourRecord myWorldTour = GameData.Instance.user.MyWorldTour;

		if (woldTour.HasIsPreSeason && woldTour.IsPreSeason) {
			worldTourTitleLabel.text = GameData.Instance.GetGameText("world_tour_pretitle");
		}
		else {
			// The month number picks a text key, so month 3 reads "month_3"; the year is appended
			// and the season text follows the formatted title.
			string monthStr = GameData.Instance.GetGameText(string.Format("month_{0}", woldTour.Month)) + " " + woldTour.Year;
			worldTourTitleLabel.text = string.Format(GameData.Instance.GetGameText("world_tour_title"), monthStr) + 
				" " + GameData.Instance.GetGameText(string.Format("world_tour_season _{0}", woldTour.Season));
		}

		worldTourTimeLabel.text = woldTour.EndDate.ToString();
	}

	public override void Exit()
	{
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameEvent.battleMatchAnsCallback -= this.BattleMatchAnsCallback;
		GameEvent.battleMatchResultCallback -= this.BattleMatchResultCallback;

		// Undoes the WEEKLY_MATCHING filter set in OnFinishSceneTransition.
		GameData.Instance.SetAnnounceFilter(EnumPlace.ALL);

		CancelInvoke("ExpireTimeCheck");
	}

	void OnClickBack()
	{
		UXAudio.OnBack();

		bool needForceExit = false;
		bool isLocalMode = false;

		// The live sprite is switched on by EnemyDataLoad when the opponent's tour type is live,
		// and that sets isLocalMode here.
		if (enemyOffSprite != null && enemyLiveSprite != null)
		{
			if (enemyLiveSprite.enabled)
				isLocalMode = true;
		}

		if (GameData.Instance != null && GameData.Instance.user != null)
		{
			WorldTourRecord myWorldTour = GameData.Instance.user.MyWorldTour;
			if (myWorldTour.LeftTry <= 0)
				needForceExit = true;
		}

		// Four popup texts are possible: isLocalMode picks the offline keys, and a try count of
		// zero or below picks the cash text over the coin one.
		string message = string.Empty;

		if (!isLocalMode)
		{
			if (!needForceExit)
				message = GameData.Instance.GetGameText("worldrace_popup_exitcoin");
			else
				message = GameData.Instance.GetGameText("worldrace_popup_exitcash");
		}
		else
		{
			if (!needForceExit)
				message = GameData.Instance.GetGameText("worldrace_popup_exitcoinoffline");
			else
				message = GameData.Instance.GetGameText("worldrace_popup_exitcashoffline");
		}

		// Only the OK choice, reported as true, goes on to send the stop request; cancel leaves
		// the screen as it is.
		PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert",
						message, 
																GameData.Instance.GetGameText("popup_common_ok"),
																GameData.Instance.GetGameText("popup_common_cancel"), 
						(forceExit) =>
						{
							if (forceExit)
							{
								OnClickBack_Exit();
							}
						}, Vector3.zero);
	}

	void OnClickBack_Exit()
	{
		// Nothing here leaves the screen by itself; if no reply ends the loading dialog within 10
		// seconds, its timeout calls NetworkTimeout.
		MsgStopMatchReq msg = MsgStopMatchReq.CreateBuilder().Build() as MsgStopMatchReq;
		Session.Instance._.Send(msg);

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () =>
		{
			GameData.Instance.NetworkTimeout(false);
		});
	}

	void OnClickNewEnumy()
	{
		// The comparer goes back to the player's attributes alone while a new opponent is searched
		// for.
		CarAttributes attr = GameData.Instance.GetCarTotalAttribute(GameData.Instance.user.UserInfo.Currentcar, GameData.Instance.user.UserInfo.PassengerGirl, true, true, true, true, true, true);
		perfComparer.ShowComparer(true, attr, null, true);

		MsgBattleMatchReq msg = MsgBattleMatchReq.CreateBuilder().Build() as MsgBattleMatchReq;
		// A reply that arrives as MsgBattleMatchAns reaches BattleMatchAnsCallback through the
		// event subscribed in Enter, and that callback restarts the bar.
		Session.Instance._.Send(msg);

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () =>
		{
			GameData.Instance.NetworkTimeout(false);
		});
	}

	void OnUserdataChange()
	{
	}

	void LoadReflash()
	{
		// Seconds until the match end time in server time. If this is already negative, the bar
		// loop runs no frames and goes straight to the final wait.
		double duration = GameData.Instance.matchEndTime - Session.Instance.GetServerTime();

		loadingObject.SetActive(true);
		enemyObject.SetActive(false);

		// A countdown left from an earlier result is stopped and its label emptied before the new
		// search starts.
		CancelInvoke("CountDown");
		countDownLabel.text = string.Empty;
		bReceiveBattleMatchResult = false;

		// The bar of an earlier search would check the flag of this one, so it is stopped.
		StopCoroutine("BonusBarAnimation");
		StartCoroutine("BonusBarAnimation", (float)duration);

		// A dash stands in for each reward until EnemyDataLoad writes the real values.
		bonusLabel.text = "-";
		pointWinLabel.text = "-";
		pointLoseLabel.text = "-";
	}

	void MyDataLoad()
	{

	}

	void EnemyDataLoad(MsgBattleMatchResult msg)
	{
		// Swaps the loading panel for the opponent panel and fills it from the result message.
		loadingObject.SetActive(false);
		enemyObject.SetActive(true);

		enemyIdLabel.text = msg.OpponentUserInfo.Charname;
		if (msg.OpponentRecord.RankTier != (int)WORLDTOUR_TIER.UNRANK) {
			enemyGradeLabel.text = GameData.Instance.GetGameText("world_tour_tier_" + msg.OpponentRecord.RankTier) + msg.OpponentRecord.RankTierGrade.ToString();
		} else {
			enemyGradeLabel.text = string.Format(GameData.Instance.GetGameText("world_tour_unrank"), msg.OpponentRecord.RankTierGrade.ToString());
		}
		enemyLevelLabel.text = "Lv." + msg.OpponentCarInfo.UpgradeLevel.ToString();

		// Only the live tour type shows the live sprite; every other type shows the off sprite.
		if (msg.MatchTourType == (int)TOUR_TYPE.LIVE)
		{
			enemyOffSprite.enabled = false;
			enemyLiveSprite.enabled = true;
		}
		else
		{
			enemyOffSprite.enabled = true;
			enemyLiveSprite.enabled = false;
		}

		int winningRate = (int)(((float)msg.OpponentRecord.WinCount) / ((float)msg.OpponentRecord.WinCount + (float)msg.OpponentRecord.LoseCount) * 100f);
		if (msg.OpponentRecord.WinCount == 0 && msg.OpponentRecord.WinCount == 0) winningRate = 0;
		enemyWinLabel.text = string.Format(GameData.Instance.GetGameText("world_race_win_rate"), winningRate.ToString());

		// The opponent's performance is the plain sum of acceleration, drift, top speed and
		// stability.
		int enumyPerformanceSum = msg.OpponentCarInfo.Attributes.AttribAcc 
									+ msg.OpponentCarInfo.Attributes.AttribDrift 
									+ msg.OpponentCarInfo.Attributes.AttribMaxSpd 
									+ msg.OpponentCarInfo.Attributes.AttribStability;

		CarAttributes attr = GameData.Instance.GetCarTotalAttribute(GameData.Instance.user.UserInfo.Currentcar, GameData.Instance.user.UserInfo.PassengerGirl, true, true, true, true, true, true);
		perfComparer.gameObject.SetActive(true);
		perfComparer.ShowComparer(true, attr, msg.OpponentCarInfo.Attributes, true);
		int diffSum = myPerformanceSum - enumyPerformanceSum;

		S_Car enumyCar = GameData.Instance.GetCarType(msg.OpponentCarInfo.Cartype);
		enumyGrade.SetNumStar(enumyCar.Grade);

		// These replace the dashes set by LoadReflash.
		bonusLabel.text = msg.MatchReward.SponsorBonus.ToString();
		pointWinLabel.text = msg.MatchReward.WinRacePoint.ToString();
		pointLoseLabel.text = msg.MatchReward.LoseRacePoint.ToString();


		StartCoroutine(this.LoadData(msg.OpponentCarInfo, (tex) => {
			if (tex != null)
				this.enemyCarTexture.mainTexture = tex;
		}));

		enemyGradeSprite.spriteName = "tier_" + (msg.OpponentRecord.RankTier - 1);
	}

	public void BattleMatchAnsCallback(MsgBattleMatchAns msg)
	{
		// The map changes only when the answer carries a track; otherwise the previous map stays.
		if (msg.HasTrack)
		{
			mapWindow.SetMapInfo(GameData.Instance.GetRaceTrack(msg.Track));
		}

		// Stored in GameData so LoadReflash, here and on a later Enter, can time the bar from it.
		GameData.Instance.matchEndTime = msg.MatchEndTime;

		coinLabel.text = msg.RetryCost.Coin.ToString();
		this.LoadReflash();
	}

	void BattleMatchResultCallback(MsgBattleMatchResult msg)
	{
		// Stops any running countdown, so two repeating CountDown calls never run at once.
		CancelInvoke("CountDown");

		EnemyDataLoad(msg);
		double leftTime = msg.BattleStartTime - Session.Instance.GetServerTime();

		// The cast truncates and the check below rounds up from one half: 4.6 seconds shows 5,
		// while 4.3 shows 4.
		countDown = (int)leftTime;
		// Display Time는 반올림 처리하도록 수정(0.5 이상인 경우 더때려줌)
		if (leftTime - countDown >= 0.5)
		{
			countDown++;
		}

		countDownLabel.text = string.Format(GameData.Instance.GetGameText("matching_count_down"), countDown.ToString());
		// The first decrement comes one second after the label is first written.
		InvokeRepeating("CountDown", 1.0f, 1.0f);

		bReceiveBattleMatchResult = true;
	}


	void CountDown()
	{
		// The call that finds the counter already at zero cancels the repeat, so the label stays
		// at 0.
		if (countDown > 0) {
			countDown--;
			countDownLabel.text = string.Format(GameData.Instance.GetGameText("matching_count_down"), countDown.ToString());
		}
		else
			CancelInvoke("CountDown");
	}

	void ExpireTimeCheck()
	{
		// Seconds left until the tour's end date. For example, 90061 gives 1 day, 1 hour, 1 minute
		// and 1 second, shown in the day format as 1 and 1.
		double expiryTime = GameData.Instance.user.WorldTour.EndDate - Session.Instance.GetServerTime();

		if (expiryTime < 0)
		{
			// A past end date shows "00" and "00" in the minute format.
			worldTourTimeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), "00", "00");
		}
		else
		{
			int day = (int)(expiryTime / (60 * 60 * 24));
			int hour = (int)((expiryTime - (day * (60 * 60 * 24))) / (60 * 60));
			int min = (int)((expiryTime - (day * (60 * 60 * 24)) - (hour * (60 * 60))) / 60);
			int sec = (int)(expiryTime - (day * (60 * 60 * 24)) - (hour * (60 * 60)) - (min * 60));

			// The largest non-zero unit picks the format, and each format shows only that unit and
			// the next smaller one.
			if (day != 0)
				worldTourTimeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_day"), day.ToString(), hour.ToString());
			else if (hour != 0)
				worldTourTimeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_hour"), hour.ToString(), min.ToString());
			else
				worldTourTimeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), min.ToString(), sec.ToString());
		}
	}

	public IEnumerator LoadData(CarInfo carInfo, Action<Texture> callback)
	{
		// Renders the car into a 320 by 184 texture and passes it on only when it is not null.
		yield return StartCoroutine(CarImageManager.Instance.IRenderCarToTexture(carInfo, (tex) => {
			if (tex != null) {
				callback(tex);
			}
		}, 320, 184, 22f / 255f, 123f / 255f));

		yield return null;
	}

	/// <summary>
	/// Fills the loading sprite over duration seconds, then waits once more before checking for a
	/// match result. Each frame the value is lerped from the current fill toward 160 by the elapsed
	/// fraction, then divided by 160. For example, from an empty bar at half the duration, the
	/// value is 80 and the fill is 0.5.
	/// </summary>
	public IEnumerator BonusBarAnimation(float duration)
	{
		float currentTime = RealTime.time;
		while (RealTime.time - currentTime <= duration)
		{
			float value = Mathf.Lerp(loadingSprite.fillAmount, 160f, (RealTime.time - currentTime) / duration);
			loadingSprite.fillAmount = (value / 160f);
			yield return null;
		}

		// The extra wait is a configured constant that defaults to 6 seconds.
		float waitMatchingTime = (float)GameData.Instance.GetVConstNumber("wait_matching_time", 6d);
		yield return new WaitForSeconds(waitMatchingTime);

		if (!bReceiveBattleMatchResult) {
			// The error offers two actions: one disconnects the session and the other quits the
			// application.
			GameData.Instance.NetworkDisconnectError(() =>
			{
				Session.Instance.Disconnect();
			},
			() =>
			{
				Application.Quit();
			}, true);
		}

	}
}
