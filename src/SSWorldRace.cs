/*
 * Runs the world tour lobby screen as a sub-scene. InitSubScene fills the fixed captions. Enter
 * clears any old match data, subscribes to the user-data and match-answer events, fills every
 * season, rank and stat label through SetData, and starts a once-a-second countdown. Exit removes
 * both subscriptions and stops the countdown. The battle button sends a match request only when
 * the user has enough fight tickets, and the answer callback moves to the matching scene. A
 * three-stage tutorial is advanced by OnFinishSceneTransition, then Update, then OnClickHelp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SSWorldRace : SubScene
{

	[SerializeField]
	private GirlWindow girlWindow;

	// text
	[SerializeField]
	private UILabel worldTourEndTimeLabel;			//Label
	[SerializeField]
	private UILabel worldTourSpawnLabel;			//Label
	[SerializeField]
	private UILabel worldTourMyRaceLabel;			//Label
	[SerializeField]
	private UILabel worldTourRankPointLabel;		//Label
	[SerializeField]
	private UILabel worldTourBackupLabel;			//Label
	[SerializeField]
	private UILabel worldTourPerfectStartLabel;		//Label
	[SerializeField]
	private UILabel worldTourMissLabel;				//Label
	[SerializeField]
	private UILabel worldTourBadLabel;				//Label
	[SerializeField]
	private UILabel worldTourGoodLabel;				//Label
	[SerializeField]
	private UILabel worldTourGreatLabel;			//Label
	[SerializeField]
	private UILabel worldTourPerfectLabel;			//Label
	[SerializeField]
	private UILabel worldTourRewardLabel;			//Label
	[SerializeField]
	private UILabel worldTourRecordLabel;			//Label
	[SerializeField]
	private UILabel worldTourBattleLabel;			//Label
	[SerializeField]
	private UILabel worldTourBattleCashStartLabel;	//Label
	[SerializeField]
	private UILabel worldTourBattleLeftStartLabel;	//Label

	[SerializeField]
	private UILabel worldTourTitleLabel;			//Label
	[SerializeField]
	private UILabel worldTourTimeLabel;				//Label
	[SerializeField]
	private UILabel worldTourGradeLabel;			//Label
	[SerializeField]
	private UILabel worldTourSpawnBonusLabel;		//Label
	[SerializeField]
	private UILabel worldTourMyRace1Label;			//Label
	[SerializeField]
	private UILabel worldTourMyRace2Label;			//Label
	[SerializeField]
	private UILabel worldTourMyRace3Label;			//Label
	[SerializeField]
	private UILabel worldTourRankBonusSumLabel;		//Label
	[SerializeField]
	private UILabel worldTourRankBonusLabel;		//Label
	[SerializeField]
	private UILabel worldTourPerfectStartValueLabel;//Label
	[SerializeField]
	private UILabel worldTourMissValueLabel;		//Label
	[SerializeField]
	private UILabel worldTourBadValueLabel;			//Label
	[SerializeField]
	private UILabel worldTourGoodValueLabel;		//Label
	[SerializeField]
	private UILabel worldTourGreatValueLabel;		//Label
	[SerializeField]
	private UILabel worldTourPerfectValueLabel;		//Label
	[SerializeField]
	private UILabel worldTourBattleCashLabel;		//Label
	[SerializeField]
	private UILabel worldTourBattleLeftLabel;		//Label

	[SerializeField]
	private UISprite myInfoIconSprite;				//정보 아이콘 스프라이트
	[SerializeField]
	private GameObject cashButton;					//캐시 구매 버튼
	[SerializeField]
	private GameObject leftButton;					//남은 횟수 버튼

	[SerializeField]
	private CenterAlign winLoseCountCenterAlign;	//승패 중앙 정렬 오브젝트

	//Ticket missing Popup
	[SerializeField]
	private UILabel ticketCountLabel;
	[SerializeField]
	private GameObject ticketInfoObject;
	[SerializeField]
	private UILabel ticketDescLabel;

	[SerializeField]
	private UILabel needTicketCountLabel;

	/// <summary>
	/// Both references are read from user data in SetData; OnClickReward reads woldTour, so it
	/// depends on Enter having run SetData first.
	/// </summary>
	private WorldTourInfo woldTour;
	private WorldTourRecord myWorldTour;

	/// <summary>
	/// The hardware back key follows the same path as the top bar's previous button.
	/// </summary>
	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	/// <summary>
	/// Sets only captions that never change; the two battle start labels deliberately share one
	/// text key.
	/// </summary>
	public override IEnumerator InitSubScene()
	{
		//텍스트 설정
		this.worldTourEndTimeLabel.text = GameData.Instance.GetGameText("world_tour_end_time");
		this.worldTourSpawnLabel.text = GameData.Instance.GetGameText("world_tour_spawn");
		this.worldTourMyRaceLabel.text = GameData.Instance.GetGameText("world_tour_my_race");
		this.worldTourRankPointLabel.text = GameData.Instance.GetGameText("world_tour_rank_point");
		this.worldTourBackupLabel.text = GameData.Instance.GetGameText("world_tour_backup");
		this.worldTourPerfectStartLabel.text = GameData.Instance.GetGameText("world_tour_perfect_start_point");
		this.worldTourMissLabel.text = GameData.Instance.GetGameText("world_tour_miss");
		this.worldTourBadLabel.text = GameData.Instance.GetGameText("world_tour_bad");
		this.worldTourGoodLabel.text = GameData.Instance.GetGameText("world_tour_good");
		this.worldTourGreatLabel.text = GameData.Instance.GetGameText("world_tour_great");
		this.worldTourPerfectLabel.text = GameData.Instance.GetGameText("world_tour_perfect");
		this.worldTourRewardLabel.text = GameData.Instance.GetGameText("world_tour_reward");
		this.worldTourRecordLabel.text = GameData.Instance.GetGameText("world_tour_record");
		this.worldTourBattleLabel.text = GameData.Instance.GetGameText("world_tour_battle");
		this.worldTourBattleCashStartLabel.text = GameData.Instance.GetGameText("ScriptPlayCell_Label");
		this.worldTourBattleLeftStartLabel.text = GameData.Instance.GetGameText("ScriptPlayCell_Label");

		yield return 0;
	}

	/// <summary>
	/// The reward popup is queued before the screen is built when the user only has a
	/// finished-season result to show.
	/// </summary>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		//월드투어 비공개 시즌 진행 후 처음 진입하여 결과만 있는 경우
		if(GameData.Instance.user.HasMyWorldTourResult)
		{
			PopupManager.GetInstance().AddWorldTourRewardPopup();
		}

		//3D ui조정.
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);

		//상단바 조정
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);

		// The bar is given this object and the handler name as a string, so renaming OnClickBack
		// must be mirrored here.
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(
			 FuelCreditGoldPanel.BUTTONTYPE.PREV
			,GameData.Instance.GetGameText("topbar_prev")
			,FuelCreditGoldPanel.BARTYPE.DEFAULT
			,gameObject, "OnClickBack"
			,true,true
		);

		// Earlier match answer and result are cleared before the match callback is subscribed
		// below.
		GameData.Instance.matchAns = null;
		GameData.Instance.matchResult = null;

		// These two subscriptions are removed in Exit; without that pairing the handlers would
		// keep firing after leaving the screen.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		GameEvent.battleMatchAnsCallback += BattleMatchAnsCallback;

		SetData();

		// Runs ExpireTimeCheck at once and then every second until Exit cancels it, replacing the
		// raw end date SetData writes into the time label.
		InvokeRepeating ("ExpireTimeCheck", 0f, 1f);

		yield return 0;
	}

	public override IEnumerator OnFinishSceneTransition ()
	{
		// The third tutorial stage sets the state to Finger, which is the condition Update waits
		// for before showing the fourth stage on the next tap.
		if( GameData.Instance.tutorialStep == EnumCompletion.TutorialWorldTour )
		{
			//튜토리얼 해제
			TextTutorialManager.GetInstance().ReleaseTutorial();

			//튜토리얼 스탭 지정
			GameData.Instance.tutorialState = (int)TextTutorialManager.FocusType.Finger;

			//문구지정
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_WorldTour_Title_3"),
			                                          GameData.Instance.GetContentText("Tutorial_WorldTour_Context_3"),
			                                          GameData.Instance.GetContentText("Tutorial_WorldTour_Action_3"), new Vector3(0f,0f,0f));

			//튜토리얼 실행
			TextTutorialManager.GetInstance().PlayTutorial();
		}

		// Announcements are filtered to this place while the screen is open; Exit switches the
		// filter back to PlaceIngame.
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.PlaceWorld);

		yield return 0;
	}

	//데이터 셋팅.
	void SetData()
	{
		//파트너 걸. 이미지 갱신.
		if(GameData.Instance.user.UserInfo.HasPassengerGirl)
		{
			//뷰. 크레딧 표시.
			S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(GameData.Instance.user.UserInfo.PassengerGirl);
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.user.UserInfo.PassengerGirl);
			// OnUserdataChange repeats this same girl-window refresh when user data changes.
			StartCoroutine(this.girlWindow.LoadGirl(myGirlInfo,girlInfo));
		}
		//파트너 걸이 없을 때
		else
		{
			// Passing two nulls is how the window is told there is no partner girl to show.
			StartCoroutine(this.girlWindow.LoadGirl(null,null));
		}

		//데이터 레퍼런스 불러오기
		this.woldTour = GameData.Instance.user.WorldTour;
		this.myWorldTour = GameData.Instance.user.MyWorldTour;

		//월드투어 타이틀
		if(this.woldTour.HasIsPreSeason &&
			true == this.woldTour.IsPreSeason)
		{
			worldTourTitleLabel.text = GameData.Instance.GetGameText("world_tour_pretitle");
		}
		else
		{
			string monthString = GameData.Instance.GetGameText("month_" + this.woldTour.Month) + " " + this.woldTour.Year;
			this.worldTourTitleLabel.text = string.Format(GameData.Instance.GetGameText("world_tour_title"), monthString) + " " +
				GameData.Instance.GetGameText("world_tour_season _" + this.woldTour.Season);
		}

		//월드투어 남은 시간
		this.worldTourTimeLabel.text = this.woldTour.EndDate.ToString();

		//나의 등급 정보
		//미승급이 아니면
		if( 6 != this.myWorldTour.RankTier)
		{
			// Tier 6 counts as unranked. For tier 2, grade 3 the label is the "world_tour_tier_2"
			// text followed directly by "3".
			this.worldTourGradeLabel.text = GameData.Instance.GetGameText("world_tour_tier_" + this.myWorldTour.RankTier) + this.myWorldTour.RankTierGrade.ToString();
		}
		//미승급인 경우는 달리 표시.
		else
		{
			this.worldTourGradeLabel.text = string.Format(GameData.Instance.GetGameText("world_tour_unrank"), this.myWorldTour.RankTierGrade.ToString());
		}

		//유저 광고 수입
		this.worldTourSpawnBonusLabel.text = this.myWorldTour.SponsorBonus.ToString("N0");

		//승
		this.worldTourMyRace1Label.text = ((int)this.myWorldTour.WinCount).ToString() + GameData.Instance.GetGameText("world_tour_win");

		//패
		this.worldTourMyRace2Label.text = ((int)this.myWorldTour.LoseCount).ToString() + GameData.Instance.GetGameText("world_tour_lose");
		//alignment
		this.winLoseCountCenterAlign.ResetPosition();

		//승률
		int winRate = (int)((float)this.myWorldTour.WinCount / ((float)this.myWorldTour.WinCount + (float)this.myWorldTour.LoseCount) * 100);
		if(this.myWorldTour.WinCount == 0 && this.myWorldTour.LoseCount == 0) {
			winRate = 0;
		}
		
		this.worldTourMyRace3Label.text = string.Format(GameData.Instance.GetGameText("world_tour_win_percent"),  winRate.ToString());

		//랭킹 보너스 계산
		int rankBonus = this.myWorldTour.PvpPoint + this.myWorldTour.CharmPoint + this.myWorldTour.CarPoint;
		this.worldTourRankBonusSumLabel.text = rankBonus.ToString();
		this.worldTourRankBonusLabel.text = this.myWorldTour.PvpPoint + " + " + this.myWorldTour.CharmPoint + " + " +this.myWorldTour.CarPoint;
		
		//백업레이서 능력치

		int startCnt = Mathf.Max(1,(int)this.myWorldTour.BackupRacerStat.StartCnt);
		this.worldTourPerfectStartValueLabel.text = (100*(int)this.myWorldTour.BackupRacerStat.PerfectStartCnt/startCnt).ToString() + "%";
		
		// All five drift percentages share this floored denominator; each is truncated on its own,
		// so together they can total less than 100.
		int driftActionCnt = Mathf.Max(1,(int)this.myWorldTour.BackupRacerStat.DriftActionCnt);

		this.worldTourMissValueLabel.text = (100*(int)this.myWorldTour.BackupRacerStat.MissCnt/driftActionCnt).ToString() + "%";

		this.worldTourBadValueLabel.text = (100*(int)this.myWorldTour.BackupRacerStat.BadCnt/driftActionCnt).ToString() + "%";

		this.worldTourGoodValueLabel.text = (100*(int)this.myWorldTour.BackupRacerStat.GoodCnt/driftActionCnt).ToString() + "%";

		this.worldTourGreatValueLabel.text = (100*(int)this.myWorldTour.BackupRacerStat.GreatCnt/driftActionCnt).ToString() + "%";

		this.worldTourPerfectValueLabel.text = (100*(int)this.myWorldTour.BackupRacerStat.PerfectCnt/driftActionCnt).ToString() + "%";


		//내 정보 아이콘
		this.myInfoIconSprite.spriteName = "tier_" + (this.myWorldTour.RankTier-1);

		//대전기회. 1회 구매레이블
		this.worldTourBattleCashLabel.text = this.myWorldTour.TryCost.Cash.ToString();

		//대전 남은 횟수
		this.worldTourBattleLeftLabel.text = string.Format(GameData.Instance.GetGameText("today_left_try"), this.myWorldTour.LeftTry.ToString());

		this.ticketCountLabel.text = GameData.Instance.user.UserInfo.FightTicket.ToString();
		// Same constant and default of 1 that OnClickBattle uses to decide whether a match may be
		// requested.
		int nedTicket = (int)GameData.Instance.GetVConstNumber("fightRaceNeededTicket", 1d);
		this.needTicketCountLabel.text = nedTicket.ToString();

		//대전기회랑 버튼 조정
		if(this.myWorldTour.LeftTry <= 0)
		{
			this.leftButton.SetActive(false);
			this.cashButton.SetActive(true);
		}
		else
		{
			this.leftButton.SetActive(true);
			this.cashButton.SetActive(false);
		}

	}

	//엑시트
	public override void Exit ()
	{
		//이벤트 정지
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameEvent.battleMatchAnsCallback -= BattleMatchAnsCallback;

		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.PlaceIngame);

		CancelInvoke("ExpireTimeCheck");
	}

	//========================================================================>>>
	// 버튼 이벤트 핸들러
	//========================================================================>>>

	//뒤로 가기.
	void OnClickBack()
	{
		UXAudio.OnBack();
		// Starts the fade back to the versus race screen, then closes the help popup if one is
		// still open so it does not remain over the next screen.
		MainsceneUIManager.GetInstance().GoToNextScene(
			 SUB_SCENES.VS_RACE
			,SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK
			,null
		);

		//안내 팝업창 있으면 정리하기.
		WorldTourHelpPopup popup = PopupManager.GetInstance().GetPopup<WorldTourHelpPopup>();
		if(popup)
		{
			popup.Close(true);
		}
	}

	//랭킹 보상 보기 버튼.
	void OnClickReward()
	{
		//월드투어 비공개 시즌 랭킹보상팝업 구분
		if(this.woldTour.IsPreSeason)
		{
			PopupManager.GetInstance().AddWorldTourFreeRewardListPopup();
		}
		else
		{
			PopupManager.GetInstance().AddWorldTourRewardListPopup();
		}

	}

	//대전 기록
	void OnClickRecord()
	{
		PopupManager.GetInstance().AddWorldTourRaceListPopup();
	}

	//도움말 버튼 눌렀을 때
	void OnClickHelp()
	{
		// Opening help during the world tour tutorial finishes it: the step becomes Actable and
		// the state 0, so Update no longer reacts to taps.
		PopupManager.GetInstance().AddWorldTourHelpPopup();

		//튜토리얼 중이라면 튜토리얼 종료.
		if( GameData.Instance.tutorialStep == EnumCompletion.TutorialWorldTour ) {
			//튜토리얼 해제
			TextTutorialManager.GetInstance().ReleaseTutorial();

			//튜토리얼 스탭 지정
			GameData.Instance.tutorialStep = EnumCompletion.Actable;
			GameData.Instance.tutorialState = 0;

			//서버에 튜토리얼 완료 상태를 보낸다.
			MsgUpdateCompletionReq msg = new MsgUpdateCompletionReq
				.Builder().SetUserInfo(new UserInfo.Builder().SetCompletion((long)EnumCompletion.TutorialWorldTour).Build()).Build();
			// Completion is reported to the server; the loading dialog stays until
			// OnUserdataChange closes it, or its timeout callback reports a network timeout.
			Session.Instance.Send(msg);
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, ()=>{ GameData.Instance.NetworkTimeout(false); }, null);

		}
	}

	public void OnClickTicketInfo()
	{
		//티켓 정보 챙기기
		this.ticketInfoObject.SetActive(!this.ticketInfoObject.activeSelf);
		// The daily free ticket constant falls back to 7 and fills both placeholders of the
		// description.
		int dailyFightTicket = (int)GameData.Instance.GetVConstNumber("fightRaceDailyFreeTicket", 7d);
		this.ticketDescLabel.text = string.Format(GameData.Instance.GetGameText("fight_ticket_desc"), dailyFightTicket.ToString(), dailyFightTicket.ToString());
	}

	//상점 버튼.
	public void OnClickShopOpen()
	{
		PopupManager.GetInstance().AddStorePopup(3);
	}

	//정보 팝업 끄기.
	public void OnClickInfoExit()
	{
		this.ticketInfoObject.SetActive(false);
	}

	//대전하기.
	void OnClickBattle()
	{
		// Plays the go sound before the ticket check, so it sounds whether or not a match is
		// requested.
		UXAudio.OnGo();

		//필수 대전권 확인.
		int needTicket = (int)GameData.Instance.GetVConstNumber("fightRaceNeededTicket", 1d);
		// With enough tickets the match request is sent and a loading dialog is shown; the answer
		// arrives through BattleMatchAnsCallback.
		if(needTicket <= GameData.Instance.user.UserInfo.FightTicket)
		{
			Session.Instance.Send(MsgBattleMatchReq.CreateBuilder().Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, ()=>{ GameData.Instance.NetworkTimeout(false); }, null);
		}
		//부족하다면. 상점 이동으로.
		else
		{
			// Without enough tickets a two-button popup opens instead; only the confirm choice (b
			// true) opens the store.
			PopupManager.GetInstance().AddTwoButtonCommonMPopup(
				TwoButtonCommonPopup.TITLE_TYPE.ICON
				,string.Empty
				,GameData.Instance.GetGameText("have_no_versus_ticket")
				,GameData.Instance.GetGameText("popup_common_ok")
				,GameData.Instance.GetGameText("popup_common_cancel")
				,(bool b)=>{
				if(b) {
						PopupManager.GetInstance().AddStorePopup(1);
					}
				}
				,Vector3.one
			);
		}
	}

	//데이터가 수정되면.
	void OnUserdataChange()
	{
		//로딩 끄기.
		LoadingDialog.Instance.EndLoad();

		//파트너 걸. 이미지 갱신.
		if(GameData.Instance.user.UserInfo.HasPassengerGirl)
		{
			//뷰. 크레딧 표시.
			S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(GameData.Instance.user.UserInfo.PassengerGirl);
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.user.UserInfo.PassengerGirl);
			StartCoroutine(this.girlWindow.LoadGirl(myGirlInfo,girlInfo));
		}
		//아니면 이미지 안보이기.
		else
		{
			StartCoroutine(this.girlWindow.LoadGirl(null,null));
		}

		//세팅
		this.ticketCountLabel.text = GameData.Instance.user.UserInfo.FightTicket.ToString();

	}

	//배틀 매칭 신청 결과
	void BattleMatchAnsCallback(MsgBattleMatchAns msg)
	{
		// Moves to the matching scene and keeps the server's match end time in shared data for
		// later use.
		MainsceneUIManager.GetInstance().GoToNextScene(
			 SUB_SCENES.MATCHING
			,SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK
			,null
		);
		GameData.Instance.matchEndTime = msg.MatchEndTime;

		//팝업창 있으면 정리하기.
		WorldTourHelpPopup popup = PopupManager.GetInstance().GetPopup<WorldTourHelpPopup>();
		// Closes the help popup, as OnClickBack does, so it does not stay over the next scene.
		if(popup)
		{
			popup.Close(true);
		}
	}

	//만료 시간 체크
	void ExpireTimeCheck()
	{
		// The difference is treated as seconds. Once the end time has passed, the minute format is
		// shown with "00" and "00".
		double expireTime = GameData.Instance.user.WorldTour.EndDate - Session.Instance.GetServerTime();

		if (expireTime < 0)
		{
			//레이블 갱신
			worldTourTimeLabel.text = 
				string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), "00", "00");
		}
		else
		{
			// Example: 90061 seconds gives 1 day (86400), leaving 3661, which gives 1 hour, 1
			// minute and 1 second.
			int expireDay = (int)(expireTime/(24*3600));
			int expireHour = (int)((expireTime-expireDay*24*3600)/3600);
			int expireMin = (int)((expireTime-expireDay*24*3600-expireHour*3600)/60);
			int expireSec = (int)(expireTime-expireDay*24*3600-expireHour*3600-expireMin*60);

			//레이블 갱신
			if (expireDay != 0)
			{
				worldTourTimeLabel.text = 
					string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_day"), expireDay.ToString(), expireHour.ToString());
			}
			else if (expireHour != 0)
			{
				worldTourTimeLabel.text = 
					string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_hour"), expireHour.ToString(), expireMin.ToString());
			}
			else
			{
				worldTourTimeLabel.text = 
					string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), expireMin.ToString(), expireSec.ToString());
			}
		}
	}

	void Update()
	{
		// Any touch, or a left click in the frame it is pressed, checks whether the tutorial is
		// waiting at the Finger state set in OnFinishSceneTransition.
		if(Input.touchCount > 0 || Input.GetMouseButtonDown(0))
		{
			//튜토리얼 구문 타입
			if((int)GameData.Instance.tutorialStep == (int)EnumCompletion.TutorialWorldTour && 
				GameData.Instance.tutorialState == (int)TextTutorialManager.FocusType.Finger )
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();
				
				//튜토리얼 스탭 지정
				GameData.Instance.tutorialStep = EnumCompletion.TutorialWorldTour;
				// Switching the state to Textbox stops this block from running again on later
				// taps.
				GameData.Instance.tutorialState = (int)TextTutorialManager.FocusType.Textbox;
				
				//문구 지정
				GameObject g = GameObject.Find("HelpButton");
				
				// Relies on an active object named "HelpButton"; the finger focus is placed on its
				// local position.
				TextTutorialManager.GetInstance().SetButton(g);
				TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_WorldTour_Title_4"),
				                                          GameData.Instance.GetContentText("Tutorial_WorldTour_Context_4"),
				                                          GameData.Instance.GetContentText("Tutorial_WorldTour_Action_4"), new Vector3(-320f,0f,0f));
				
				//튜토리얼 실행
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), g.transform.localPosition);
				
				// The fourth stage points at the help button, and OnClickHelp then finishes the
				// tutorial.
				TextTutorialManager.GetInstance().PlayTutorial();
			}
		}
	}

}
