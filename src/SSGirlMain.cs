/*
 * Runs the girl selection screen. It lays out the player's girls from the user's Ggraph as
 * horizontally scrolling pages of up to ten cells, tracks which page is centered and which cell is
 * selected, and fills one of three info panels (open, locked or unknown) for the selected girl.
 * Enter builds the pages through SetData, picks a first girl and page, loads the textures, then
 * starts a once-per-second timer for the date and reward countdowns; Exit removes the event
 * subscriptions and destroys everything built at run time. Page changes arrive through the
 * onCenter callback into SetPage, and cell taps arrive through OnClickGirlMainCell, which restarts
 * the SetInfoWindow coroutine. Several text tutorials move forward through GameData.tutorialStep
 * and tutorialState, which Enter, OnFinishSceneTransition, SetData, Update and the click handlers
 * read and write in turn.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sub-scene with a fixed call order: InitSubScene runs once, then Enter, OnFinishSceneTransition
/// and Exit run on each visit. Most button handlers below are reached by method name from the UI,
/// so renaming them cuts that link.
/// </summary>
public class SSGirlMain : SubScene
{
	[SerializeField] private UIGrid			pageIndicatorGrid;
	[SerializeField] private UIGrid			pageIndicatorBGGrid;
	[SerializeField] private UIAtlas		pageIndicatorAtlas;
	[SerializeField] private UICenterOnChild	centerOnChild;
	[SerializeField] private UIScrollView		scrollView;
	[SerializeField] private GameObject		leftButton;
	[SerializeField] private GameObject		rightButton;
	[SerializeField] private GameObject		touchObject;
	[SerializeField] private UILabel		nameLabel;
	[SerializeField] private GirlRarityBar		rarityBar;
	[SerializeField] private GameObject		openGirlInfo;
	[SerializeField] private UILabel		openGirlAgeLabel;
	[SerializeField] private UILabel		openGirlJobLabel;
	[SerializeField] private UILabel		openGirlEmotionLabel;
	[SerializeField] private EmotionButton		openGirlEmotionButton;
	[SerializeField] private HeartGauge		openGirlHeartGauge;
	[SerializeField] private GirlBonusDesc		openGirlBonusDesc;
	[SerializeField] private UILabel		openGirlAchievementLabel;
	[SerializeField] private UISprite		openGirlAchievementSprite;
	[SerializeField] private UISprite		mainGirlCheckSprite;

	[SerializeField] private GameObject		rewardButton;
	[SerializeField] private UILabel		rewardCoinLabel;
	[SerializeField] private UISprite		rewardLockSprite;
	[SerializeField] private GameObject		rewardCooltimeObject;
	[SerializeField] private UILabel		rewardTimeLabel;

	[SerializeField] private GameObject		dateStartButton;
	[SerializeField] private GameObject		dateCooltimeObject;
	[SerializeField] private UILabel		dateCooltimeLabel;
	[SerializeField] private UILabel		mainGirlLabel;
	[SerializeField] private GameObject		mainGirlCheckButton;
	[SerializeField] private UILabel		roomLabel;
	[SerializeField] private GameObject		expansionEnabledButton;
	[SerializeField] private GameObject		expansionMaxButton;
	[SerializeField] private GameObject		expansionLockButton;

	[SerializeField] private GameObject		lockGirlInfo;
	[SerializeField] private UIPanel		lockGirlPanel;
	[SerializeField] private UILabel		lockGirlAgeLabel;
	[SerializeField] private UILabel		lockGirlJobLabel;
	[SerializeField] private GirlBonusDesc		lockGirlBonusDesc;
	[SerializeField] private UISprite		lockGirllockSprite;
	[SerializeField] private UILabel		lockConditionLabel;
	[SerializeField] private GirlUnlockCondition	lockGirlUnlockCondition;
	[SerializeField] private UISprite		lockGirlUnlockSprite; 
	[SerializeField] private GameObject		lockGirlUnlockNoticeObject;
	[SerializeField] private GameObject		lockGirlUnlockRaceButton;
	[SerializeField] private GameObject		unknownGirlInfo;
	[SerializeField] private UIPanel		unknownGirlPanel;
	[SerializeField] private UILabel		unknownGirlAgeLabel;
	[SerializeField] private UILabel		unknownGirlJobLabel;
	[SerializeField] private GirlBonusDesc		unknownGirlBonusDesc;
	[SerializeField] private UILabel		unlockHintLabel;
	[SerializeField] private UISprite		biasIcon;
	[SerializeField] private UILabel		biasName;
	[SerializeField] private UILabel		totalPerfLabel;
	[SerializeField] private CarPerfViewer		perfViewer;
	[SerializeField] private UISprite		perfButton;
	/// <summary>
	/// Four labels that SetPerfNameColor colors by index 0 to 3; its loop always reads all four, so
	/// the array must keep exactly four set entries.
	/// </summary>
	[SerializeField] private UILabel[]              names = new UILabel[4];


	/// <summary>
	/// Foreground page dots, one per page in page order; SetPageIndicator leaves only the current
	/// page's dot enabled.
	/// </summary>
	private List<UISprite>				pageIndicatorSpriteList = new List<UISprite>();
	/// <summary>
	/// Background page dots, one per page, drawn at a lower depth and never disabled, so they show
	/// where the foreground dot is off.
	/// </summary>
	private List<UISprite>				pageIndicatorBGSpriteList = new List<UISprite>();
	/// <summary>
	/// Remembers that the performance viewer is open, so SetInfoWindow reopens it when a new open
	/// girl is selected; ShowPerfViewer(false) clears it, and SetData calls that on every rebuild.
	/// </summary>
	private bool						IsShowing = false;

	/// <summary>
	/// Page centered now. Only SetPage sets it to a page, and Enter resets it to null so the first
	/// page centered during a visit counts as a change.
	/// </summary>
	private GirlMainPageCell			currentPageCell = null;
	/// <summary>
	/// Pages in order: the list index is the page number, and page n sits at x = 1280 * n under
	/// centerOnChild.
	/// </summary>
	private List<GirlMainPageCell>			cellList = new List<GirlMainPageCell>();

	private UIGirl					girl = null;
	/// <summary>
	/// Model shown on the locked panel; SetInfoWindow keeps at most one, destroying the old one
	/// before storing a new one.
	/// </summary>
	private UIGirl					lockedGirl = null;
	/// <summary>
	/// Silhouette model shown on the unknown panel, replaced the same way as lockedGirl.
	/// </summary>
	private UIGirl					unknownGirl = null;
	/// <summary>
	/// Cell whose girl the info panels show; null means nothing is selected, and most click
	/// handlers then do nothing.
	/// </summary>
	private GirlMainCell				selectedCell = null;
	/// <summary>
	/// Stays -1 until a cell is first selected. Exit does not reset it, so the next Enter and each
	/// user-data refresh reselect this girl.
	/// </summary>
	private int					lastSelectedGirlID = -1;
	/// <summary>
	/// Set once the player taps a cell during step 2 of the one-night or change-dress tutorial;
	/// while it is false, SetData releases the finger pointer and sets it again on the rebuilt
	/// cell.
	/// </summary>
	private bool is_CheckTutorial = false;
	/// <summary>
	/// Target of the one-night tutorial, chosen in Enter as the first girl at familiarity level 4
	/// in list order, then looked up again by OnFinishSceneTransition and SetData.
	/// </summary>
	private int tutorialGirlId = 0;

	// Utility
	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	// Public method - SubScene
	public override IEnumerator InitSubScene()
	{
		// Subscribed once here rather than in Enter, and not removed in Exit, so a single
		// subscription serves every visit.
		centerOnChild.onCenter += OnChangeScrollPage;
		yield return null;
	}

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		// 배경 설정
		UI3DMap.Instance.Show3DMap(false);
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.SHOWROOM);

		// 상단바 설정
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		// Links the top bar's back button to OnClickBack by method name.
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");

		// Paired with the removals in Exit; without them, each new visit would add another call to
		// each handler.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		GameEvent.Instance.onGirldataChange += OnGirldataChange;

		openGirlHeartGauge.Enter();

		currentPageCell = null;

		SetStaticLabel();
		// SetData has to run before the SetGirlCell and GoToPage calls below, since both search
		// cellList, which SetData fills.
		SetData();
		// Picks the first selection; only the first branch that matches runs. The tutorial
		// branches select a girl without scrolling, then scroll to the page holding the tutorial's
		// target girl.
		if (!GameData.Instance.IsTutorialType(EnumCompletion.CS_TEXT_TUTORIAL_1))
		{
			TextTutorialManager.GetInstance().SetActiveTouch(true);
			SetGirlCell(GameData.Instance.user.UserInfo.MainGirl, false);
			// PlayerPrefs.GetInt returns 0 when the key was never stored.
			int girlID = PlayerPrefs.GetInt("SecondUnLockGirl");
			foreach (GirlMainPageCell gm in cellList)
			{
				GirlMainCell cell = gm.GetGirlMainCell(girlID);
				if (cell != null)
				{
					GoToPage(cellList.IndexOf(gm), false);
					break;
				}
			}
		}
		else if (!GameData.Instance.IsTutorialType(EnumCompletion.CS_TEXT_TUTORIAL_ONENIGHT) && GameData.Instance.IsFamiliarityLevel(4))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.CS_TEXT_TUTORIAL_ONENIGHT); 
			TextTutorialManager.GetInstance().SetActiveTouch(true);
			is_CheckTutorial = false;
			GameData.Instance.tutorialStep = EnumCompletion.CS_TEXT_TUTORIAL_ONENIGHT;
			GameData.Instance.tutorialState = 1;
			// Stops at the first girl in list order at familiarity level 4.
			foreach (MyGirlInfo girl in GameData.Instance.user.MyGirls.MyGirlInfoList)
			{
				if (GameData.Instance.GetFamiliarityLevel(girl.Girlid) == 4)
				{
					tutorialGirlId = girl.Girlid;
					break;
				}
			}
			SetGirlCell(GameData.Instance.user.UserInfo.MainGirl, false);
			foreach (GirlMainPageCell gm in cellList)
			{
				GirlMainCell cell = gm.GetGirlMainCell(tutorialGirlId);
				if (cell != null)
				{
					GoToPage(cellList.IndexOf(gm), false);
					break;
				}
			}
		}
		else if (!GameData.Instance.IsTutorialType(EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS) && GameData.Instance.GetChangeDressGirlId() != 0)
		{
			TextTutorialManager.GetInstance().SetActiveTouch(true);
			is_CheckTutorial = false;
			// Of the tutorial branches in Enter, only this one releases the current tutorial
			// before setting the step.
			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.tutorialStep = EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS;
			GameData.Instance.tutorialState = 1;
			SetGirlCell(GameData.Instance.GetChangeDressGirlId(), false);
			foreach (GirlMainPageCell gm in cellList)
			{
				GirlMainCell cell = gm.GetGirlMainCell(GameData.Instance.GetChangeDressGirlId());
				if (cell != null)
				{
					GoToPage(cellList.IndexOf(gm), false);
					break;
				}
			}
		}
		else
		{
			// Falls back in order: the girl last selected during this session, then the main girl,
			// then the first girl on page 0.
			if (lastSelectedGirlID > 0) {
				SetGirlCell(lastSelectedGirlID, true);
			}
			else if (GameData.Instance.user.UserInfo.HasMainGirl) {
				SetGirlCell(GameData.Instance.user.UserInfo.MainGirl, true);
			}
			else {
				GoToPage(0, false);
				// currentPageCell is set only in SetPage, which is reached through the onCenter
				// handler added in InitSubScene, so this line depends on that handler having run
				// for page 0.
				SetGirlCell(currentPageCell.GetFirstGirlMainCell().GetGirlID(), true);
			}
			// Touch input for the tutorial layer stays on unless the tutorial sequence is
			// finished.
			if(GameData.Instance.tutorialStep != EnumCompletion.CS_TEXT_TUTORIAL_FINISHED) TextTutorialManager.GetInstance().SetActiveTouch(true);
		}

		float startTime = RealTime.time;
		// Textures finish loading before the countdown timer starts and before level-up popups
		// show.
		yield return StartCoroutine(ISetTexture());
		float endTime = RealTime.time;

		// Calls UpdatePerSecond by name at once and then every second; Exit cancels it by the same
		// name.
		InvokeRepeating("UpdatePerSecond", 0f, 1f);
		yield return StartCoroutine("IShowLevelupEffect");
	}

	public override void Exit()
	{
		// UpdatePerSecond 호출 중지
		CancelInvoke("UpdatePerSecond");

		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameEvent.Instance.onGirldataChange -= OnGirldataChange;
		// On leaving, the announce filter is set to GIRL_MAIN; OnFinishSceneTransition sets it to
		// UNKNOWN on arrival.
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.GIRL_MAIN);

		openGirlHeartGauge.Exit();

		// Pages, indicators and girl models are all rebuilt by the next Enter.
		DestroyDynamicObject();
	}

	public override IEnumerator OnFinishSceneTransition()
	{
		// An else-if chain, so at most one tutorial starts per arrival; if none applies, the last
		// branch releases any running tutorial.
		if (!GameData.Instance.IsTutorialType(EnumCompletion.CS_TEXT_TUTORIAL_1)
			&& GameData.Instance.CheckRaceState(1, 14, RaceInfo.Types.EnumRaceState.COMPLETE))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.CS_TEXT_TUTORIAL_1); 
			GameData.Instance.tutorialStep = EnumCompletion.CS_TEXT_TUTORIAL_1;
			GameData.Instance.tutorialState = 1;
			// Looked up by object name across the loaded scene, so the button must exist under
			// exactly that name.
			GameObject LocalObject = GameObject.Find("DateStartButton_T");
			TextTutorialManager.GetInstance().SetButton(LocalObject);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, new Vector3(320, 0, 0), LocalObject.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(0f);
		}
		else if (!GameData.Instance.IsTutorialType(EnumCompletion.CS_TEXT_TUTORIAL_2) && GameData.Instance.IsTutorialType(EnumCompletion.CS_TEXT_TUTORIAL_1))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.CS_TEXT_TUTORIAL_1);
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.CS_TEXT_TUTORIAL_2);
			GameData.Instance.tutorialStep = EnumCompletion.CS_TEXT_TUTORIAL_2;
			GameData.Instance.tutorialState = 1;
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_Memory_Title_1"), GameData.Instance.GetContentText("Tutorial_Memory_Context_1"), GameData.Instance.GetContentText("Tutorial_Memory_Action_1"), new Vector3(0, 0, 0));
			TextTutorialManager.GetInstance().PlayTutorial(1f);
		}
		else if (!GameData.Instance.IsTutorialType(EnumCompletion.CS_TEXT_TUTORIAL_ONENIGHT) && GameData.Instance.IsFamiliarityLevel(4))
		{
			// State 2 marks the step where the player must tap the highlighted cell;
			// OnClickGirlMainCell moves it on to 3.
			GameData.Instance.tutorialStep = EnumCompletion.CS_TEXT_TUTORIAL_ONENIGHT;
			GameData.Instance.tutorialState = 2;
			GameObject cellButton = null;
			foreach (GirlMainPageCell gm in cellList)
			{
				GirlMainCell cell = gm.GetGirlMainCell(tutorialGirlId);
				if (cell != null)
				{
					cellButton = cell.gameObject;
					break;
				}
			}
			Vector3 targetPos;
			// Cells at x <= -219 get the text box at +320 and all others at -320. For example, a
			// cell at x = -400 gets +320, and one at x = 100 gets -320.
			if (cellButton.transform.localPosition.x <= -219)
			{
				targetPos = new Vector3(320, 0, 0);
			}
			else
			{
				targetPos = new Vector3(-320, 0, 0);
			}
			TextTutorialManager.GetInstance().SetButton(cellButton);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_OneNight_Title_1"), GameData.Instance.GetContentText("Tutorial_OneNight_Context_1"), GameData.Instance.GetContentText("Tutorial_OneNight_Action_1"), targetPos);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(-320, 0, 0), cellButton.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(0f);
		}
		else if (!GameData.Instance.IsTutorialType(EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS) && GameData.Instance.GetChangeDressGirlId() != 0)
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS); 
			GameData.Instance.tutorialStep = EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS;
			GameData.Instance.tutorialState = 2;
			GameObject cellButton = null;
			foreach (GirlMainPageCell gm in cellList)
			{
				GirlMainCell cell = gm.GetGirlMainCell(GameData.Instance.GetChangeDressGirlId());
				if (cell != null)
				{
					cellButton = cell.gameObject;
					break;
				}
			}
			Vector3 targetPos;
			if (cellButton.transform.localPosition.x <= -219)
			{
				targetPos = new Vector3(320, 0, 0);
			}
			else
			{
				targetPos = new Vector3(-320, 0, 0);
			}
			TextTutorialManager.GetInstance().SetButton(cellButton);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ChangeDress_Title_1"), GameData.Instance.GetContentText("Tutorial_ChangeDress_Context_1"), GameData.Instance.GetContentText("Tutorial_ChangeDress_Action_1"), targetPos);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(-320, 0, 0), cellButton.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(0f);
		}

		else
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}

		// Cleared after the tutorial choice, whichever branch ran.
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.UNKNOWN);

		yield return null;
	}

	// Startup
	private void SetStaticLabel()
	{
		mainGirlLabel.text = GameData.Instance.GetGameText("main_girl");
	}

	// Public method - GameEvent handler

	private void OnUserdataChange()
	{
		// Closes the loading dialog that OnPressMainGirl and OnClickReward open when they send a
		// request.
		LoadingDialog.Instance.EndLoad();

		SetData();
		// Started without waiting, so the info window refresh below can run while textures are
		// still loading.
		StartCoroutine(ISetTexture());
		// The explicit restart makes the info window read the fresh data even when the selection
		// is unchanged, because OnClickGirlMainCell restarts it only when the cell differs.
		if (lastSelectedGirlID > 0) {
			SetGirlCell(lastSelectedGirlID, false);
			StopCoroutine("SetInfoWindow");
			StartCoroutine("SetInfoWindow");
		}
		
	}

	/// <summary>
	/// Subscribed and removed alongside onUserdataChange, but its body is empty, so girl-data
	/// events do not refresh this screen.
	/// </summary>
	private void OnGirldataChange()
	{
		
	}

	// Local method
	private void SetData()
	{
		// Closes the performance viewer on every rebuild, which also clears IsShowing.
		ShowPerfViewer(false);
		// The step-2 tutorial pointer is released before the pages are rebuilt and set again on
		// the rebuilt cell further down.
		if (GameData.Instance.tutorialStep == EnumCompletion.CS_TEXT_TUTORIAL_ONENIGHT && !is_CheckTutorial && GameData.Instance.tutorialState == 2)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS && !is_CheckTutorial && GameData.Instance.tutorialState == 2)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}
		if (GameData.Instance.user != null && GameData.Instance.user.HasGgraph)
		{
			GGraph ggraph = GameData.Instance.user.Ggraph;
			// Ten girls per page. For example, 23 nodes give Ceil(2.3) = 3 pages, at x = 0, 1280
			// and 2560.
			int pageCount = (int)Mathf.Ceil(ggraph.GnodeCount / 10f);
			int posX = 0;
			for (int page = 0; page < pageCount; page++)
			{
				// Every page but the last holds 10 girls; the last holds the rest. With 23 nodes,
				// page 2 gets 23 - 20 = 3.
				int nodecount = (page < pageCount - 1) ? 10 : ggraph.GnodeCount - 10 * page;
				int[] girlIds = new int[nodecount];
				for (int nodeCounter = 0; nodeCounter < nodecount; nodeCounter++)
				{
					girlIds[nodeCounter] = ggraph.GetGnode(nodeCounter + 10 * page).GirlInfo.Girlid;
				}

				// Existing page objects are reused and refilled, and new ones are made only past
				// the end of the list.
				if (cellList.Count > page && cellList[page] != null)
				{
					cellList[page].SetData(this, page, girlIds);
					cellList[page].transform.localPosition = new Vector3(posX, 0, 0);
				}
				else
				{
					GirlMainPageCell newPage = GirlMainPageCell.MakeCell(centerOnChild.transform, new Vector3(posX, 0, 0), this, page, girlIds);
					cellList.Add(newPage);
				}

				posX += 1280;
			}

			// Removes trailing pages when the node count has fallen, walking backwards so RemoveAt
			// does not shift indices still to be visited.
			for (int page = cellList.Count - 1; page >= pageCount; page--)
			{
				Destroy(cellList[page]);
				cellList.RemoveAt(page);
			}
		}
		if (GameData.Instance.tutorialStep == EnumCompletion.CS_TEXT_TUTORIAL_ONENIGHT && !is_CheckTutorial && GameData.Instance.tutorialState == 2)
		{
			GameObject cellButton = null;
			foreach (GirlMainPageCell gm in cellList)
			{
				GirlMainCell cell = gm.GetGirlMainCell(tutorialGirlId);
				if (cell != null)
				{
					cellButton = cell.gameObject;
					break;
				}
			}
			Vector3 targetPos;
			if (cellButton.transform.localPosition.x <= -219)
			{
				targetPos = new Vector3(320, 0, 0);
			}
			else
			{
				targetPos = new Vector3(-320, 0, 0);
			}
			TextTutorialManager.GetInstance().SetButton(cellButton);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_OneNight_Title_1"), GameData.Instance.GetContentText("Tutorial_OneNight_Context_1"), GameData.Instance.GetContentText("Tutorial_OneNight_Action_1"), targetPos);
			// Unlike OnFinishSceneTransition, this passes the cell's own position as the first
			// focus vector, not (-320, 0, 0).
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, cellButton.transform.localPosition, cellButton.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(0f);
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS && !is_CheckTutorial && GameData.Instance.tutorialState == 2)
		{
			GameObject cellButton = null;
			foreach (GirlMainPageCell gm in cellList)
			{
				GirlMainCell cell = gm.GetGirlMainCell(GameData.Instance.GetChangeDressGirlId());
				if (cell != null)
				{
					cellButton = cell.gameObject;
					break;
				}
			}
			Vector3 targetPos;
			if (cellButton.transform.localPosition.x <= -219)
			{
				targetPos = new Vector3(320, 0, 0);
			}
			else
			{
				targetPos = new Vector3(-320, 0, 0);
			}
			TextTutorialManager.GetInstance().SetButton(cellButton);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ChangeDress_Title_1"), GameData.Instance.GetContentText("Tutorial_ChangeDress_Context_1"), GameData.Instance.GetContentText("Tutorial_ChangeDress_Action_1"), targetPos);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, cellButton.transform.localPosition, cellButton.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(0f);
		}
		// Rebuilt on every SetData because the page count can change.
		InitPageIndicator(cellList.Count);
		// IndexOf returns -1 when currentPageCell is null or no longer in the list;
		// SetPageIndicator clamps that to page 0.
		SetPageIndicator(cellList.IndexOf(currentPageCell));
		centerOnChild.Recenter();
	}

	private IEnumerator ISetTexture()
	{
		int numChangedTexture = 0;
		foreach (GirlMainPageCell cell in cellList)
		{
			// Pages load one after another; each page's callback adds how many textures it changed
			// to the shared total.
			yield return StartCoroutine(cell.ISetTexture(delegate (int numChanged) { numChangedTexture += numChanged; }));
		}

		// For example, pages reporting 4, 5 and 2 changes give 11, which is over 10, so unused
		// assets are unloaded if the GIRLMAIN_AFTER_LOAD_IMAGE check also allows it.
		if (numChangedTexture > 10 && CommonFunction.CheckUnloadUnusedAssets(CommonFunction.UNLOAD_TYPE.GIRLMAIN_AFTER_LOAD_IMAGE))
		{
			Resources.UnloadUnusedAssets();
		}
	}

	private void InitPageIndicator(int pageCount)
	{
		DestroyIndicatorSprites();

		// Unity defers Destroy to the end of the frame, so the old dots are detached here to keep
		// them out of the grid's Reposition below.
		pageIndicatorGrid.transform.DetachChildren();
		pageIndicatorBGGrid.transform.DetachChildren();

		for (int pageNumber = 0; pageNumber < pageCount; pageNumber++)
		{
			// Each page gets a foreground "page1" dot at depth 30 over a background "page0" dot at
			// depth 20, spaced 42 apart on both grids.
			UISprite selectedSprite = NGUITools.AddSprite(pageIndicatorGrid.gameObject, pageIndicatorAtlas, "page1");
			selectedSprite.MakePixelPerfect();
			NGUITools.AdjustDepth(selectedSprite.gameObject, 30);
			pageIndicatorGrid.cellWidth = 42;
			pageIndicatorGrid.Reposition();
			pageIndicatorSpriteList.Add(selectedSprite);

			UISprite bgSprite = NGUITools.AddSprite(pageIndicatorBGGrid.gameObject, pageIndicatorAtlas, "page0");
			bgSprite.MakePixelPerfect();
			NGUITools.AdjustDepth(bgSprite.gameObject, 20);
			pageIndicatorBGGrid.cellWidth = 42;
			pageIndicatorBGGrid.Reposition();
			pageIndicatorBGSpriteList.Add(bgSprite);
		}
	}

	private void SetPageIndicator(int page)
	{
		// Keeps the index within the dot list, so -1 lights the first dot.
		page = Mathf.Clamp(page, 0, pageIndicatorSpriteList.Count - 1);
		for (int pageNumber = 0; pageNumber < pageIndicatorSpriteList.Count; pageNumber++)
		{
			pageIndicatorSpriteList[pageNumber].enabled = (pageNumber == page);
		}
	}

	private void DestroyDynamicObject()
	{
		// Each page's Exit is called before its object is destroyed.
		foreach (GirlMainPageCell cell in cellList)
		{
			cell.Exit();
			GameObject.Destroy(cell.gameObject);
		}
		cellList.Clear();

		DestroyIndicatorSprites();
		if (girl != null)
		{
			GameObject.Destroy(girl.gameObject);
			girl = null;
		}
		if (lockedGirl != null)
		{
			GameObject.Destroy(lockedGirl.gameObject);
			lockedGirl = null;
		}
		if (unknownGirl != null)
		{
			GameObject.Destroy(unknownGirl.gameObject);
			unknownGirl = null;
		}
	}

	private void DestroyIndicatorSprites()
	{
		foreach (UISprite sprite in pageIndicatorSpriteList)
		{
			GameObject.Destroy(sprite.gameObject);
		}
		pageIndicatorSpriteList.Clear();

		foreach (UISprite sprite in pageIndicatorBGSpriteList)
		{
			GameObject.Destroy(sprite.gameObject);
		}
		pageIndicatorBGSpriteList.Clear();
	}

	private void GoToPage(int page, bool useAnimation = false)
	{
		// Negative or out-of-range pages are ignored, so callers can pass an IndexOf result
		// without checking it.
		if (cellList == null || cellList.Count <= page || page < 0)
			return;

		GirlMainPageCell gmPage = cellList[page];

		if (gmPage != null)
		{
			centerOnChild.CenterOn(gmPage.transform, useAnimation);
		}
	}

	private void SetPage(GirlMainPageCell cell)
	{
		// Ignores null and the page already current, so centering again on the same page keeps the
		// selection.
		if (cell != null && cell != currentPageCell)
		{
			currentPageCell = cell;

			int pageIndex = cellList.IndexOf(currentPageCell);
			// The left arrow shows on every page after the first and the right arrow on every page
			// before the last; with one page both are hidden.
			leftButton.SetActive(pageIndex > 0);
			rightButton.SetActive(pageIndex < cellList.Count-1);
			SetPageIndicator(pageIndex);

			// Changing page clears the selection; OnClickGirlMainCell(null) restarts
			// SetInfoWindow, which hides the open panel.
			cell.UnselectAllCell();
			OnClickGirlMainCell(null);
		}
	}

	// Coroutine
	private IEnumerator SetInfoWindow()
	{
		// Works on the selection as it was when the coroutine started; each selection change stops
		// this run and starts a new one.
		GirlMainCell cell = selectedCell;
		// Resets the widgets shared by all three panels before the state branch fills them in.
		nameLabel.text = string.Empty;
		rarityBar.SetNumStar(0);
		expansionEnabledButton.SetActive(false);
		expansionMaxButton.SetActive(false);
		expansionLockButton.SetActive(false);
		perfViewer.gameObject.SetActive(false);

		if (cell == null)
		{
			// Only the open panel is hidden here; the locked and unknown panels keep their current
			// active state.
			openGirlInfo.SetActive(false);
			openGirlHeartGauge.SetFamiliarity(0, false);
		}
		else
		{
			int girlID = cell.GetGirlID();
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
			S_GirlInfo girlMasterInfo = GameData.Instance.GetSGirlInfo(girlID);

			nameLabel.text = GameData.Instance.GetContentText(girlMasterInfo.Name);
			rarityBar.SetData(myGirlInfo);

			// A girl with no state gets the unknown silhouette panel; a state not handled in the
			// switch leaves the panel visibility as it was.
			if (myGirlInfo.HasState)
			{
				switch ((MyGirlInfo.Types.EnumGirlState)myGirlInfo.State)
				{
					case MyGirlInfo.Types.EnumGirlState.ENABLED:
					{
						openGirlInfo.SetActive(true);
						lockGirlInfo.SetActive(false);
						unknownGirlInfo.SetActive(false);

						openGirlAgeLabel.text = GameData.Instance.GetContentText(girlMasterInfo.Age) + GameData.Instance.GetGameText("age");
						openGirlJobLabel.text = GameData.Instance.GetContentText(girlMasterInfo.Occupation);

						switch ((EnumEmotion)myGirlInfo.Emotion)
						{
							case EnumEmotion.EMOTION_NORMAL :		openGirlEmotionLabel.text = GameData.Instance.GetGameText("emotion_normal"); break;
							case EnumEmotion.EMOTION_HAPPY :		openGirlEmotionLabel.text = GameData.Instance.GetGameText("emotion_happy"); break;
							case EnumEmotion.EMOTION_ANNOYED :		openGirlEmotionLabel.text = GameData.Instance.GetGameText("emotion_peevish"); break;
							case EnumEmotion.EMOTION_BAD :		openGirlEmotionLabel.text = GameData.Instance.GetGameText("emotion_block"); break;
							default :		openGirlEmotionLabel.text = string.Empty; break;
						}

						openGirlEmotionButton.SetData(girlID);
						openGirlHeartGauge.SetFamiliarity(girlID, true);

						// The same color is set on all three bonus descriptions before their
						// SetData calls.
						openGirlBonusDesc.defaultColor = new Color(179.0f / 255.0f, 216.0f / 255.0f, 236.0f / 255.0f, 1.0f);
						openGirlBonusDesc.SetData(girlID);
						if (girlMasterInfo.HasBiasIcon)
						{
							biasIcon.enabled = true;
							// The sprite name is built from the number, for example BiasIcon 5
							// gives "biasicon_5".
							biasIcon.spriteName = string.Format("biasicon_{0}", girlMasterInfo.BiasIcon);
						}
						if (girlMasterInfo.HasBiasName)
						{
							// The label colors come from BiasIcon, not BiasName.
							SetPerfNameColor(girlMasterInfo.BiasIcon);
							biasName.text = GameData.Instance.GetContentText(girlMasterInfo.BiasName);
						}
						if (IsShowing)
						{
							ShowPerfViewer(true);
						}
						float memoryProgress = GameData.Instance.GetGirlMemoryProgress(girlID);
						// Shown as 100 only at full progress; anything less rounds up but caps at
						// 99. For example, 0.994 gives Ceil(99.4) = 100, capped to 99, and 0.001
						// gives 1.
						int memoryProgressPercent = (memoryProgress >= 1f ? 100 : (int)Mathf.Min(Mathf.Ceil(memoryProgress * 100), 99));
						string achievementString = "(" + memoryProgressPercent.ToString() + "%)";
						achievementString = CommonFunction.MakeNGUIColorString(achievementString, new Color(230f / 255f, 190f / 255f, 230f / 255f, 1.0f));
						openGirlAchievementLabel.text = GameData.Instance.GetGameText("memory") + achievementString;
						openGirlAchievementSprite.enabled = GameData.Instance.IsGift(girlID);

						mainGirlCheckSprite.enabled = GameData.Instance.user.UserInfo.HasMainGirl && GameData.Instance.user.UserInfo.MainGirl == girlID;
						// The main-girl button shows only when the OPTION_MAINGRAIL bit of
						// OptionFlag is clear.
						mainGirlCheckButton.SetActive((GameData.Instance.user.UserInfo.OptionFlag&(long)EnumOption.OPTION_MAINGRAIL) == 0);

						// "N0" formats the coin amount with group separators and no decimals.
						rewardCoinLabel.text = myGirlInfo.NextCoin.ToString("N0");

						if (GameData.Instance.GetIsGirlLimitExpanded(girlID))
						{
							roomLabel.text = GameData.Instance.GetGameText("RoomOf");
						}
						else
						{
							roomLabel.text = GameData.Instance.GetGameText("FITTING_ROOM_Label_0");
						}

						// Exactly one of the three expansion buttons ends up active, in priority
						// order lock, max, enabled; all three were hidden at the top.
						if (!GameData.Instance.GetIsGirlLimitExpandedAvailable(girlID))
						{
							expansionLockButton.SetActive(true);
						}
						else if (GameData.Instance.GetIsGirlLimitExpandedMax(girlID))
						{
							expansionMaxButton.SetActive(true);
						}
						else
						{
							expansionEnabledButton.SetActive(true);
						}

						// Fills the countdowns at once instead of waiting up to a second for the
						// timer.
						UpdatePerSecond();
						break;
					}
					case MyGirlInfo.Types.EnumGirlState.LOCKED_CASH:
					case MyGirlInfo.Types.EnumGirlState.LOCKED_MISSION:
					{
						openGirlInfo.SetActive(false);
						lockGirlInfo.SetActive(true);
						unknownGirlInfo.SetActive(false);

						if (lockedGirl != null)
						{
							GameObject.Destroy(lockedGirl.gameObject);
							lockedGirl = null;
						}

						// The model is built in a coroutine owned by ResourceManager, so stopping
						// SetInfoWindow does not stop the build; the callback therefore destroys
						// any model already stored before keeping the new one.
						yield return ResourceManager.Instance.StartCoroutine(
							UIGirl.IMakeUIGirl(
								girlID, 
								GameData.Instance.GetMyGirlInfo(girlID),
								null,
								lockGirlPanel.transform,
								false,
								false,
								delegate(UIGirl _uiGirl) {
									if (lockedGirl != null)
									{
										GameObject.Destroy(lockedGirl.gameObject);
										lockedGirl = null;
									}
									lockedGirl = _uiGirl;
									if (lockedGirl)
									{
										lockedGirl.SetFaceByGirlInfo();
										lockedGirl.SetTransformCenter(1.0f, 1.0f);
										lockedGirl.transform.localPosition = new Vector3(lockedGirl.transform.localPosition.x, lockedGirl.transform.localPosition.y - 110, 0);
										lockedGirl.SetScrollViewHeight(200);
										lockedGirl.SetDepth(lockGirlPanel.depth);
									}
								}
							)
						);

						lockGirlAgeLabel.text = GameData.Instance.GetContentText(girlMasterInfo.Age) + GameData.Instance.GetGameText("age");
						lockGirlJobLabel.text = GameData.Instance.GetContentText(girlMasterInfo.Occupation);
						lockGirlBonusDesc.defaultColor = new Color(179.0f / 255.0f, 216.0f / 255.0f, 236.0f / 255.0f, 1.0f);
						lockGirlBonusDesc.SetData(girlID);

						// LOCKED_CASH shows the lock sprite and the unlock condition;
						// LOCKED_MISSION shows the unlock notice and the race button instead.
						if (myGirlInfo.State == (int)MyGirlInfo.Types.EnumGirlState.LOCKED_CASH)
						{
							lockGirllockSprite.enabled = true;
							lockGirlUnlockSprite.enabled = false;
							lockConditionLabel.enabled = true;
							lockGirlUnlockNoticeObject.SetActive(false);
							lockGirlUnlockRaceButton.SetActive(false);
							lockGirlUnlockCondition.gameObject.SetActive(true);
							lockGirlUnlockCondition.SetData(girlID, (int)S_GirlUnlockType.Types.EnumGirlUnlockType.GIRL_ENABLE_ITEM_ID);	// 경품 뽑기에서 효과 종류는 S_GirlUnlockType.Types.EnumGirlUnlockType.GIRL_ENABLE_ITEM_ID로 고정입니다.
						}
						else if (myGirlInfo.State == (int)MyGirlInfo.Types.EnumGirlState.LOCKED_MISSION)
						{
							lockGirllockSprite.enabled = false;
							lockGirlUnlockSprite.enabled = true;
							lockConditionLabel.enabled = false;
							lockGirlUnlockNoticeObject.SetActive(true);
							lockGirlUnlockRaceButton.SetActive(true);
							lockGirlUnlockCondition.gameObject.SetActive(false);
						}
						break;
					}
				}
			}
			else
			{
				openGirlInfo.SetActive(false);
				lockGirlInfo.SetActive(false);
				unknownGirlInfo.SetActive(true);

				if (unknownGirl != null)
				{
					GameObject.Destroy(unknownGirl.gameObject);
					unknownGirl = null;
				}

				yield return ResourceManager.Instance.StartCoroutine(
					UIGirl.IMakeUIGirl(
						girlID,
						GameData.Instance.GetMyGirlInfo(girlID),
						null,
						unknownGirlPanel.transform,
						false,
						true,
						delegate(UIGirl _uiGirl) {
							if (unknownGirl != null)
							{
								GameObject.Destroy(unknownGirl.gameObject);
								unknownGirl = null;
							}
							unknownGirl = _uiGirl;
							if (unknownGirl)
							{
								unknownGirl.SetFaceByGirlInfo();
								unknownGirl.SetTransformCenter(1.0f, 1.0f);
								unknownGirl.transform.localPosition = new Vector3(unknownGirl.transform.localPosition.x, unknownGirl.transform.localPosition.y - 40, 0);
								unknownGirl.SetSilhouette(true);
								unknownGirl.SetScrollViewHeight(500);
								unknownGirl.SetDepth(unknownGirlPanel.depth);
							}
						}
					)
				);
				// The labels are filled only if the silhouette model was created.
				if (unknownGirl)
				{
					unknownGirlAgeLabel.text = GameData.Instance.GetContentText(girlMasterInfo.Age) + GameData.Instance.GetGameText("age");
					unknownGirlJobLabel.text = GameData.Instance.GetContentText(girlMasterInfo.Occupation);
					unlockHintLabel.text = GameData.Instance.GetContentText("girlUnlockHint_" + girlID.ToString());
					unknownGirlBonusDesc.defaultColor = new Color(179.0f / 255.0f, 216.0f / 255.0f, 236.0f / 255.0f, 1.0f);
					unknownGirlBonusDesc.SetData(girlID);
				}
			}

			// Set girl emotion combo box
			EnumEmotion currentEmotion = (EnumEmotion)GameData.Instance.GetMyGirlInfo(girlID).Emotion;

			// The indices follow the girlEmotionArray order set in GUIInit; any other emotion
			// leaves the previous index in place.
			switch (currentEmotion)
			{
				case EnumEmotion.EMOTION_NORMAL :		girlEmotionComboBox.SelectedItemIndex = 0; break;
				case EnumEmotion.EMOTION_HAPPY :		girlEmotionComboBox.SelectedItemIndex = 1; break;
				case EnumEmotion.EMOTION_ANNOYED :		girlEmotionComboBox.SelectedItemIndex = 2; break;
				case EnumEmotion.EMOTION_BAD :		girlEmotionComboBox.SelectedItemIndex = 3; break;
			}
		}
	}

	/// <summary>
	/// Turns a bias number into the set of name labels to highlight: for example, bias 3 highlights
	/// labels 0 and 1, and bias 6 highlights 2 and 3. Any number outside 1 to 9 highlights none, so
	/// all four labels turn white.
	/// </summary>
	private void SetPerfNameColor(int bias)
	{
		List<int> choices = new List<int>();
		switch (bias)
		{
			case 1:
				choices.Add(1);
				break;
			case 2:
				choices.Add(0);
				break;
			case 3:
				choices.Add(0);
				choices.Add(1);
				break;
			case 4:
				choices.Add(3);
				break;
			case 5:
				choices.Add(2);
				break;
			case 6:
				choices.Add(2);
				choices.Add(3);
				break;
			case 7:
				choices.Add(1);
				choices.Add(3);
				break;
			case 8:
				choices.Add(0);
				choices.Add(2);
				break;
			case 9:
				// Case 9 reads the selected girl's attribute biases: if bias 0 is below bias 2,
				// labels 0 and 3 are highlighted, otherwise labels 1 and 2.
				S_GirlInfo girlmasterinfo = GameData.Instance.GetSGirlInfo(selectedCell.GetGirlID());
				S_GirlAttrType girlattr = GameData.Instance.GetGirlAttr(girlmasterinfo.AttrBias);
				if (girlattr.GetAttrBias(0) < girlattr.GetAttrBias(2))
				{
					choices.Add(0);
					choices.Add(3);
				}
				else
				{
					choices.Add(1);
					choices.Add(2);
				}
				break;
		}

		for (int i = 0; i < 4; ++i)
		{
			bool aim = false;
			foreach (int idx in choices)
			{
				if (idx == i)
				{
					aim = true;
				}
			}
			// A label is highlighted if its index is in the choices; every other label is reset to
			// white, so no color is left over from the previous girl.
			names[i].color = aim ? new Color(230f/255f, 91f/255f, 230f/255f) : Color.white;
		}

		choices.Clear();
	}

	private void ShowPerfViewer(bool bShow)
	{
		if (bShow)
		{
			if (selectedCell != null)
			{
				IsShowing = true;
				// The button's flip also serves as the toggle state that OnClickPerfViwer reads.
				perfButton.flip = UIBasicSprite.Flip.Horizontally;
				perfViewer.gameObject.SetActive(true);

				CarAttributes bonus = null;
				int girlID = selectedCell.GetGirlID();
				MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
				bool isLimitExpanded = GameData.Instance.GetIsGirlLimitExpanded(girlID);
				int nFamiliaryLevel = GameData.Instance.GetFamiliarityLevel(girlID);
				// Below familiarity level 2 without an expanded limit, the bonus comes from the
				// fixed GetPassengerBonus(girlID, 2, 1) call; otherwise it uses the player's
				// current car.
				if (nFamiliaryLevel < 2 && !isLimitExpanded)
				{
					/*for default of view*/
					bonus = GameData.Instance.GetPassengerBonus(girlID, 2, 1);
				}
				else
				{
					bonus = GameData.Instance.GetPassengerBonus(girlID, GameData.Instance.user.UserInfo.Currentcar);
				}
				perfViewer.SetData(bonus);
				// The format "+#;-#;" puts a plus sign before positive totals and keeps the minus
				// sign on negative ones; the empty zero section falls back to the first, so zero
				// shows as "+".
				totalPerfLabel.text = CommonFunction.CalculatePerformance(bonus).ToString("+#;-#;");
			}
		}
		else
		{
			IsShowing = false;
			perfButton.flip = UIBasicSprite.Flip.Nothing;
			// Hiding works even with no selection, while showing needs a selected cell.
			perfViewer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns -1 when no page is centered.
	/// </summary>
	private int GetCurrentPageIndex()
	{
		if (currentPageCell != null)
			return cellList.IndexOf(currentPageCell);

		return -1;
	}

	/// <summary>
	/// Finds the first page holding the girl, optionally scrolls to it without animation, and
	/// passes the tap to that page; an ID on no page does nothing.
	/// </summary>
	private void SetGirlCell(int girlID, bool goToPage = true)
	{
		foreach(GirlMainPageCell pageCell in cellList)
		{
			GirlMainCell cell = pageCell.GetGirlMainCell(girlID);
			if (cell != null)
			{
				if (goToPage)
				{
					GoToPage(cellList.IndexOf(pageCell), false);
				}
				pageCell.OnClickCell(cell);
				return;
			}
		}
	}
	
	private void Update()
	{
		// Any touch, or any press of the left mouse button anywhere on screen, counts, not just a
		// press on a button.
		if (Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
			// Moves tutorial 2 from state 1 to 2, so it runs once, then points at the object named
			// "AchievementButton", whose handler releases the tutorial.
			if (GameData.Instance.tutorialState == 1 && GameData.Instance.tutorialStep == EnumCompletion.CS_TEXT_TUTORIAL_2) {
				GameData.Instance.tutorialState = 2;
				GameObject LocalObject = GameObject.Find("AchievementButton");
				TextTutorialManager.GetInstance().ReleaseTutorial();
				TextTutorialManager.GetInstance().SetButton(LocalObject);
				TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_Memory_Title_2"), GameData.Instance.GetContentText("Tutorial_Memory_Context_2"), GameData.Instance.GetContentText("Tutorial_Memory_Action_2"), new Vector3(320, 0, 0));
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), LocalObject.transform.localPosition);
				TextTutorialManager.GetInstance().PlayTutorial(1f);
			}
		}
	}

	private void UpdatePerSecond()
	{
		// Both countdown checks use selectedCell and widgets on the open panel, so they run only
		// while that panel is active.
		if(selectedCell != null && openGirlInfo.activeSelf)
		{
			DateCooltimeCheck();
			RewardCooltimeCheck();
		}
	}

	private void RewardCooltimeCheck()
	{
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(selectedCell.GetGirlID());

		if(myGirlInfo != null)
		{
			// Seconds left measured against server time, clamped so a past time counts as 0.
			double cooltime = myGirlInfo.NextFamiliarityTime - Session.Instance.GetServerTime();
			cooltime = (cooltime < 0) ? 0 : cooltime;

			if (cooltime > 0)
			{
				// For example, 3725 seconds gives hour 1, min (3725 - 3600) / 60 = 2 and sec 5,
				// shown as "1:02:05".
				int hour = (int)(cooltime / 3600);
				int min = (int)((cooltime - 3600 * hour) / 60);
				int sec = (int)(cooltime - 3600 * hour - 60 * min);

				rewardTimeLabel.text = hour.ToString() + ":" + min.ToString("00") + ":" + sec.ToString("00");

				// Objects are toggled only when their state differs from the target state.
				if (!rewardCooltimeObject.activeSelf)
				{
					rewardCooltimeObject.SetActive(true);
				}
				if (rewardButton.activeSelf)
				{
					rewardButton.SetActive(false);
				}
			}
			else
			{
				if (rewardCooltimeObject.activeSelf)
				{
					rewardCooltimeObject.SetActive(false);
				}
				if (!rewardButton.activeSelf)
				{
					rewardButton.SetActive(true);
				}

				// The lock sprite follows the same annoyed-or-bad rule that makes OnClickReward
				// show an alert instead of sending the request.
				rewardLockSprite.enabled = (myGirlInfo.Emotion == (int)EnumEmotion.EMOTION_ANNOYED || myGirlInfo.Emotion == (int)EnumEmotion.EMOTION_BAD);
			}
		}
	}

	private void DateCooltimeCheck()
	{
		double cooltime = GameData.Instance.GetMyGirlInfo(selectedCell.GetGirlID()).DateCoolTime - Session.Instance.GetServerTime();
		
		// With bDebug set, the date start button shows whatever the cooltime.
		if (cooltime > 0 && !GameData.Instance.bDebug)
		{
			if(dateStartButton.activeSelf)
			{
				dateStartButton.SetActive(false);
			}
			if(!dateCooltimeObject.activeSelf)
			{
				dateCooltimeObject.SetActive(true);
			}

			int hour = (int)(cooltime / 3600);
			int min = (int)((cooltime - 3600 * hour) / 60);
			int sec = (int)(cooltime - 3600 * hour - 60 * min);

			dateCooltimeLabel.text = hour.ToString() + ":" + min.ToString("00") + ":" + sec.ToString("00");
		}
		else
		{
			if (!dateStartButton.activeSelf)
			{
				dateStartButton.SetActive(true);
			}
			if (dateCooltimeObject.activeSelf)
			{
				dateCooltimeObject.SetActive(false);
			}
		}
	}

	private void Start()
	{
		// Builds the combo box before any SetInfoWindow run writes its SelectedItemIndex.
		GUIInit();
	}

	private GUIStyle listStyle = new GUIStyle();
	private GUIContent[] girlEmotionArray;
	private ComboBox girlEmotionComboBox;
	private void GUIInit()
	{
		// The order here defines the indices SetInfoWindow uses: 0 Normal, 1 Happy, 2 Peevish, 3
		// Block.
		girlEmotionArray = new GUIContent[4];
		girlEmotionArray[0] = new GUIContent("Normal");
		girlEmotionArray[1] = new GUIContent("Happy");
		girlEmotionArray[2] = new GUIContent("Peevish");
		girlEmotionArray[3] = new GUIContent("Block");

		listStyle.normal.textColor = Color.white;
		Texture2D AverageColorTex2 = new Texture2D(2,2);
		listStyle.hover.background = listStyle.onHover.background = AverageColorTex2;
		listStyle.padding.left = listStyle.padding.right = listStyle.padding.top = listStyle.padding.bottom = 4;

		girlEmotionComboBox = new ComboBox(CommonFunction.MakeGUIRect(330, 370, 140, 20), girlEmotionArray[0], girlEmotionArray, "button", "box", listStyle);
	}

	// NGUI callback
	private void OnClickBack()
	{
		UXAudio.OnBack();
        MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}
	
	/// <summary>
	/// Public so that cells can report taps. Choosing the same cell again does not restart the info
	/// window, and a null cell leaves lastSelectedGirlID unchanged.
	/// </summary>
	public void OnClickGirlMainCell(GirlMainCell cell)
	{
		if (cell != selectedCell)
		{
			selectedCell = cell;
			if (cell == null)
			{
				StopCoroutine("SetInfoWindow");
				StartCoroutine("SetInfoWindow");
			}
			else
			{
				lastSelectedGirlID = cell.GetGirlID();

				StopCoroutine("SetInfoWindow");
				StartCoroutine("SetInfoWindow");
			}
		}
		// A tap during step 2 of the one-night or change-dress tutorial moves it to state 3, sets
		// is_CheckTutorial so SetData stops pointing at the cell, and points at the next button.
		if (GameData.Instance.tutorialStep == EnumCompletion.CS_TEXT_TUTORIAL_ONENIGHT && GameData.Instance.tutorialState == 2)
		{
			GameData.Instance.tutorialState = 3;
			is_CheckTutorial = true;
			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameObject LocalObject = GameObject.Find("DateStartButton_T");
			TextTutorialManager.GetInstance().SetButton(LocalObject);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_OneNight_Title_2"), GameData.Instance.GetContentText("Tutorial_OneNight_Context_2"), GameData.Instance.GetContentText("Tutorial_OneNight_Action_2"), new Vector3(0, 0, 0));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), LocalObject.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(1f);
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS && GameData.Instance.tutorialState == 2)
		{
			GameData.Instance.tutorialState = 3;
			is_CheckTutorial = true;
			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameObject LocalObject = GameObject.Find("FittingRoomButton");
			TextTutorialManager.GetInstance().SetButton(LocalObject);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ChangeDress_Title_2"), GameData.Instance.GetContentText("Tutorial_ChangeDress_Context_2"), GameData.Instance.GetContentText("Tutorial_ChangeDress_Action_2"), new Vector3(0, 0, 0));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), LocalObject.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(1f);
		}
	}

	private void OnClickLeft()
	{
		int currentPageIndex = cellList.IndexOf(currentPageCell);

		if (currentPageIndex > 0)
		{
			// Animated scroll; the page change then arrives through onCenter.
			GirlMainPageCell prevPage = cellList[currentPageIndex - 1];

			centerOnChild.CenterOn(prevPage.transform, true);
		}
	}

	private void OnClickRight()
	{
		// The right arrow is hidden at once; SetPage sets its visibility again when the new page
		// becomes current.
		rightButton.SetActive(false);
		int currentPageIndex = cellList.IndexOf(currentPageCell);

		if (currentPageIndex > -1 && currentPageIndex < cellList.Count - 1)
		{
			GirlMainPageCell nextPage = cellList[currentPageIndex + 1];

			centerOnChild.CenterOn(nextPage.transform, true);
		}
	}

	private void OnClickFittingRoom()
	{
		if (GameData.Instance.tutorialStep == EnumCompletion.CS_TEXT_TUTORIAL_CHANGEDRESS && GameData.Instance.tutorialState == 3)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}
		UXAudio.OnTouchSelect();
		if (selectedCell != null)
		{
			// The girl ID is stored in GameData before the scene change.
			GameData.Instance.fittingRoomGirlID = selectedCell.GetGirlID();
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.FITTING_ROOM, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
		}
	}

	private void OnClickUnknownDetail()
	{
		if (selectedCell != null)
		{
			PopupManager.GetInstance().AddUnknownGirlPopup(selectedCell.GetGirlID());
		}
	}

	private void OnClickLockGirlDetail()
	{
		if (selectedCell != null)
		{
			PopupManager.GetInstance().AddUnknownGirlPopup(selectedCell.GetGirlID());
		}
	}

	private void OnClickDateStart()
	{
		UXAudio.OnTouchSelect();
		if (selectedCell != null)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.dateGirlID = selectedCell.GetGirlID();
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.DATE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
		}
	}

	private void OnClickUnlockRace()
	{
		if (selectedCell != null)
		{
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(selectedCell.GetGirlID());
			// Only mission-locked girls lead to the race map.
			if (myGirlInfo.HasState && myGirlInfo.State == (int)MyGirlInfo.Types.EnumGirlState.LOCKED_MISSION)
			{
				MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.BATTLE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
				// The girl ID is stored after the transition request.
				GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap = selectedCell.GetGirlID();
			}
		}
	}

	private void OnPressMainGirl()
	{
		// The check sprite marks the current main girl, so pressing again on her sends nothing.
		if (selectedCell != null && !mainGirlCheckSprite.enabled)
		{
			int girlID = selectedCell.GetGirlID();
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);

			MsgSetMainGirlReq _msg = MsgSetMainGirlReq.CreateBuilder().SetGirlInfo(myGirlInfo).Build();
			Session.Instance.Connection.Send(_msg);
			// Shows a network loading dialog with 10 and a timeout callback; OnUserdataChange ends
			// it when the data comes back.
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, ()=>GameData.Instance.NetworkTimeout(false));
		}
	}

	private void OnClickAchievement()
	{
		if (selectedCell != null)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			PopupManager.GetInstance().AddMemoryPopup(selectedCell.GetGirlID());
		}
	}

	private void OnClickAchievementGift()
	{
		PopupManager.GetInstance().AddSimpleNotice("AchievementGift", 1f);
	}
	
	private void OnClickDateCooltime()
	{
		if (selectedCell != null)
		{
			PopupManager.GetInstance().AddDateCooltimePopup(selectedCell.GetGirlID());
		}
	}

	private void OnClickReward()
	{
		if (selectedCell != null && openGirlInfo.activeSelf)
		{
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(selectedCell.GetGirlID());

			if (myGirlInfo != null)
			{
				// Annoyed or bad girls get an alert popup instead of the collect request.
				if (myGirlInfo.Emotion != (int)EnumEmotion.EMOTION_ANNOYED && myGirlInfo.Emotion != (int)EnumEmotion.EMOTION_BAD)
				{
					MsgCollectFamiliarityReq _msg = MsgCollectFamiliarityReq.CreateBuilder().SetGirlInfo(myGirlInfo).Build();
					Session.Instance.Connection.Send(_msg);
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, ()=>GameData.Instance.NetworkTimeout(false));
				}
				else
				{
					PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("popup_girlreward_collect"), GameData.Instance.GetGameText("popup_common_ok"));
				}
			}
		}
	}


	private void OnClickGirlExpansion()
	{
		if (selectedCell != null)
		{
			int girlID = selectedCell.GetGirlID();
			PopupManager.GetInstance().AddGirlLimitExpansionPopup(girlID);
		}
	}

	private void OnClickGirlExpansionLock()
	{
		PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("prepare_for_update"), 1.5f);
	}

	private void OnClickGirlExpansionMax()
	{
		PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("girl_expansion_max_alert"), 1.5f);
	}

	public void OnChangeScrollPage(GameObject pageObject)
	{
		if (pageObject != null)
		{
			// The centered object must carry a GirlMainPageCell; if it has none, SetPage receives
			// null and ignores it.
			SetPage(pageObject.GetComponent<GirlMainPageCell>());
		}
	}

	private void OnClickPerfViwer()
	{
		// The button's flip state decides the toggle: Nothing means closed.
		if (perfButton.flip == UIBasicSprite.Flip.Nothing)
		{
			ShowPerfViewer(true);
		}
		else
		{
			ShowPerfViewer(false);
		}
	}

	private IEnumerator IShowLevelupEffect()
	{
		while (GameData.Instance.levelupStack.Count > 0)
		{
			// Pops the newest entry and then clears the stack, so one popup shows per pass; the
			// loop repeats only if more entries are pushed during the 5-second wait.
			LevelUpInfo levelUpInfo = GameData.Instance.levelupStack.Pop();

			PopupManager.GetInstance().AddLevelUpPopup(levelUpInfo.Level, levelUpInfo.FuelMax, levelUpInfo.Cash);
			GameData.Instance.levelupStack.Clear();

			// wait for self closing
			yield return new WaitForSeconds(5f);
		}
	}
}
