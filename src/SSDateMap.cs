/*
 * Runs the date map sub-scene, which shows the date girl beside five horizontally scrolled zone
 * pages of date places and drives the date flow through server messages. Enter builds the girl and
 * the pages, sends a date propose request, and does not finish until OnDateProposeAns accepts a
 * result of 1. That answer may first play a script on the car stage before the map fades in.
 * Clicking a place or the dept button sends a date start request, OnDateStartAns marks the date as
 * running, and DateResult plays the result scripts and leaves the scene. Two text tutorials
 * advance through the shared tutorialStep and tutorialState values as pages finish scrolling and
 * the screen is touched. Exit removes the handler Enter added and destroys the pages and the girl.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Announce.Types;

public class SSDateMap : SubScene
{
	[SerializeField]
	private GameObject mapUIObject;

	[SerializeField]
	private UIPanel fadePanel;
	[SerializeField]
	private UITexture fadeTexture;
	/// <summary>
	/// Length in seconds of each half of the fade in ISetStage, so a faded stage change takes about
	/// one second in all.
	/// </summary>
	private float fadeDuration = 0.5f;

	// Cell
	[SerializeField]
	private UICenterOnChild centerOnChild;
	[SerializeField]
	private UIScrollView scrollView;
	/// <summary>
	/// Zone pages built by SetData, in scroll order: list index and page position match, so index 0
	/// is the leftmost page at x 0.
	/// </summary>
	private List<DateZoneCell> cellList = new List<DateZoneCell>();

	// PageButton
	[SerializeField]
	private GameObject leftButton;
	[SerializeField]
	private GameObject rightButton;

	[SerializeField]
	private GameObject leftLoveIndex;
	[SerializeField]
	private GameObject rightLoveIndex;

	[SerializeField]
	private GameObject[] pageObjectArray;
	[SerializeField]
	private GameObject pageIndexObject;

	[SerializeField]
	private GameObject touchObject;

	// Girl Window
	[SerializeField]
	private GameObject girlWindow;
	[SerializeField]
	private UIPanel girlPanel;
	[SerializeField]
	private UILabel girlNameLabel;
	[SerializeField]
	private HeartGauge heartGauge;

	// Data
	private UIGirl girl;
	/// <summary>
	/// Page the centering component last reported. When it is null, IndexOf gives -1, which the
	/// Clamp calls turn into page 0.
	/// </summary>
	private DateZoneCell currentZoneCell;
	private STAGE stage;
	/// <summary>
	/// Set only by an accepted propose answer. Enter spins on it, so it is reset before each
	/// propose request is sent.
	/// </summary>
	private bool didReceivedProposeAns = false;
	private int dateTutorialStep = 0;
	/// <summary>
	/// Set once a date start answer succeeds and cleared again in Enter. While it is set, the back
	/// button asks for confirmation before stopping the date.
	/// </summary>
	private bool isDateStart = false;

	/// <summary>
	/// Page index saved when a date starts. The next Enter passes it to SetZone so the map reopens
	/// there; Exit leaves it unchanged.
	/// </summary>
	private int lastDatePage = 0;

	// SubScene Interface
	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	/// <summary>
	/// Centers the page whose zone ID is 3 and disables the arrow colliders, so during this
	/// tutorial the player stays on that page until OnScrollFinished turns the colliders back on.
	/// </summary>
	private void DateTutorial()
	{
		SetPageArrowButtonEnable(false);

		TextTutorialManager.GetInstance().SetActiveTouch(true);
		DateZoneCell zone = FindDateZoneCell(3);
		if( zone != null )
		{
			centerOnChild.CenterOn( zone.transform );
		}
	}

	/// <summary>
	/// Opens touch input and centers the page with the given zone ID. The one-night tutorial calls
	/// it with 3 and later with 4 as its states advance.
	/// </summary>
	private void OneNightTutorial(int zone)
	{
		TextTutorialManager.GetInstance().SetActiveTouch(true);
		DateZoneCell cell = FindDateZoneCell(zone);
		if( cell != null )
		{
			centerOnChild.CenterOn( cell.transform );
		}
	}

	public override IEnumerator InitSubScene()
	{
		// onCenter tracks the current page, and onFinished advances tutorial states when a scroll
		// settles.
		centerOnChild.onCenter += OnChangeScrollPage;
		centerOnChild.onFinished += OnScrollFinished;

		yield return null;
	}

	/// <summary>
	/// Order matters here: the girl and the pages must exist before SetZone centers a page and
	/// before the propose answer's coroutines use them.
	/// </summary>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		if( GameData.Instance.tutorialStep != EnumCompletion.Tutorial_2date )
		{
			TextTutorialManager.GetInstance().SetActiveTouch(true);
		}
		else
		{
			TextTutorialManager.GetInstance().SetActiveTouch(false);		// 데이트 데이터 이펙트 튜토리얼은 미리 셋팅이 완료 되서 막아 놓아야 함.
		}

		// Switches the background music to its date mode if the audio singleton exists;
		// OnClickBack switches it back with false.
		GameObject singletoneAudioGO = GameObject.Find("InstanceOf_SingletonAudio");
		if (null != singletoneAudioGO) {
			BGMMain bgmMain = singletoneAudioGO.GetComponentInChildren<BGMMain>();
			if (null != bgmMain) {
				bgmMain.EnterDate(true);
			}
		}

		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(FuelCreditGoldPanel.BUTTONTYPE.PREV, GameData.Instance.GetGameText("topbar_prev"), FuelCreditGoldPanel.BARTYPE.DEFAULT, gameObject, "OnClickBack", true, false);

		// Subscribed here and removed in Exit. Each user data change closes the loading dialog and
		// rebuilds the pages.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		currentZoneCell = null;

		// Waited on so that girl is set before SetData runs and before any script focuses on her.
		yield return StartCoroutine(SetGirl(GameData.Instance.dateGirlID));
		SetData();
		S_GirlInfo gInfo = GameData.Instance.GetSGirlInfo(GameData.Instance.dateGirlID);

		mapUIObject.SetActive(true);
		// Reopens the page saved by the last OnDateStartAns; on the first visit lastDatePage is 0.
		SetZone(lastDatePage);

		yield return null;
		dateTutorialStep = 0;
		isDateStart = false;
		didReceivedProposeAns = false;
		// A request prepared elsewhere is sent once and then cleared; otherwise a plain propose
		// request for the date girl is built.
		if(GameData.Instance.dateProposeReq != null)
		{
			Session.Instance.Send(GameData.Instance.dateProposeReq);
			GameData.Instance.dateProposeReq = null;
		}
		else
		{
			Session.Instance.Send( MsgDateProposeReq.CreateBuilder().SetGirlInfo( GameData.Instance.GetMyGirlInfo(GameData.Instance.dateGirlID) ).Build() );
		}
		// Shows the network loading dialog with a 10 second limit and a callback that disconnects
		// the session.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
		   		() =>{
					Session.Instance.Disconnect();
				}, null);
		// Holds the scene transition until an accepted propose answer arrives. A rejected answer
		// goes back to the previous scene without setting this flag.
		while (!didReceivedProposeAns)
			yield return null;
	}

	public override IEnumerator OnFinishSceneTransition()
	{
		// The announcement filter switches to the dating place only after the transition; Exit
		// restores Main.
		GameData.Instance.SetAnnounceFilter(EnumPlace.Dating);
		yield return null;
	}

	public override void Exit()
	{
		// Shows the top bar again in case a date or a script hid it. The check guards against the
		// UI manager or its panel being gone.
		if ( MainsceneUIManager.GetInstance() != null && MainsceneUIManager.GetInstance().fuelCreditGoldPanel != null )
			MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);

		if (UI3DMap.Instance != null)
			UI3DMap.Instance.Show3DMap(false);

		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameData.Instance.SetAnnounceFilter(EnumPlace.Main);

		// Releases the pages and the girl model built in Enter, then clears the date flag and the
		// script state so no date state carries over.
		DestroyDynamicObject();
		if(girl!=null)
		{
			Destroy(girl.gameObject);
			girl = null;
		}
		GameData.Instance.isDuringDate = false;
		ScriptManager.Instance.Reset();
	}

	/// <summary>
	/// Centers the page with the given zone ID without animation; an unknown ID leaves the view
	/// where it is.
	/// </summary>
	private void SetZone( int zoneID )
	{
		DateZoneCell zoneCell = FindDateZoneCell(zoneID);
		if( zoneCell != null )
		{
			centerOnChild.CenterOn( zoneCell.transform, false );
		}
	}

	/// <summary>
	/// Rebuilds all five pages: the old ones are destroyed first, so cellList never holds
	/// duplicates. Pages sit 1280 units apart, so page i is at x = 1280*i (page 3 at 3840), and
	/// Update divides by the same width.
	/// </summary>
	private void SetData()
	{
		DestroyDynamicObject();

		int x = 0;

		for(int i=0; i<5; ++i)
		{
			DateZoneCell newCell = DateZoneCell.MakeDateZoneCell(centerOnChild.transform, new Vector3(x, 0, 0), this, i);

			x += 1280;
			cellList.Add(newCell);
		}
		// Makes the centering component choose a page among the new children.
		centerOnChild.Recenter();
	}

	/// <summary>
	/// Closes the loading dialog and rebuilds the pages. It keeps the current page or, if none has
	/// been centered yet, uses the girl's MainPage minus one, so a MainPage of 3 gives zone ID 2.
	/// </summary>
	private void OnUserdataChange()
	{
		LoadingDialog.Instance.EndLoad();
		S_GirlInfo gInfo = GameData.Instance.GetSGirlInfo(GameData.Instance.dateGirlID);

		int zoneID = currentZoneCell != null ? currentZoneCell.GetZoneID() : gInfo.MainPage-1;

		// SetData destroys currentZoneCell's object, so its zone ID has to be read before this
		// call.
		SetData();

		SetZone(zoneID);
	}

	/// <summary>
	/// Only the colliders are switched, so the arrows stay visible but ignore touches.
	/// </summary>
	private void SetPageArrowButtonEnable( bool buttonEnable )
	{
		leftButton.GetComponent<BoxCollider>().enabled = buttonEnable;
		rightButton.GetComponent<BoxCollider>().enabled = buttonEnable;
	}
	
	/// <summary>
	/// Linear search by zone ID over the pages; returns null when none matches.
	/// </summary>
	private DateZoneCell FindDateZoneCell( int zoneID )
	{
		foreach(DateZoneCell cell in cellList)
		{
			if( cell.GetZoneID() == zoneID )
			{
				return cell;
			}
		}

		return null;
	}

	// Custom Function
	private enum STAGE
	{
		NONE, STAGE_MAP, STAGE_CAR, STAGE_DATE
	}
	/// <summary>
	/// Starts the change without waiting for it. Callers that must wait for the fade start
	/// ISetStage themselves.
	/// </summary>
	private void SetStage(STAGE _stage, bool useFadeEffect = false)
	{
		StartCoroutine(ISetStage(_stage, useFadeEffect));
	}

	/// <summary>
	/// The stage field is written first. With a fade, the fade texture goes from alpha 0 to 1 over
	/// fadeDuration, the stage switches while it is covered, and then it fades back out; without a
	/// fade the switch is immediate.
	/// </summary>
	private IEnumerator ISetStage(STAGE _stage, bool useFadeEffect)
	{
		stage = _stage;

		if(useFadeEffect)
		{
			fadePanel.gameObject.SetActive(true);
			fadeTexture.alpha = 0.0f;
			TweenAlpha.Begin(fadeTexture.gameObject, fadeDuration, 1f );
			yield return new WaitForSeconds(fadeDuration);
		}

		// The map stage shows the map UI and the 3D map. The car stage hides both and shows the
		// showroom background, and the date stage hides both with no 3D background. NONE changes
		// nothing.
		switch(stage)
		{
		case STAGE.STAGE_MAP:
			mapUIObject.SetActive(true);
			UI3DMap.Instance.Show3DMap(true);
			MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);
			break;
		case STAGE.STAGE_CAR:
			mapUIObject.SetActive(false);
			UI3DMap.Instance.Show3DMap(false);
			MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.SHOWROOM);
			break;
		case STAGE.STAGE_DATE:
			mapUIObject.SetActive(false);
			UI3DMap.Instance.Show3DMap(false);
			MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);
			break;
		}

		if(useFadeEffect)
		{
			fadeTexture.alpha = 1.0f;
			TweenAlpha.Begin(fadeTexture.gameObject, fadeDuration, 0f );
			yield return new WaitForSeconds(fadeDuration);
			fadePanel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The null checks skip pages whose objects are already gone; the list is cleared either way.
	/// </summary>
	private void DestroyDynamicObject()
	{
		foreach( DateZoneCell zoneCell in cellList )
			if( zoneCell != null && zoneCell.gameObject != null )
				Destroy( zoneCell.gameObject );

		cellList.Clear();
	}

	/// <summary>
	/// Replaces the girl model. The old one is destroyed first, and a girlID of 0 or less leaves
	/// only an empty name label.
	/// </summary>
	private IEnumerator SetGirl(int girlID)
	{
		if(girl != null)
		{
			Destroy( girl.gameObject );
			girl = null;
		}

		if(girlID > 0)
		{
			// The callback may receive no girl, so setup runs only when one was made. The name and
			// gauge are set after the coroutine ends, whether or not a model was made.
			yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlID, GameData.Instance.GetMyGirlInfo(girlID), null, girlPanel.transform, false, false,
			               (UIGirl _uiGirl) =>
			{
				girl = _uiGirl;
				if (girl)
				{
					girl.SetTransformCenter(0.9f, 0.9f, false);
					Vector3 tempV3 = girl.transform.localPosition;
					// Raises the model 47 units above its centered position; its depth is then set
					// one above girlPanel's.
					tempV3.y += 47f;
					girl.transform.localPosition = tempV3;
					girl.SetDepth(girlPanel.depth + 1);
					girl.SetDragEnable(true);
					girl.SetScrollViewHeight(560.0f);
				}
			}
			               ));

			S_GirlInfo gInfo = GameData.Instance.GetSGirlInfo(girlID);
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);

			girlNameLabel.text = GameData.Instance.GetContentText( gInfo.Name );
			heartGauge.SetFamiliarity( myGirlInfo.Girlid, false );
		}
		else
		{
			girlNameLabel.text = string.Empty;
		}

		yield return null;
	}

	/// <summary>
	/// Runs only when the centered page changes. With five pages, index 0 hides the left arrow and
	/// index 4 hides the right one, while indices 1 to 3 show both.
	/// </summary>
	private void SetDateZone( DateZoneCell cell )
	{
		if( cell != null
			&& cell != currentZoneCell )
		{
			currentZoneCell = cell;
			int index = cellList.IndexOf( currentZoneCell );

			leftButton.SetActive( index > 0 );
			rightButton.SetActive( index < cellList.Count-1 );
		}
	}

	// Packet
	public void DateResult(MsgDateResultAns msg)
	{
		StartCoroutine(IDateResult(msg));
	}

	/// <summary>
	/// Plays each result script in turn and waits for one to finish before loading the next. It
	/// then resets the scripts, returns to the previous scene and closes all popups.
	/// </summary>
	IEnumerator IDateResult(MsgDateResultAns msg)
	{
		// date result
		ScriptManager.Instance.ResetProcessing();

		for(int i=0; i<msg.CallScriptCount; ++i)
		{
			CallScript cScript = msg.GetCallScript(i);

			// Case-insensitive name check. A matching script gets a notice popup that stays open
			// only while that script plays.
			bool isPeevishCond = cScript.Name.ToLower().Contains("date_peevish_condition");
			Popup peevishPopup = null;
			if(isPeevishCond) {
				peevishPopup = PopupManager.GetInstance().AddNoButtonCommonSPopup(NoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert",
				                                                                  GameData.Instance.GetGameText("peevish_girl_popup_title"),
				                                                                  GameData.Instance.GetGameText("peevish_girl_popup_notice"),
				                                                                  null,
				                                                                  new Vector3(250,60,0),false);
			}

			ScriptManager.Instance.LoadScript(cScript.Girlid, cScript.Name, cScript.FmLevel, true);
			ScriptManager.Instance.RunScript();
			ScriptManager.Instance.SetSwallowTouch(true);
			while( ScriptManager.Instance.IsProcessing )
				yield return null;

			if(peevishPopup != null) {
				peevishPopup.Close();
			}
		}

		ScriptManager.Instance.Reset();

		MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
		PopupManager.GetInstance().CloseAllPopup();
	}
	/// <summary>
	/// Each frame, the scroll offset becomes a fractional page for the 3D map: x -2560 gives
	/// 2560/1280 = 2.0, the third page, and -1920 gives 1.5, halfway between the second and third.
	/// </summary>
	void Update()
	{
		float touchX = -(scrollView.transform.localPosition.x / 1280);
		if (UI3DMap.Instance != null)
			UI3DMap.Instance.SetMapPagePos(touchX);
		// A touch or click moves the one-night tutorial on. State 5 goes to 6 and centers zone 4,
		// and state 7 ends the tutorial, sets Tutorial_2date with state 0 and reports completion
		// to the server.
		if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
		{
			if (GameData.Instance.tutorialStep == EnumCompletion.Tutorial_2date_1 && GameData.Instance.tutorialState == 5)
			{
				GameData.Instance.tutorialState = 6;
				TextTutorialManager.GetInstance().ReleaseTutorial();

				TextTutorialManager.GetInstance().SetActiveTouch(true);		// 터치영역 풀어주기
				OneNightTutorial( 4 );
			}
			else if (GameData.Instance.tutorialStep == EnumCompletion.Tutorial_2date_1 && GameData.Instance.tutorialState == 7)
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();

				GameData.Instance.tutorialStep = EnumCompletion.Tutorial_2date;
				GameData.Instance.tutorialState = 0;
				Session.Instance.Send(MsgUpdateCompletionReq.CreateBuilder().SetUserInfo(UserInfo.CreateBuilder().SetCompletion((long)EnumCompletion.Tutorial_2date_1)).Build());
				GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.Tutorial_2date_1);
			}
		}
	}

	/// <summary>
	/// Searches every page for the place ID and returns the first match, or null.
	/// </summary>
	DateCell GetDateCell(int placeID)
	{
		foreach(DateZoneCell zoneCell in cellList)
		{
			DateCell dateCell = zoneCell.GetDateCell(placeID);
			if( dateCell != null )
				return dateCell;
		}
		return null;
	}

	/// <summary>
	/// Any result other than 1 leaves the scene with an error notice. Only a result of 1 sets
	/// didReceivedProposeAns.
	/// </summary>
	public void OnDateProposeAns(MsgDateProposeAns msg)
	{
		if(msg.Result != 1)
		{
			MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
			PopupManager.GetInstance().AddSimpleNotice("[Error] DateCoolTime", 5.0f);
			return;
		}
		didReceivedProposeAns = true;

		StartCoroutine(IOnDateProposeAns(msg));
	}

	/// <summary>
	/// A propose answer with a script plays that script on the car stage after hiding the top bar,
	/// then fades back to the map. Without a script, the map stage is set at once.
	/// </summary>
	IEnumerator IOnDateProposeAns(MsgDateProposeAns msg)
	{
		if(msg.HasScript) {
			SetStage( STAGE.STAGE_CAR );
			if( !GameData.Instance.IsTutorialType(EnumCompletion.TextTutorial_5_date) )
				MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
		} else {
			SetStage( STAGE.STAGE_MAP );
		}

		// Scripts do not start before the inherited transition flag is set.
		while(isSubSceneTransitionCompleted == false)
		{
			yield return null;
		}

		if(msg.HasScript)
		{
			ScriptManager.Instance.LoadScriptSet(msg.Script);
			ScriptManager.Instance.RunScript();
			while (ScriptManager.Instance.IsProcessing)
				yield return null;
			ScriptManager.Instance.Reset();

			// Waited on directly so that the top bar reappears only after the fade has finished.
			yield return StartCoroutine(ISetStage( STAGE.STAGE_MAP, true));		// fade effect
			MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		}

		// Picks one tutorial path: the date tutorial when IsTutorialType(TextTutorial_5_date) is
		// false, the one-night step from state 3 to 4, or otherwise closing the tutorial and
		// setting Tutorial_2date with state 0.
		if( !GameData.Instance.IsTutorialType(EnumCompletion.TextTutorial_5_date) )
		{
			DateTutorial();
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.Tutorial_2date_1 && GameData.Instance.tutorialState == 3)
		{
			GameData.Instance.tutorialState = 4;
			TextTutorialManager.GetInstance().ReleaseTutorial();

			TextTutorialManager.GetInstance().SetActiveTouch(true);		// 터치영역 풀어주기
			OneNightTutorial( 3 );
		}
		else
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetActiveTouch(false);		// 데이트 데이터 이펙트 튜토리얼은 미리 셋팅이 완료 되서 막아 놓아야 함.

			GameData.Instance.tutorialStep = EnumCompletion.Tutorial_2date;
			GameData.Instance.tutorialState = 0;
		}

		// Runs after the tutorial branch, so a branch that sets Tutorial_2date also lets the start
		// script load.
		yield return StartCoroutine (IDateStartScript ());
	}

	/// <summary>
	/// Loads a start script only in step Tutorial_2date. Emotion 0 or 3 loads Date_Start, and 1 or
	/// 2 loads Date_Start_Peevish plus notice 1 or 2. Other values load nothing, but RunScript is
	/// still called. The method then waits for any script in progress and clears the focused girl.
	/// </summary>
	IEnumerator IDateStartScript()
	{
		if (GameData.Instance.tutorialStep == EnumCompletion.Tutorial_2date)
		{
			MyGirlInfo gInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.dateGirlID);
			ScriptManager.Instance.SetFocusedGirl(girl);
			
			if (gInfo.Emotion == 0 || gInfo.Emotion == 3) {
				ScriptManager.Instance.LoadGirlScript(gInfo.Girlid, "Date_Start");
			} else if(gInfo.Emotion == 1) {
				ScriptManager.Instance.LoadGirlScript(gInfo.Girlid, "Date_Start_Peevish");
				ScriptManager.Instance.LoadScript("DATE_NOTICE", "date_notice_1", "1.5", 3.ToString(), "N");
			} else if(gInfo.Emotion == 2) {
				ScriptManager.Instance.LoadGirlScript(gInfo.Girlid, "Date_Start_Peevish");
				ScriptManager.Instance.LoadScript("DATE_NOTICE", "date_notice_2", "1.5", 3.ToString(), "N");
			}
			ScriptManager.Instance.RunScript(false);
		}

		while (ScriptManager.Instance.IsProcessing)
			yield return null;
		ScriptManager.Instance.SetFocusedGirl(null);
	}

	/// <summary>
	/// Result 1 starts the date: the page is saved, the date flags are set and the top bar becomes
	/// an exit button, with an empty bar for a place date and the credit and gold bar otherwise.
	/// Result 3 opens store popup 5, and other results do nothing.
	/// </summary>
	public void OnDateStartAns(MsgDateStartAns msg)
	{
		if(msg.Result == 1)
		{
			// last date page save
			lastDatePage = Mathf.Clamp( cellList.IndexOf( currentZoneCell ), 0, 4 );

			if( !GameData.Instance.IsTutorialType(EnumCompletion.TextTutorial_5_date) )
				MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);

			if(msg.HasDatePlace)
			{ // Place(feed, dept ...)
				isDateStart = true;
				GameData.Instance.isDuringDate = true;
				MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(FuelCreditGoldPanel.BUTTONTYPE.PREV, GameData.Instance.GetGameText("topbar_exit"), FuelCreditGoldPanel.BARTYPE.EMPTY, gameObject, "OnClickBack", false, false);
				GameData.Instance.SetAnnounceFilter(EnumPlace.DateDating);
			}
			else
			{ // Girl full cut
				isDateStart = true;
				GameData.Instance.isDuringDate = true;
				MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(FuelCreditGoldPanel.BUTTONTYPE.PREV, GameData.Instance.GetGameText("topbar_exit"), FuelCreditGoldPanel.BARTYPE.CREDIT_GOLD, gameObject, "OnClickBack", false, false);
				GameData.Instance.SetAnnounceFilter(EnumPlace.DateDating);
			}

			// In the text tutorial step, the date is not marked as running and the tutorial moves
			// to Tutorial_2date with state 0.
			if(GameData.Instance.tutorialStep == EnumCompletion.TextTutorial_5_date)
			{
				GameData.Instance.isDuringDate = false;
				GameData.Instance.tutorialStep = EnumCompletion.Tutorial_2date;
				GameData.Instance.tutorialState = 0;
			}

			// StartOption 1 switches to the car stage, without a fade, before the script runs.
			if(msg.StartOption == 1) // must go car stage
			{
				SetStage(STAGE.STAGE_CAR);
			}

			// Runs whatever script the ScriptManager holds at this point; nothing is loaded here.
			ScriptManager.Instance.RunScript(false);
		}
		else if(msg.Result == 3)
		{
			PopupManager.GetInstance().AddStorePopup(5);
		}
	}

	/// <summary>
	/// Music leaves date mode first. With a running date, the player confirms before a stop request
	/// is sent. Without one, a server script still needs a stop request, and only otherwise does
	/// the scene close at once.
	/// </summary>
	void OnClickBack()
	{
		UXAudio.OnBack();

		GameObject singletoneAudioGO = GameObject.Find("InstanceOf_SingletonAudio");
		if (null != singletoneAudioGO) {
			BGMMain bgmMain = singletoneAudioGO.GetComponentInChildren<BGMMain>();
			if (null != bgmMain) {
				bgmMain.EnterDate(false);
			}
		}

		if(isDateStart) {
			PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetContentText("datemsg_0001"), GameData.Instance.GetContentText("datemsg_0002"), GameData.Instance.GetContentText("datemsg_0003"), (bool bRet) => {
				if (bRet) {
					Session.Instance.Send(MsgDateStopReq.CreateBuilder().Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
													 () =>{
														 Session.Instance.Disconnect();
													 }, null);
				} else {
					// N/A
				}
			}, -1);
		} else {
			if(ScriptManager.Instance.isServerScript)
			{
				Session.Instance.Send(MsgDateStopReq.CreateBuilder().Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
				    		() =>{
								Session.Instance.Disconnect();
							}, null);
			}
			else
			{
				MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
				PopupManager.GetInstance().CloseAllPopup();
			}
		}
	}

	/// <summary>
	/// The place with ID 44233, when IsTutorialType(TextTutorial_5_date) is false, plays a tutorial
	/// script and then points at the dept button instead of sending a request. Otherwise a ticket
	/// place needs one of its ticket items in stock, and any other place needs enough coin for
	/// dateCost.
	/// </summary>
	public void OnClickDateCell(DateCell cell)
	{
		if ( cell.GetDatingPlace().Id == 44233 && !GameData.Instance.IsTutorialType(EnumCompletion.TextTutorial_5_date) )			// 비키니 데이트로 튜토리얼 진행
		{
			MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);

			GameData.Instance.tutorialState = 4;
			TextTutorialManager.GetInstance().ReleaseTutorial();

			TextTutorialManager.GetInstance().TutorialScriptPlay(girl, girl.girlID, "Date_Tutorial_Bikini", 1, delegate() {
				MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
				GameObject obj = GameObject.Find("DeptButton");
				TextTutorialManager.GetInstance().SetButton( obj );
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), obj.transform.localPosition);
				TextTutorialManager.GetInstance().PlayTutorial();

				ScriptManager.Instance.Reset();
			});

			SoundManager.Instance.PlaySfx("se_date_start");

			return;
		}

		ScriptManager.Instance.Reset();

		S_DatingPlace splace = cell.GetDatingPlace();

		if(splace.HasTicketid)
		{
			ItemInfo itemInfo = null; 
			// Finds the first owned item whose Itemtype equals the place's Ticketid. A missing
			// item and a stack of 0 both count as having no ticket.
			foreach(var info in GameData.Instance.itemArray)
			{
				ItemInfo itemInfoCheck = info.Value;
				if(itemInfoCheck.Itemtype == splace.Ticketid)
				{
					itemInfo = itemInfoCheck;
					break;
				}
			}
			if(itemInfo != null && itemInfo.StackNum > 0 )
			{
				SoundManager.Instance.PlaySfx("se_date_start");
				Session.Instance.Send( MsgDateStartReq.CreateBuilder().SetGirlInfo( MyGirlInfo.CreateBuilder().SetGirlid( GameData.Instance.dateGirlID ).Build() ).SetDatePlace( cell.GetDatingPlace().Id ).Build() );
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
												() =>{
													Session.Instance.Disconnect();
													},
												null);
			}
			else
			{
				S_Item itemType = GameData.Instance.GetItemType(splace.Ticketid);
				string item_name = CommonFunction.MakeNGUIColorString(GameData.Instance.GetContentText(itemType.Name), Color.yellow);
				// One of two game texts is chosen as the suffix by HasLastCharacter on the ticket
				// name, and both are formatted into the notice.
				string waitingNoticeSuffix = GameData.Instance.GetGameText(CommonFunction.HasLastCharacter(GameData.Instance.GetContentText(itemType.Name)) ? "internal_text_3" : "internal_text_4");
				string notice_detail = string.Format(GameData.Instance.GetGameText("popup_date_noticket_text"), item_name, waitingNoticeSuffix);
				PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.NONE, notice_detail, GameData.Instance.GetGameText("popup_common_ok"), null, null);
			}
		}
		else
		{
			if(GameData.Instance.user.UserInfo.Coin < cell.dateCost)
			{
				PopupManager.GetInstance().AddCommonPopup(string.Empty
				                                      ,CommonPopup.ICONTYPE.NONE
				                                      ,GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel")
				                                      ,(bool b) => {
					if(b) {
						PopupManager.GetInstance().AddStorePopup(5);
					} else {
						// On cancel, waits for the popups to close before asking for spot sale
						// type 1.
						StartCoroutine(IEnableNPUPopupCheck());
					}
				}, -1);
			}
			else
			{
				SoundManager.Instance.PlaySfx("se_date_start");

				Session.Instance.Send( MsgDateStartReq.CreateBuilder().SetGirlInfo( MyGirlInfo.CreateBuilder().SetGirlid( GameData.Instance.dateGirlID ).Build() ).SetDatePlace( cell.GetDatingPlace().Id ).Build() );
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
												() =>{
													Session.Instance.Disconnect();
													},
												null);
			}
		}
	}

	/// <summary>
	/// Checks each frame until no popup is open, then sends the spot sale request.
	/// </summary>
	private IEnumerator IEnableNPUPopupCheck()
	{
		while(PopupManager.GetInstance().GetPopupList().Count != 0)
		{
			yield return null;
		}

		GameData.Instance.SendSpotSaleType(1);
	}

	/// <summary>
	/// When IsTutorialType(TextTutorial_5_date) is false, this closes the tutorial and sends a
	/// start request with date type 3. Otherwise Emotion 2 blocks the dept date with a notice, any
	/// other emotion sends a start request with no place or type, and missing girl info does
	/// nothing.
	/// </summary>
	void OnClickDept()
	{
		UXAudio.OnTouchSelect();

		if (!GameData.Instance.IsTutorialType(EnumCompletion.TextTutorial_5_date)) {
			TextTutorialManager.GetInstance ().ReleaseTutorial ();
			Session.Instance.Send ( MsgDateStartReq.CreateBuilder ().SetGirlInfo (
				MyGirlInfo.CreateBuilder ().SetGirlid (GameData.Instance.dateGirlID).Build ()
			).SetDateType ( 3 ).Build () );

			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
				() => {
					Session.Instance.Disconnect();
				}, null);
		} else {
			MyGirlInfo gInfo = GameData.Instance.GetMyGirlInfo( GameData.Instance.dateGirlID );
			if( gInfo != null )
			{
				if( gInfo.Emotion == 2 )
				{
					PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("block_dept_date_notice"));
				}
				else
				{
					Session.Instance.Send(MsgDateStartReq.CreateBuilder().SetGirlInfo(MyGirlInfo.CreateBuilder().SetGirlid(GameData.Instance.dateGirlID).Build()).Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f,
					                                 () => {
						Session.Instance.Disconnect();
					}, null);
				}
			}

		}

	}

	void OnClickLeft()
	{
		UXAudio.OnTab();

		int currentIndex = cellList.IndexOf( currentZoneCell );
		// Index 0, or -1 when there is no current page, leaves the view in place.
		if( currentIndex > 0 )
		{
			DateZoneCell nextCell = cellList[ currentIndex-1 ];
			centerOnChild.CenterOn( nextCell.transform, true );
		}
	}

	void OnClickRight()
	{
		UXAudio.OnTab();

		// The right arrow is hidden at once; SetDateZone shows it again when the next page is
		// centered and is not the last.
		rightButton.SetActive( false );

		int currentIndex = cellList.IndexOf( currentZoneCell );
		if( currentIndex > -1 && currentIndex < cellList.Count -1 )
		{
			DateZoneCell nextCell = cellList[ currentIndex + 1 ];
			centerOnChild.CenterOn( nextCell.transform, true );
		}
	}
	
	/// <summary>
	/// Each branch checks the step, the state and the page index and moves the tutorial on by one
	/// state. Text tutorial state 1 on index 3 goes to 2 and points at place 44233's cell, and
	/// one-night states 4 on index 3 and 6 on index 4 go to 5 and 7 with new text.
	/// </summary>
	public void OnScrollFinished()
	{
        int currentZoneCellPos = Mathf.Clamp( cellList.IndexOf( currentZoneCell ), 0, 4 );

		if( GameData.Instance.tutorialStep == EnumCompletion.TextTutorial_5_date && GameData.Instance.tutorialState == 1 && currentZoneCellPos == 3)
		{
		 	SetPageArrowButtonEnable(true);

			GameData.Instance.tutorialState = 2;
			GameObject button = currentZoneCell.GetDateCell( 44233 ).gameObject;
			TextTutorialManager.GetInstance().SetButton( button );
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(-320, 0, 0), button.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial();
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.Tutorial_2date_1 && GameData.Instance.tutorialState == 4 && currentZoneCellPos == 3)
		{
			SetPageArrowButtonEnable(true);

			GameData.Instance.tutorialState = 5;
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_OneNight_Title_3"), GameData.Instance.GetContentText("Tutorial_OneNight_Context_3"), GameData.Instance.GetContentText("Tutorial_OneNight_Action_3"), new Vector3(0, -180, 0));
			TextTutorialManager.GetInstance().PlayTutorial();
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.Tutorial_2date_1 && GameData.Instance.tutorialState == 6 && currentZoneCellPos == 4)
		{
			SetPageArrowButtonEnable(true);

			GameData.Instance.tutorialState = 7;
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_OneNight_Title_4"), GameData.Instance.GetContentText("Tutorial_OneNight_Context_4"), GameData.Instance.GetContentText("Tutorial_OneNight_Action_4"), new Vector3(0, -180, 0));
			TextTutorialManager.GetInstance().PlayTutorial();
		}
	}

	/// <summary>
	/// Records the new page and moves the page indicator onto the marker for its index. The index
	/// is clamped to 0 to 4, so pageObjectArray needs at least five entries.
	/// </summary>
	public void OnChangeScrollPage( GameObject pageObject )
	{
		if( pageObject != null )
		{
			SetDateZone( pageObject.GetComponent<DateZoneCell>() );
			int currentZoneCellPos = Mathf.Clamp( cellList.IndexOf( currentZoneCell ), 0, 4 );
			pageIndexObject.transform.localPosition = pageObjectArray[ currentZoneCellPos ].transform.localPosition;
		}
	}
}
