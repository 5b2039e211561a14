/*
 * Runs the weekly race screen as a sub-scene. Enter sets up the top bar, subscribes to user-data
 * changes, asks the server for race info behind a loading dialog, prepares the tabs, picks a race
 * tab and plays the open animation. SetData closes the loading dialog, starts a once-per-second
 * countdown and refreshes the tabs and the detail window. currentWindowType records whether the
 * race view or the result view is showing, and OnClickRaceStart uses it to decide which window a
 * tab click fills. Exit undoes the subscription and stops the countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SSWeeklyRace : SubScene
{
	/// <summary>
	/// Which window is showing. OnClickRaceStart uses it to choose between the race detail window
	/// and the result window.
	/// </summary>
	private enum WEEKLY_RACE_WINDOW_TYPE
	{
		RACE = 0,
		RESULT = 1,
	};

	/// <summary>
	/// Written by ShowWeeklyRaceDetail and ShowWeeklyRaceResult, and read in OnClickRaceStart.
	/// </summary>
	WEEKLY_RACE_WINDOW_TYPE currentWindowType;

	[SerializeField]
	UILabel expiringTimeLabel;

	[SerializeField]
	private WeeklyRaceDetailWindow weeklyRaceDetailWindow;

	[SerializeField]
	private WeeklyRaceResultDetailWindow weeklyRaceResultDetailWindow;

	/// <summary>
	/// Tab i stands for the race whose enum value is i + 1. SetData, ShowWeeklyRaceResult and
	/// OnClickTab all rely on this order.
	/// </summary>
	[SerializeField]
	private WeeklyRaceTab[] tabs;

	bool isExpireConditionChanged;

	/// <summary>
	/// raceSelectObject's children, raceDetailObject and raceTitleMainObject are the parts
	/// IOpenCloseEffect fades and slides.
	/// </summary>
	[SerializeField]
	public GameObject raceSelectObject;
	[SerializeField]
	public GameObject raceDetailObject;
	[SerializeField]
	public GameObject raceTitleMainObject;

	/// <summary>
	/// The hardware back button takes the same path as the top bar's prev button.
	/// </summary>
	public override void OnClickAndroidBackButton()
    {
		this.OnClickBack();
    }

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		MainsceneUIManager.GetInstance().Set3DBackgroundType( MainsceneUIManager.BGTYPE.NONE );

		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		// The prev button calls OnClickBack by name on this GameObject.
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(FuelCreditGoldPanel.BUTTONTYPE.PREV,
		                                                                 GameData.Instance.GetGameText("topbar_prev"),
		                                                                 FuelCreditGoldPanel.BARTYPE.DEFAULT,
		                                                                 gameObject, "OnClickBack",
		                                                                 true);

		// Exit removes this handler again. Without that, the event would keep calling into this
		// scene.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		isExpireConditionChanged = false;

		// If nothing calls EndLoad within 10 s, the loading dialog calls NetworkTimeout. SetData
		// is where EndLoad is called.
		Session.Instance._.Send(MsgGetWRaceInfoReq.CreateBuilder().Build());
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
		{
			// timeout
			GameData.Instance.NetworkTimeout();
		});
		
		foreach (var t in tabs)
			t.Initialize();
		
		// Reads whatever WraceSet GameData holds when Enter runs.
		this.ShowWeeklyRaceDetail();


		// Enter yields once and returns without waiting for the animation to finish.
		StartCoroutine(IOpenCloseEffect(true, () =>
		                               {

		}));

		yield return null;
	}

	public override IEnumerator OnFinishSceneTransition()
	{
		// The tutorial step takes precedence, so a pending result is only shown outside step
		// WEEKLY_RACE_1. Setting tutorialState to 4 is what lets Update finish the tutorial on the
		// next touch.
		if (GameData.Instance.tutorialStep == EnumCompletion.WEEKLY_RACE_1)
		{
			TextTutorialManager.GetInstance ().ReleaseTutorial();
			GameData.Instance.tutorialState = 4;
			TextTutorialManager.GetInstance().SetText( GameData.Instance.GetContentText("Tutorial_WeeklyRace_Title_3"),
													   GameData.Instance.GetContentText("Tutorial_WeeklyRace_Context_3"),
													   GameData.Instance.GetContentText("Tutorial_WeeklyRace_Action_3"),
													   new Vector3(0,0,0));
			TextTutorialManager.GetInstance ().PlayTutorial (1);
		}
		else if (GameData.Instance.user.HasWraceResult)
		{
			this.ShowWeeklyRaceResult(GameData.Instance.user.WraceResult);
		}

		// The filter stays at Minimum while this screen is shown, and Exit sets it to Weeklyrace.
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.Minimum );

		yield return null;
	}

	/// <summary>
	/// Picks the race type from the performance of the car's base Attributes, using
	/// GetVConst("weeklyRace", n, default) thresholds. With the defaults, performance 1500 is above
	/// 1000 but at most 2000, so it gives WRACE2_INOOB. The tabs are then filled with the result
	/// ranks for each race.
	/// </summary>
	void ShowWeeklyRaceResult(WRaceSet wRaceSet)
	{
		currentWindowType = WEEKLY_RACE_WINDOW_TYPE.RESULT;

		CarInfo carInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
		int performance = CommonFunction.CalculatePerformance(carInfo.Attributes);

		WRace.Types.EnumWRaceType type = WRace.Types.EnumWRaceType.WRACE1_ROOKIE;
		if ( performance <= GameData.Instance.GetVConst("weeklyRace", 0, 1000) )
			type = WRace.Types.EnumWRaceType.WRACE1_ROOKIE;
		else if ( performance <= GameData.Instance.GetVConst("weeklyRace", 1, 2000) )
			type = WRace.Types.EnumWRaceType.WRACE2_INOOB;
		else if ( performance <= GameData.Instance.GetVConst("weeklyRace", 2, 3000) )
			type = WRace.Types.EnumWRaceType.WRACE3_LEGEND;
		else if ( performance <= GameData.Instance.GetVConst("weeklyRace", 3, 4000) )
			type = WRace.Types.EnumWRaceType.WRACE4_BEGIN_ADVENTURE;
		else if ( performance <= GameData.Instance.GetVConst("weeklyRace", 4, 5000) )
			type = WRace.Types.EnumWRaceType.WRACE5_CHALLENGE_WORLD;
		else if ( performance > GameData.Instance.GetVConst("weeklyRace", 5, 5000) )
			type = WRace.Types.EnumWRaceType.WRACE6_CLEAR_ALL;

		weeklyRaceResultDetailWindow.SetData(type, wRaceSet);
		for (int i=0; i<tabs.Length; i++)
		{
			// The cast assumes the race enum values 1..N line up with the tab order.
			MyWRank myRank = GameData.Instance.GetResultMyWRank((WRace.Types.EnumWRaceType)(i + 1));
			tabs[i].SetData(myRank);
		}

		weeklyRaceDetailWindow.gameObject.SetActive(false);
		weeklyRaceResultDetailWindow.gameObject.SetActive(true);
	}

	/// <summary>
	/// Switches to the race view and ranks the current car by its total attributes, passenger girl
	/// included. It then selects a tab, or the tab remembered from a return from settings.
	/// </summary>
	public void ShowWeeklyRaceDetail()
	{
		currentWindowType = WEEKLY_RACE_WINDOW_TYPE.RACE;

		weeklyRaceDetailWindow.gameObject.SetActive(true);
		weeklyRaceResultDetailWindow.gameObject.SetActive(false);

		CarInfo carInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
		CarAttributes carAttrs = GameData.Instance.GetCarTotalAttribute(GameData.Instance.user.UserInfo.Currentcar,
				                                                GameData.Instance.user.UserInfo.PassengerGirl,
				                                                true, true, true, true, true, true);
		int performance = CommonFunction.CalculatePerformance(carAttrs);

		// The check against threshold 4 comes first, so anything above it is tab 5. With the
		// defaults, performance 4500 is not above 6000, nor at most 1000, 2000 or 4000, but it is
		// at most 5000, so it gives tab 3.
		int tabIndex = 0;
		int maxPerformance = (int)GameData.Instance.GetVConst("weeklyRace", 4, 6000);
		if ( performance > maxPerformance )
			tabIndex = 5;
		else if ( performance <= (int)GameData.Instance.GetVConst("weeklyRace", 0, 1000) )
			tabIndex = 0;
		else if ( performance <= (int)GameData.Instance.GetVConst("weeklyRace", 1, 2000) )
			tabIndex = 1;
		else if ( performance <= (int)GameData.Instance.GetVConst("weeklyRace", 2, 4000) )
			tabIndex = 2;
		else if ( performance <= (int)GameData.Instance.GetVConst("weeklyRace", 3, 5000) )
			tabIndex = 3;
		else if ( performance <= (int)GameData.Instance.GetVConst("weeklyRace", 4, 6000) )
			tabIndex = 4;
		
		bool bStartAutoSelectRoundSetting = false;
		int from_setting_subscene = PlayerPrefs.GetInt( "from_setting_subscene", -1 );
		// Restores a selection only when the stored sub-scene matches both the current sub-scene
		// and VS_RACE.
		if ( from_setting_subscene != -1 &&
		     from_setting_subscene == (int)MainsceneUIManager.GetInstance().GetCurrentSubSceneType() &&
		     from_setting_subscene == (int)SUB_SCENES.VS_RACE )
		{
			int change_setting_race_index = PlayerPrefs.GetInt( "change_setting_race_index", -1 );
			int change_setting_round_index = PlayerPrefs.GetInt( "change_setting_round_index", -1 );

			if ( change_setting_round_index != -1 )
			{
				// The stored race index replaces the performance-based tab.
				tabIndex = change_setting_race_index;
				
				weeklyRaceDetailWindow.SelectRoundCell( change_setting_round_index );
				
				int change_setting_racepresettype = PlayerPrefs.GetInt( "change_setting_racepresettype", -1 );
				int change_setting_car_id = PlayerPrefs.GetInt( "change_setting_car_id", -1 );
				int change_setting_girl_id = PlayerPrefs.GetInt( "change_setting_girl_id", -1 );
				
				if ( change_setting_racepresettype != -1 )
				{
					// Resends the stored preset (type, girl, car) under its own loading dialog
					// with a 10 s timeout.
					Session.Instance._.Send(MsgChangeRacePresetReq.CreateBuilder().SetRacePresetSet(RacePresetSet.CreateBuilder().AddRacePreset(RacePreset.CreateBuilder().SetPresetType(change_setting_racepresettype).SetGirlid(change_setting_girl_id).SetCarid(change_setting_car_id))).Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => { GameData.Instance.NetworkTimeout(); });
				}
			}
				
			// Clearing these keys makes the restore happen once per return.
			PlayerPrefs.SetInt( "from_setting_subscene", -1 );
			PlayerPrefs.SetInt( "change_setting_race_index", -1 );
			PlayerPrefs.SetInt( "change_setting_round_index", -1 );

			// Set whenever the screen comes back from settings, even if no round was stored.
			bStartAutoSelectRoundSetting = true;
		}

		// Goes through OnClickRaceStart, so the tab's GameObject name decides the race type, and
		// the tab sound plays.
		this.OnClickRaceStart(tabs[tabIndex].gameObject);

		if ( bStartAutoSelectRoundSetting )
		{
			// Runs after the tab's race data is in the window, so it acts on that race.
			weeklyRaceDetailWindow.OnClickReady2Race ();
		}
	}

	public override void Exit()
	{
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.Weeklyrace );

		// Stops the countdown that SetData started.
		CancelInvoke("ExpireTimeCheck");
	}

	/// <summary>
	/// Searches MyWRaceRec's ranks in order and returns the first with a matching WRaceId, or null
	/// if there is none.
	/// </summary>
	MyWRank GetMyWRank(WRace.Types.EnumWRaceType raceType)
	{
		MyWRaceRec myRaceRec = GameData.Instance.user.MyWRaceRec;
		for (int i=0; i<GameData.Instance.user.MyWRaceRec.MyRankCount; i++)
		{
			MyWRank myRank = GameData.Instance.user.MyWRaceRec.GetMyRank(i);
			if ( myRank.WRaceId == (int)raceType )
			{
				return myRank;
			}
		}

		return null;
	}

	public void SetData()
	{
		LoadingDialog.Instance.EndLoad();

		// Cancelling first stops repeated calls from stacking repeats. A delay of 0 updates the
		// label at once, then every second.
		CancelInvoke("ExpireTimeCheck");
		InvokeRepeating("ExpireTimeCheck", 0, 1);

		for (int i=0; i<tabs.Length; i++)
			tabs[i].SetData(GameData.Instance.GetMyWRank((WRace.Types.EnumWRaceType)(i + 1)));

		weeklyRaceDetailWindow.RefreshRank();
		weeklyRaceDetailWindow.RefreshRoundInfo();
	}

	void OnUserdataChange()
    {
		// This also switches back to the race view and reselects a tab.
		ShowWeeklyRaceDetail();
		weeklyRaceDetailWindow.OnUserDataChange();
    }

	void ExpireTimeCheck()
	{
		// If there is no end date, the label is left as it is.
		if (GameData.Instance.user.WraceSet.HasEndDate)
		{
			// Server time must use the same unit as EndDate and the DEFINE constants. For example,
			// if those are 86400 and 3600, 200000 s gives 2 days, 7 hours and 33 minutes.
			double seconds = (GameData.Instance.user.WraceSet.EndDate - Session.Instance.GetServerTime());

			if (seconds < 0)
			{
				// Once the end is past, the label shows "00" for every field.
				expiringTimeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday"), "00", "00", "00");
			}
			else
			{
				int days = (int)(seconds / DEFINE.ONE_DAYS_SECONDS);
				int hours = (int)((seconds - days * DEFINE.ONE_DAYS_SECONDS) / DEFINE.ONE_HOURS_SECONDS);
				int minutes = (int)((seconds - days * DEFINE.ONE_DAYS_SECONDS - hours * DEFINE.ONE_HOURS_SECONDS) / 60);

				expiringTimeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday"), days.ToString(), hours.ToString(), minutes.ToString());
			}
		}
	}
	
	void Update()
	{
		if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
		{
			// Any touch or left click ends the tutorial.
			if (GameData.Instance.tutorialStep == EnumCompletion.WEEKLY_RACE_1 && GameData.Instance.tutorialState == 4)
			{
				TextTutorialManager.GetInstance ().ReleaseTutorial();
				// Step and state are reset before sending, so later frames don't send again.
				GameData.Instance.tutorialStep = EnumCompletion.HOME;
				GameData.Instance.tutorialState = 0;
				
				Session.Instance._.Send(MsgUpdateCompletionReq.CreateBuilder().SetUserInfo(UserInfo.CreateBuilder().SetCompletion((long)EnumCompletion.WEEKLY_RACE_1)).Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => { GameData.Instance.NetworkTimeout(); });
			}			
		}
	}

	void OnClickBack()
    {
		// The close animation plays in both branches below.
		StartCoroutine(IOpenCloseEffect(false, () =>
		                           {

		}));
		
		UXAudio.OnBack();

		// An open detail window is closed first. Only a second back press leaves for VS_RACE.
		if (weeklyRaceDetailWindow.GetIsOpened())
		{
			weeklyRaceDetailWindow.ShowWeeklyRaceDetailWindow(false);
		}
		else
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.VS_RACE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}
    
	void OnClickRaceStart(GameObject gameObject)
    {
		UXAudio.OnTab ();
	
		// An unknown button name falls back to WRACE3_LEGEND.
		WRace.Types.EnumWRaceType raceType = WRace.Types.EnumWRaceType.WRACE3_LEGEND;
		if (gameObject.name == "Race1Button")
			raceType = WRace.Types.EnumWRaceType.WRACE1_ROOKIE;
		else if (gameObject.name == "Race2Button")
			raceType = WRace.Types.EnumWRaceType.WRACE2_INOOB;
		else if (gameObject.name == "Race3Button")
			raceType = WRace.Types.EnumWRaceType.WRACE3_LEGEND;
		else if (gameObject.name == "Race4Button")
			raceType = WRace.Types.EnumWRaceType.WRACE4_BEGIN_ADVENTURE;
		else if (gameObject.name == "Race5Button")
			raceType = WRace.Types.EnumWRaceType.WRACE5_CHALLENGE_WORLD;
		else if (gameObject.name == "Race6Button")
			raceType = WRace.Types.EnumWRaceType.WRACE6_CLEAR_ALL;

		// A player who has cleared race zone 7 cannot use the rookie tab and is moved to tab 2
		// with a notice, before the windows are filled with the race.
		if (raceType == WRace.Types.EnumWRaceType.WRACE1_ROOKIE)
		{
			if (GameData.Instance.GetIsRaceZoneCleared(7))
			{
				raceType = WRace.Types.EnumWRaceType.WRACE2_INOOB;
				PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("u_r_not_a_rookie"), 2f);
			}
		}

		// In the race view, only a WRace whose id matches updates the detail window. If none
		// matches, the window keeps its old race.
		if (currentWindowType == WEEKLY_RACE_WINDOW_TYPE.RACE)
		{
			WRaceSet wRaceSet = GameData.Instance.user.WraceSet;
			WRace wRace = null;
			for (int i=0; i<wRaceSet.WRaceCount; i++)
			{
				wRace = wRaceSet.GetWRace(i);
				if (wRace.WRaceId == (int)raceType)
				{
					weeklyRaceDetailWindow.SetData(wRace);
					break;
				}
			}
		}
		else if (currentWindowType == WEEKLY_RACE_WINDOW_TYPE.RESULT)
		{
			weeklyRaceResultDetailWindow.SetData(raceType, GameData.Instance.user.WraceResult);


		}
		
		// The tab comes from the final race type, so a rookie who gets redirected sees the INOOB
		// tab highlighted.
		OnClickTab((int)raceType-1);
    }

	/// <summary>
	/// Squashes the chosen tab to (0.9, 1.05, 1) and tweens it back to one over 0.1 s. Every other
	/// tab gets NoClick, so an index out of range leaves no tab selected.
	/// </summary>
	private void OnClickTab(int tabIndex)
	{
		for (int i=0; i<tabs.Length; i++)
		{
			if (i == tabIndex)
			{
				tabs[i].OnClick();
				tabs[i].gameObject.transform.localScale = new Vector3(0.9f, 1.05f, 1.0f);
				TweenScale.Begin(tabs[i].gameObject, 0.1f, Vector3.one).method = UITweener.Method.EaseIn;
			}
			else
			{
				tabs[i].NoClick();
			}
		}
	}

	public void OnWRaceRewardAns(MsgWRaceRewardAns msg)
	{
		// A reward is only played when the answer carries RewardInfo, and its finish callback does
		// nothing.
		if (msg.HasRewardInfo)
		{
			GameData.Instance.EffectReward(msg.RewardInfo, (isSkip) =>
			                               {
			}, false, false, msg.RewardInfo.ContainerGrade);
		}
	}

	/// <summary>
	/// Opening waits 0.4 s, then fades in over 0.2 s (0.4 s for the detail and title), sliding
	/// parts in from a random offset. Closing fades out over 0.1 s (0.2 s) while sliding the parts
	/// further out.
	/// </summary>
	IEnumerator IOpenCloseEffect(bool bOpen, System.Action finishedCallback)
	{
		float startAlpha = bOpen ? 0.0f : 1.0f;
		float endAlpha = bOpen ? 1.0f : 0.0f;
		float duration = bOpen? 0.2f : 0.1f;

		UITweener.Method tweenMethod = bOpen ? UITweener.Method.EaseOut : UITweener.Method.EaseIn;

		raceDetailObject.GetComponent<UIWidget>().alpha = startAlpha;
		raceTitleMainObject.GetComponent<UIWidget>().alpha = startAlpha;
		
		for (int i=0; i<raceSelectObject.transform.GetChildCount(); i++)
		{
			Transform child = raceSelectObject.transform.GetChild(i);
			UIWidget widget = child.GetComponent<UIWidget>();
			// A child without a UIWidget gets one, so its alpha can be set and tweened.
			if ( widget == null )
				widget = child.gameObject.AddComponent<UIWidget>();
			widget.alpha = startAlpha;
		}
		
		if ( bOpen == true )
		{
			yield return new WaitForSeconds(0.4f);
		}

		TweenAlpha tw_rdo = TweenAlpha.Begin(raceDetailObject, duration*2, endAlpha);
		tw_rdo.method = tweenMethod;
		if ( bOpen == true )
		{
			raceDetailObject.transform.localPosition = new Vector3(0,-83,0);
			// The detail starts 700 to 800 units to the right of its resting point, and the title
			// 500 to 600 units to its left.
			raceDetailObject.transform.localPosition += Vector3.right*(700+Random.Range(0.0f, 100.0f));
		}
		Vector3 localPos = bOpen ? new Vector3(0,-83,0) : raceDetailObject.transform.localPosition + Vector3.right * (500.0f);
		TweenPosition tp_rdo = TweenPosition.Begin(raceDetailObject, duration*2, localPos);
		tp_rdo.method = tweenMethod;

		TweenAlpha tw_rtmo = TweenAlpha.Begin(raceTitleMainObject, duration*2, endAlpha);
		tw_rtmo.method = tweenMethod;
		if ( bOpen == true )
		{
			raceTitleMainObject.transform.localPosition = new Vector3(-384,0,0);
			raceTitleMainObject.transform.localPosition += Vector3.left*(500+Random.Range(0.0f, 100.0f));
		}
		localPos = bOpen ? new Vector3(-384,0,0) : raceTitleMainObject.transform.localPosition + Vector3.left * (500.0f);
		TweenPosition tp_rtmo = TweenPosition.Begin(raceTitleMainObject, duration*2, localPos);
		tp_rtmo.method = tweenMethod;

		int numChildren = raceSelectObject.transform.GetChildCount ();
		for (int i=0; i<numChildren; i++)
		{
			Transform child = raceSelectObject.transform.GetChild (i);
			TweenAlpha tw = TweenAlpha.Begin (child.gameObject, duration, endAlpha);
			tw.method = tweenMethod;

			// The children stack 90 units apart from y = 216, so child 2 rests at y = 36. On
			// opening, each starts 400 units to the left.
			localPos = bOpen ? new Vector3(-1,216-(i*90),0) : child.gameObject.transform.localPosition + Vector3.left * (400.0f);
			if ( bOpen == true )
			{
				child.gameObject.transform.localPosition = new Vector3(-1,216-(i*90),0);
				child.gameObject.transform.localPosition += Vector3.left*(400);
			}
			TweenPosition tp = TweenPosition.Begin (child.gameObject, duration, localPos);
			tp.method = tweenMethod;
			// Each child starts 0.05 s after the one before it.
			tp.delay = 0.05f*i;
		}

		// The callback runs one frame after the tweens begin, not when they end.
		yield return null;

		if (finishedCallback != null)
		{
			finishedCallback();
		}
	}
}
