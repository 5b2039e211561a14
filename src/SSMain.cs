/*
 * Runs the main lobby screen as a sub-scene. Enter subscribes to game events and builds the main
 * girl, her info panel, the quest rows and the button lock states; Exit unsubscribes in the same
 * pairs and destroys those dynamic objects. When the transition ends, OnFinishSceneTransition runs
 * the first pending tutorial in a fixed order; if none is pending, it runs the notice, attendance
 * and greeting popups, and every path ends with quest popups. Each frame Update polls server-time
 * countdowns for the date cooldown, the familiarity reward and the spot sale, and sends a notify
 * request at most every two minutes. Click handlers check lock sprites and the shared
 * tutorialStep/tutorialState before they open popups or move to other sub-scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("UI/SubScene/SSMain")]
public class SSMain : SubScene
{
	/// <summary>
	/// States of the familiarity reward button, chosen by RewardCheck. NONE is only the starting
	/// value, and SetRewardState has no case for it, so the widgets keep their scene setup until
	/// the first real state is applied.
	/// </summary>
	private enum REWARD_STATE
	{
		NONE,
		COOLTIME,
		PEEVISH,
		READY_TO_GET,
	};

	/// <summary>
	/// Coroutine factory that IEventPopupCheck runs and waits on before it shows its own popups;
	/// NoticeChecker and ShopChecker have this shape.
	/// </summary>
	public delegate IEnumerator EventCheckCallback();

	[SerializeField]
	private UILabel spotLeftTimeLabel;
	[SerializeField]
	private GameObject spotSaleButton;
	/// <summary>
	/// Created from a prefab the first time UpdateEventBuffIcons runs and reused after that;
	/// OnClickMainUIActive tweens it, so Enter must have run first.
	/// </summary>
	private EventBuffIconArrayRoot eventBuffIconArrayRoot;

	[SerializeField]
	private GameObject promotionButton;

	[SerializeField]
	private UIWidget googlePlayButtonsContainer;

	[SerializeField]
	private UISprite achievementGiftSprite;

	[SerializeField]
	private GameObject dailyQuestButton;
	[SerializeField]
	private UISprite dailyQuestNewButton;
	[SerializeField]
	private UISprite dailyQuestCompleteButton;

	[SerializeField]
	private GameObject mainGirlObject;
	[SerializeField]
	private GameObject girlInfoObject;
	[SerializeField]
	private UIPanel girlInfoPanel;

	public GameObject bottomBar;
	
	public UITexture girlFace1Texture;
	public UITexture girlFace2Texture;
	[SerializeField]
	private UISprite achieveBoxSprite;
	[SerializeField]
	private UISprite mailNewSprite;
	[SerializeField]
	private UISprite friendNewSprite;
	[SerializeField]
	private UISprite storeNewSprite;
	[SerializeField]
	private UISprite nitroNewSprite;
	[SerializeField]
	private UISprite myCarNewSprite;
	[SerializeField]
	private UISprite partsNewSprite;
	[SerializeField]
	private UISprite itemNewSprite;
	[SerializeField]
	private UISprite tourNewSprite;
	[SerializeField]
	private GameObject infoButton;
	[SerializeField]
	private UISprite infoButtonArrowSprite;
	[SerializeField]
	private GameObject newMailObject;
	[SerializeField]
	private UILabel newMailLabel;
	[SerializeField]
	private GameObject newFriendObject;
	[SerializeField]
	private UILabel newFriendLabel;
	[SerializeField]
	private GameObject newTourObject;
	[SerializeField]
	private UILabel newTourLabel;

	[SerializeField]
	private GameObject dateButton;
	[SerializeField]
	private GameObject leftBar;
	[SerializeField]
	private GameObject rightBar;

	[SerializeField]
	private CustomButton vsRaceButton;
	[SerializeField]
	private CustomButton eventRaceButton;
	[SerializeField]
	private UISprite eventRaceNewSprite;
	[SerializeField]
	private UISprite eventRaceRewardSprite;

	[SerializeField]
	private UIScrollView scrollView;
	/// <summary>
	/// One entry per quest row built by SetGirlQuestView; DestroyGirlQuestCellList destroys the
	/// objects and empties the list before each rebuild.
	/// </summary>
	private List<MainGirlQuestCell> girlQuestCellList = new List<MainGirlQuestCell>();

	[SerializeField]
	private EmotionButton gInfoEmotionButton;
	[SerializeField]
	private HeartGauge gInfoHeartGauge;
	[SerializeField]
	private UILabel gInfoNameLabel;
	[SerializeField]
	private UILabel gInfoAgeLabel;
	[SerializeField]
	private UILabel gInfoJobLabel;
	[SerializeField]
	private GameObject questWindow;
	[SerializeField]
	private GameObject questCompleteObject;
	[SerializeField]
	private UILabel gInfoQuestTitleLabel;
	[SerializeField]
	private UILabel gInfoQuestTextLabel;
	[SerializeField]
	private UILabel gInfoQuestProgressCurrentLabel;
	[SerializeField]
	private UILabel gInfoQuestProgressMaxLabel;
	[SerializeField]
	private UISprite expSprite;
	[SerializeField]
	private UISprite creditSprite;
	[SerializeField]
	private UISprite goldSprite;
	[SerializeField]
	private UILabel expLabel;
	[SerializeField]
	private UILabel creditLabel;
	[SerializeField]
	private UILabel goldLabel;
	/// <summary>
	/// Layout inputs for SetReward: the x where the first reward label sits, the gap between a
	/// reward's icon and its label, and the gap between two rewards.
	/// </summary>
	[SerializeField]
	private int rightSideXPos;
	[SerializeField]
	private int iconLabelGapWidth;
	[SerializeField]
	private int rewardGapWidth;
	[SerializeField]
	private GameObject dateWindow;
	[SerializeField]
	private GameObject gInfoDateBubbleObject;
	[SerializeField]
	private UITexture gInfoDateGirlFaceTexture;
	[SerializeField]
	private UILabel gInfoDateBubbleLabel;
	[SerializeField]
	private UILabel gInfoAchievementLabel;
	[SerializeField]
	private UISprite gInfoAchievementSprite;
	[SerializeField]
	private GameObject dateStartButton;
	[SerializeField]
	private GameObject dateCooltimeObject;
	[SerializeField]
	private UILabel dateCooltimeLabel;
	[SerializeField]
	private UILabel gInfoRoomLabel;
	[SerializeField]
	private GameObject mainUIActiveButton;
	public UISprite mainUIActiveButtonSprite;
	[SerializeField]
	private GameObject gInfoRewardCredit;
	[SerializeField]
	private GameObject gInfoRewardCooltime;
	[SerializeField]
	private UILabel gInfoRewardCreditLabel;
	[SerializeField]
	private UILabel gInfoRewardCooltimeLabel;
	[SerializeField]
	private ForwardTouch forwardTouch;
	[SerializeField]
	private GameObject featuredButton;
	[SerializeField]
	private GameObject worldRaceButton;

	[SerializeField]
	private GameObject touchObject;
	/// <summary>
	/// Calls SetActive only when the requested state differs from the current one.
	/// </summary>
	public void SetActiveTouch(bool isActive)
	{
		if(isActive != touchObject.activeSelf)
			touchObject.SetActive(isActive);
	}

	[SerializeField]
	private UISprite mailLockSprite;
	[SerializeField]
	private UISprite friendLockSprite;
	[SerializeField]
	private UISprite collectionLockSprite;
	[SerializeField]
	private UISprite partsLockSprite;
	[SerializeField]
	private UISprite itemLockSprite;
	[SerializeField]
	private UISprite dateLockSprite;
	[SerializeField]
	private UISprite eventRaceLockSprite;
	[SerializeField]
	private UISprite vsRaceLockSprite;

	/// <summary>
	/// Spawned through SetMainGirl's callback under mainGirlObject and destroyed by
	/// DestroyDynamicObject; creation is asynchronous, so many handlers test it for null.
	/// </summary>
	private UIGirl mainGirl;
	/// <summary>
	/// Depths saved when the girl-click tutorial lifts the girl and the currency panel above the
	/// tutorial layer; OnClickMainGirl restores both.
	/// </summary>
	private int oldGirlPanelDepth = 0;
	private int oldfuelCreditGoldPanelDepth = 0;
	/// <summary>
	/// The girl's scroll view, captured for the girl-click tutorial so that CheckScrollViewPos can
	/// read and clamp its drag position.
	/// </summary>
	private UIScrollView scrollViewGirl;
	int girlFaceID = -1;

	/// <summary>
	/// Mirrors whether the girl info panel is shown. SetGirlInfoWindowOpen and Enter write it; the
	/// back button, empty-space click and UI hide toggle read it.
	/// </summary>
	private bool isGirlInfoWindowOpen = true;

	/// <summary>
	/// Girl depth saved before a tutorial script raises her to 10000; the script's completion
	/// callback puts it back.
	/// </summary>
	private int mainGirlDepth = 0;

	/// <summary>
	/// The optional event effect spawned by InitSubScene, kept so a later init can destroy it
	/// first.
	/// </summary>
	private GameObject mainEventEffectObject = null;

	/// <summary>
	/// Waiter chosen by OnAttendRenewListener and passed to IEventPopupCheck.
	/// </summary>
	EventCheckCallback attendCheckCallback;

	/// <summary>
	/// The back button closes the info panel first; only when the panel is already closed does it
	/// ask to close the app.
	/// </summary>
	public override void OnClickAndroidBackButton()
	{
		if(isGirlInfoWindowOpen)
		{
			SetGirlInfoWindowOpen(false, true);
		}
		else
		{
			PopupManager.GetInstance().AddAppClosePopup();
		}
	}

	void Awake()
	{
		CarPerformanceLagerWindow.InitializePlayerPrefs();
	}

	/// <summary>
	/// The previous effect is destroyed first so that re-initialising does not stack two of them. A
	/// configured value above zero picks the prefab by suffix, e.g. 2 loads MainEventEffect2; 0 or
	/// less means no effect.
	/// </summary>
	public override IEnumerator InitSubScene()
	{
		if(mainEventEffectObject != null)
		{
			GameObject.Destroy(mainEventEffectObject);
			mainEventEffectObject = null;
		}

		int mainEventEffectIndex = (int)GameData.Instance.GetVConstNumber("mainEventEffect", 0);
		if(mainEventEffectIndex > 0)
		{
			UnityEngine.Object obj = ResourceManager.Instance.Load("Prefabs/UI/MainEventEffect/MainEventEffect" + mainEventEffectIndex, typeof(GameObject));
			if(obj != null)
			{
				mainEventEffectObject = GameObject.Instantiate(obj) as GameObject;
				// Parented to the bottom bar with unit scale and zero offset, so it moves with the
				// bar's hide and show tween.
				mainEventEffectObject.transform.parent = bottomBar.transform;
				mainEventEffectObject.transform.localScale = Vector3.one;
				mainEventEffectObject.transform.localPosition = Vector3.zero;
			}
		}

		yield return null;
	}

	public void PromotionButtonSetActive(bool isActive)
	{
		promotionButton.SetActive(isActive);
	}

	public void OnClickPromotionButton()
	{
		GameData.Instance.LaunchPromotionPage();
	}

	/// <summary>
	/// Sets up the screen on each entry. Each event subscription here is removed in Exit, which
	/// also cancels the DataUpdate repeat. A new subscription added here needs its removal in Exit,
	/// or the handler stays attached after the screen is left.
	/// </summary>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		// Raises the clipping panel's depth to 30000 so it sorts above the lobby panels.
		GameObject camerclip = GameObject.Find("Camera Clipping");
		if(camerclip != null)
		{
			UIPanel panel = camerclip.GetComponent<UIPanel>();
			if(panel != null)
			{
				panel.depth = 30000;
			}
		}

		TextTutorialManager.GetInstance().SetActiveTouch(true);
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		GameEvent.onMailBoxChange += OnMailBoxChange;
		GameEvent.onFriendChange += OnFriendChange;
		GameEvent.onTourNumChange += OnTourNumChange;
		GameEvent.Instance.onAttendRenewListener += OnAttendRenewListener;
		gInfoHeartGauge.Enter();
		UI3DMap.Instance.Show3DMap(false);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyleDefault();
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.SHOWROOM);
		MainsceneUIManager.GetInstance().ClearPrevSceneStack();
		MainScene3DObjects.Instance.myCarCamera.SetDistance(MainScene3DObjects.Instance.myCarCamera.zoomMax);
		// Starts with the info panel closed and no animation, which also puts the girl and the
		// camera in their closed poses.
		SetGirlInfoWindowOpen(false, false);
		infoButton.GetComponent<UIWidget>().alpha = 1.0f;
		PromotionButtonSetActive(GameData.Instance.IsAnalyticsPromotion());
		if(GameData.Instance == null || GameData.Instance.user == null)
		{
			Application.LoadLevel("Entry");
		}
		else
		{
			// Lock sprites, badges and quest rows all read user data, so they are set only in the
			// branch where a user is loaded.
			ButtonLockCheck();

			ScriptManager.Instance.callbackTarget = gameObject;
			GameData.Instance.OnNewItemChange();
			SetData();
			girlFaceID = -1;
			// DataUpdate repeats every 5 s from now until Exit cancels it.
			InvokeRepeating("DataUpdate", 0.0f, 5.0f);
		
			MyGirlInfo focusedGirlInfo = null;

			// The info button needs both a main girl and the date tutorial completion bit;
			// SetButtonLockDate applies the same two conditions.
			bool infoButtonHasMainGirl = (GameData.Instance.user.UserInfo.HasMainGirl == true);
			bool infoButtonTutorialLock = ((GameData.Instance.user.UserInfo.Completion & (long)EnumCompletion.MAINGIRL_DATE_MEMORY) != 0);
			infoButton.SetActive(infoButtonHasMainGirl && infoButtonTutorialLock);

			if(GameData.Instance.user.UserInfo.HasMainGirl)
			{
				// Waits until the girl is built before reading her info. She is then hidden, and
				// only the OnFinishSceneTransition branches that reactivate her show her again.
				yield return StartCoroutine(SetMainGirl(GameData.Instance.user.UserInfo.MainGirl));
				if(mainGirl != null)
				{
					mainGirl.gameObject.SetActive(false);
				}

				focusedGirlInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.user.UserInfo.MainGirl);
				// Formatted with group separators and no decimals, e.g. 12345 reads 12,345 under
				// an English culture.
				gInfoRewardCreditLabel.text = focusedGirlInfo.NextCoin.ToString("N0");

				if(GameData.Instance.mainGreetingOn)
				{
					isGirlInfoWindowOpen = false;
					SetGirlInfoWindowOpen(false, false);
				}
				else
				{
					isGirlInfoWindowOpen = false;
					SetGirlInfoWindowOpen(false, false);
				}
			}
			else
			{
				// No Main Girl
				girlFace1Texture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/20102", null) as Texture;
				girlFace1Texture.alpha = 1.0f;
			}

			SetGirlQuestView();
		}
		
		UpdateLeaderBoardScore();
		StartCoroutine("IShowLevelupEffect");

		// Setting notifiedTime two minutes in the past makes NotifyReqCheck send on the first
		// frame where Time.time is above zero. The sequence counter also restarts at 0.
		GameData.Instance.notifiedTime = -120f;
		GameData.Instance.notifyReqChecker = 0;

		UpdateEventBuffIcons();
		// A notification kept as a backup is replayed now that the lobby is showing.
		if(GameData.Instance.notifyListener.backupNotifyEvent != null)
		{
			GameData.Instance.notifyListener.Notify();
		}

		yield return null;
	}

	/// <summary>
	/// The icon root is created only once and reopened on every call.
	/// </summary>
	void UpdateEventBuffIcons()
	{
		if( eventBuffIconArrayRoot == null )
		{
			GameObject eventBuffIconArrayRootRes = ResourceManager.Instance.Load("Prefabs/UI/Main/EventBuffIconArrayRoot", null) as GameObject;
			GameObject iconRootObject = GameObject.Instantiate( eventBuffIconArrayRootRes ) as GameObject;
			iconRootObject.transform.parent = transform;
			iconRootObject.transform.localScale = Vector3.one;
			iconRootObject.transform.localPosition = Vector3.zero;
			eventBuffIconArrayRoot = iconRootObject.GetComponent<EventBuffIconArrayRoot>();
		}
		
		eventBuffIconArrayRoot.Open();
	}

	/// <summary>
	/// Sums every owned girl's familiarity and divides by 10, e.g. 35 + 60 gives 9. Also takes the
	/// highest performance over the user's cars and divides it by 4. Both use integer division, and
	/// the method returns at once when no user is loaded.
	/// </summary>
	void UpdateLeaderBoardScore()
	{
		if (GameData.Instance.user == null || !GameData.Instance.IsLoaded) return;

		int max_fml = 0;
		foreach (KeyValuePair<int, MyGirlInfo> girl in GameData.Instance.myGirls)
		{
			max_fml += girl.Value.Familiarity;
		}
		max_fml /= 10;

		int max_pwr = 0;
		foreach (CarInfo carInfo in GameData.Instance.user.Cars.CarInfoList)
		{
			int this_pwr = CommonFunction.CalculatePerformance( GameData.Instance.GetCarTotalAttribute(carInfo.Carid, -1, true, true, false, false, true, false) );
			if( max_pwr < this_pwr ) max_pwr = this_pwr;
		}
		max_pwr /= 4;
	}

	/// <summary>
	/// Each lock opens when its bit is set in the completion mask or in the system-open flags.
	/// Passing false snaps the lock state without animation; ButtonLockAnimationCheck replays the
	/// mail and friend unlocks with animation later.
	/// </summary>
	void ButtonLockCheck()
	{
		SetButtonLockMail(((GameData.Instance.user.UserInfo.Completion & (long)EnumCompletion.MAILBOX) != 0x00), false);
		SetButtonLockFriend(((GameData.Instance.user.UserInfo.Completion & (long)EnumCompletion.MAILBOX) != 0x00), false);
		SetButtonLockCollection(((GameData.Instance.user.UserInfo.Completion & (long)EnumCompletion.INTRCSUBSCENEPARTSINVEN) != 0x00), false);
		SetButtonLockParts(((GameData.Instance.user.UserInfo.Completion & (long)EnumCompletion.INTRCSUBSCENEPARTSINVEN) != 0x00), false);
		SetButtonLockItem(((GameData.Instance.user.UserInfo.Completion & (long)EnumCompletion.INTRCSHOWROOMAVATAR) != 0x00), false);
		SetButtonLockDate(((GameData.Instance.user.UserInfo.Completion & (long)EnumCompletion.MAINGIRL_DATE_MEMORY) != 0x00), false);

		// The vs-race button opens when either the battle-race flag or the main-battle-tutorial
		// flag is set.
		bool weekly_unlock = false;
		if((GameData.Instance.user.UserInfo.SystemOpenFlag & (long)SystemOpenFlag.BATTLE_RACE) != 0x00 || (GameData.Instance.user.UserInfo.SystemOpenFlag & (long)SystemOpenFlag.MAIN_BATTLE_TUTORIAL) != 0x00)
		{
			weekly_unlock = true;
		}
		SetButtonLockVsRace(weekly_unlock, false);
		
		bool eventrace_unlock = ((GameData.Instance.user.UserInfo.SystemOpenFlag & (long)SystemOpenFlag.EVENT_RACE) != 0x00);
		SetButtonLockEventRace(eventrace_unlock, false);
		
		// A DQUEST value of 1 or 2 shows the daily-quest button, and any other value hides it.
		// Both badges are cleared first, so at most one shows. A value of 2 lights the complete
		// badge. A value of 1 lights the new badge only when the race, date and parts-upgrade
		// counters sum to zero, e.g. 0+0+1 leaves both badges off.
		if(GameData.Instance.GetPropertyInt("DQUEST") != 1 && GameData.Instance.GetPropertyInt("DQUEST") != 2)
		{
			dailyQuestButton.SetActive(false);
		}
		else
		{
			dailyQuestCompleteButton.enabled = false;
			dailyQuestNewButton.enabled = false;

			if(GameData.Instance.GetPropertyInt("DQUEST") == 2)			// Completable
			{
				dailyQuestCompleteButton.enabled = true;
			}
			else if(GameData.Instance.GetPropertyInt("DQUEST_RACE") + GameData.Instance.GetPropertyInt("DQUEST_DATE") + GameData.Instance.GetPropertyInt("DQUEST_PARTSUP") == 0)		// Nothing done in the game
			{
				dailyQuestNewButton.enabled = true;
			}
		}
	}

	/// <summary>
	/// Consumes the one-shot unlock flags: each flag is cleared before its animated unlock plays,
	/// so a later call does not repeat it.
	/// </summary>
	void ButtonLockAnimationCheck()
	{
		if(GameData.Instance.btnOpenMail)
		{
			GameData.Instance.btnOpenMail = false;	
			SetButtonLockMail(true, true);
		}

		if(GameData.Instance.btnOpenFriend)
		{
			GameData.Instance.btnOpenFriend = false;
			SetButtonLockFriend(true, true);
		}
	}

	/// <summary>
	/// Pops the newest level-up entry, shows its popup and then clears the rest of the stack, so
	/// one popup appears per pass. The loop repeats only if new entries are pushed during the 5 s
	/// wait.
	/// </summary>
	IEnumerator IShowLevelupEffect()
	{
		while(GameData.Instance.levelupStack.Count > 0)
		{
			LevelUpInfo levelUpInfo = GameData.Instance.levelupStack.Pop();

			PopupManager.GetInstance().AddLevelUpPopup(levelUpInfo.Level, levelUpInfo.FuelMax, levelUpInfo.Cash);
			GameData.Instance.levelupStack.Clear();

			yield return new WaitForSeconds(5.0f);
		}
	}

	/// <summary>
	/// Plays at most one tutorial script, the first one whose condition matches in the chain, then
	/// waits until ScriptManager stops processing. Each branch raises ScriptManager, and the girl
	/// where she is used, to depth 10000 so the script draws above the lobby. The completion
	/// callback restores the saved depth and points the tutorial finger at the next button.
	/// </summary>
	IEnumerator TutorialGirlScript()
	{
		TextTutorialManager.GetInstance().ReleaseTutorial();
		
		// EnumCompletion.INTRCSUBSCENEMULTISHOPNPC/Main_Tutorial_Start
		if(!GameData.Instance.IsTutorialType(EnumCompletion.INTRCSUBSCENEMULTISHOPNPC) && !PlayerPrefs.HasKey("Main_Tutorial_Start"))
		{
			// The key is stored before the script plays, so the start script is not replayed on
			// later entries even while the completion bit is still unset.
			PlayerPrefs.SetInt("Main_Tutorial_Start", 1);

			ScriptManager.Instance.SetDepth(10000);
			TextTutorialManager.GetInstance().TutorialScriptPlay("Main_Tutorial_Start", 1, () => {
				ScriptManager.Instance.ResetDepth();
			} );
		}	// Date_Tutorial/EnumCompletion.MAINGIRL_DATE_MEMORY
		else if(!GameData.Instance.IsTutorialType(EnumCompletion.MAINGIRL_DATE_MEMORY) && GameData.Instance.CheckRaceState(1, 14, RaceInfo.Types.EnumRaceState.END))
		{
			// Reached once race 1-14 has ended and the date tutorial bit is unset. The girl is
			// shown and raised for the date script, and TutorialDateMemory then points at the date
			// button.
			if(mainGirl != null)
				mainGirl.gameObject.SetActive(true);

			MyGirlInfo mainGirlInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.user.UserInfo.MainGirl);
			// This branch keeps the depth in a local captured by the callback; the other branches
			// use the mainGirlDepth field.
			int girlDepthBackup = mainGirl.GetDepth();
			ScriptManager.Instance.SetDepth(10000);
			mainGirl.SetDepth(10000);
			TextTutorialManager.GetInstance().TutorialScriptPlay(mainGirl, mainGirlInfo.Girlid, "Date_Tutorial", 1, () => {
				ScriptManager.Instance.ResetDepth();
				TutorialDateMemory();
				mainGirl.SetDepth(girlDepthBackup);
			} );
		}	// Car_Upgrade_Tutorial_01/EnumCompletion.INTRCSHOWROOMBIDCARSHOP
		else if(TutorialData.GetIsTutorialCondition(EnumCompletion.INTRCSHOWROOMBIDCARSHOP, 0))
		{
			mainGirlDepth = mainGirl.GetDepth();
			ScriptManager.Instance.SetDepth(10000);
			mainGirl.SetDepth(10000);
			TextTutorialManager.GetInstance().TutorialScriptPlay("Car_Upgrade_Tutorial_01", 1, () => {
				if(mainGirl != null)
				{
					mainGirl.gameObject.SetActive(true);
					mainGirl.SetDepth(mainGirlDepth);
				}

				GameData.Instance.ShowButtonUnlockAnimation(EnumCompletion.INTRCSHOWROOMBIDCARSHOP);

				// tutorialStep/tutorialState tell click handlers such as OnClickCarListButton
				// which tutorial is active, so they can release it.
				GameData.Instance.tutorialStep = EnumCompletion.INTRCSHOWROOMBIDCARSHOP;
				GameData.Instance.tutorialState = 1;

				// Tutorial targets are found by scene object name, so the lookup depends on the
				// object keeping that name.
				GameObject myCarButton = GameObject.Find("MyCarButton");
				TextTutorialManager.GetInstance().SetButton(myCarButton);
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, myCarButton.transform.localPosition);
				TextTutorialManager.GetInstance().PlayTutorial(1.0f);
				ScriptManager.Instance.ResetDepth();
				ScriptManager.Instance.Reset( );	// Order must be with the tutorial.
			} );
		}	// Parts_Upgrade_Tutorial_01/EnumCompletion.INTRCSUBSCENEPARTSINVEN
		else if(!GameData.Instance.IsTutorialType(EnumCompletion.INTRCSUBSCENEPARTSINVEN) && GameData.Instance.CheckRaceState(2, 11, RaceInfo.Types.EnumRaceState.END))
		{
			// Parts tutorial: runs once race 2-11 has ended and the parts-inventory bit is unset.
			// OnClickPartsButton then swaps in the tutorial items.
			mainGirlDepth = mainGirl.GetDepth();
			ScriptManager.Instance.SetDepth(10000);
			mainGirl.SetDepth(10000);
			TextTutorialManager.GetInstance().TutorialScriptPlay("Parts_Upgrade_Tutorial_01", 1, () => {
				if(mainGirl != null)
				{
					mainGirl.gameObject.SetActive(true);
					mainGirl.SetDepth(mainGirlDepth);
				}

				GameData.Instance.ShowButtonUnlockAnimation(EnumCompletion.INTRCSUBSCENEPARTSINVEN);

				GameData.Instance.tutorialStep = EnumCompletion.INTRCSUBSCENEPARTSINVEN;
				GameData.Instance.tutorialState = 1;

				GameObject myCarButton = GameObject.Find("PartsButton");
				TextTutorialManager.GetInstance().SetButton(myCarButton);
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, myCarButton.transform.localPosition);
				TextTutorialManager.GetInstance().PlayTutorial(1.0f);
				ScriptManager.Instance.ResetDepth();
                ScriptManager.Instance.Reset( );	// Order must be with the tutorial.
			} );
		}	// Shop_Open_Tutorial_01/EnumCompletion.OPEN_SHOP
		else if(TutorialData.GetIsTutorialCondition(EnumCompletion.OPEN_SHOP, 0))
		{
			// The callback sets the step to OPEN_SHOP, which makes OnClickStoreButton open the
			// money tab of the store.
			mainGirlDepth = mainGirl.GetDepth();
			ScriptManager.Instance.SetDepth(10000);
			mainGirl.SetDepth(10000);
			TextTutorialManager.GetInstance().TutorialScriptPlay("Shop_Open_Tutorial_01", 1, () => {
				if(mainGirl != null)
				{
					mainGirl.gameObject.SetActive(true);
					mainGirl.SetDepth(mainGirlDepth);
				}

				GameData.Instance.tutorialStep = EnumCompletion.OPEN_SHOP;
				GameData.Instance.tutorialState = 1;

				GameObject storeButton = GameObject.Find("StoreButton");
				TextTutorialManager.GetInstance().SetButton(storeButton);
				TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_OpenStore_Title_1"), GameData.Instance.GetContentText("Tutorial_OpenStore_Context_1"), GameData.Instance.GetContentText("Tutorial_OpenStore_Action_1"), Vector3.zero);
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, storeButton.transform.localPosition);
				TextTutorialManager.GetInstance().PlayTutorial(0.0f);
				ScriptManager.Instance.ResetDepth();
				ScriptManager.Instance.Reset( );	// Order must be with the tutorial.
			} );
		}

		// Callers yield on this coroutine, so they resume only after the chosen script has
		// finished.
		while( ScriptManager.Instance.IsProcessing )
		{
			yield return null;
		}
	}


	/// <summary>
	/// The gift marker follows completed achievements. The spot sale button is hidden here only
	/// when the list is empty; SpotSaleCheck shows it while a sale runs.
	/// </summary>
	void SetButtonState()
	{
		achievementGiftSprite.enabled = false;
		if (GameData.Instance.HasCompleteAchievement())
		{
			achievementGiftSprite.enabled = true;
		}

		if(GameData.Instance.spotSaleInfo.Count < 1)
		{
			spotSaleButton.SetActive(false);
		}
	}

	/// <summary>
	/// Makes two passes over the event-race areas. The first lights the reward marker and returns
	/// as soon as it finds a claimable reward (Enable or EnableNew), either in an expired zone's
	/// reward list or in a ready zone's to-receive list. Only if none is found does the second pass
	/// light the new marker, for a ready zone with zero points. At most one marker ends up on.
	/// </summary>
	void UpdateEventRaceButtonInfo()
	{
		eventRaceRewardSprite.gameObject.SetActive(false);
		eventRaceNewSprite.gameObject.SetActive(false);

		S_BattleTable battleTable = SSEventRace.GetBattleTable();
		int battleAreaCount = battleTable.BattleAreaCount;

		for(int i = 0; i < battleAreaCount; ++i)
		{
			S_BattleArea battleArea = battleTable.GetBattleArea(i);
			if(battleArea.BattleType == (int)BATTLE_TYPE.BT_EVENT_RACE)
			{
				// The area id minus the EventRace code gives the zone lookup key.
				RaceZoneInfo zoneInfo = SSEventRace.GetEventRaceZoneInfo(battleArea.Id - (int)BattleTableIDErrorCode.EventRace);
				if(SSEventRace.IsExpiredEventRace(zoneInfo.ZoneId))
				{
					for(int k = 0; k < zoneInfo.RewardInfoCount; ++k)
					{
						RaceZoneReward zoneReward = zoneInfo.GetRewardInfo(k);
						int state = zoneReward.State;
						if(state == (int)EventRaceRewardState.Enable || state == (int)EventRaceRewardState.EnableNew)
						{
							eventRaceRewardSprite.gameObject.SetActive(true);
							return;
						}
					}
				}
				
				if(SSEventRace.IsReadyEventRace(zoneInfo.ZoneId))
				{
					for(int k = 0; k < zoneInfo.RewardToReceiveCount; ++k)
					{
						RaceZoneReward zoneReward = zoneInfo.GetRewardToReceive(k);
						int state = zoneReward.State;
						if(state == (int)EventRaceRewardState.Enable || state == (int)EventRaceRewardState.EnableNew)
						{
							eventRaceRewardSprite.gameObject.SetActive(true);
							return;
						}
					}
				}
			}
		}
		
		for(int i = 0; i < battleAreaCount; ++i)
		{
			S_BattleArea battleArea = battleTable.GetBattleArea(i);
			if(battleArea.BattleType == (int)BATTLE_TYPE.BT_EVENT_RACE)
			{
				RaceZoneInfo zoneInfo = SSEventRace.GetEventRaceZoneInfo(battleArea.Id - (int)BattleTableIDErrorCode.EventRace);
				if(SSEventRace.IsReadyEventRace(zoneInfo.ZoneId) && zoneInfo.CurrentPoint == 0)
				{
					eventRaceNewSprite.gameObject.SetActive(true);
					return;
				}
			}
		}
	}

	public void TutorialDateMemory()
	{
		GameData.Instance.ShowButtonUnlockAnimation(EnumCompletion.MAINGIRL_DATE_MEMORY);

		GameData.Instance.tutorialStep = EnumCompletion.MAINGIRL_DATE_MEMORY;
		GameData.Instance.tutorialState = 1;
		
		// Found by hierarchy path; the local variable shadows the dateButton field.
		GameObject dateButton = GameObject.Find( "BottomBar/DateButton");
		TextTutorialManager.GetInstance().SetButton(dateButton);
		TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, dateButton.transform.localPosition);
		TextTutorialManager.GetInstance().PlayTutorial( 1.0f );
	}

	/// <summary>
	/// Runs once the fade into the lobby ends. The else-if chain takes the first pending tutorial
	/// in a fixed priority order, starting with the race prompt after the shop closes, on devices
	/// that are not low-end. Reordering the branches changes which tutorial a player with several
	/// pending tutorials sees. Only when none applies do the notice, event popups and greeting run.
	/// The quest popup check, animated unlocks and announce filter follow on every path.
	/// </summary>
	public override IEnumerator OnFinishSceneTransition()
	{
		if(TutorialData.GetIsTutorialCondition(EnumCompletion.CLOSE_SHOP, 0) && !GameData.Instance.isLowDevice)
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.CLOSE_SHOP);

			GameData.Instance.tutorialStep = EnumCompletion.CLOSE_SHOP;
			
			GameObject battleButton = GameObject.Find("BattleButton");
			TextTutorialManager.GetInstance().SetButton(battleButton);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_RaceStart_Title_1"), GameData.Instance.GetContentText("Tutorial_RaceStart_Context_1"), GameData.Instance.GetContentText("Tutorial_RaceStart_Action_1"), Vector3.zero);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, battleButton.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(1.0f);
		}	// EnumCompletion.INTRCSUBSCENEMULTISHOPNPC/Main_Tutorial_Start
		else if(!GameData.Instance.IsTutorialType(EnumCompletion.INTRCSUBSCENEMULTISHOPNPC) && !PlayerPrefs.HasKey("Main_Tutorial_Start"))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.INTRCSUBSCENEMULTISHOPNPC);

			// TutorialGirlScript matches the same condition, sets Main_Tutorial_Start and plays
			// the start script; waiting on IsProcessing lets the battle-button prompt follow it.
			StartCoroutine("TutorialGirlScript");
			while( ScriptManager.Instance.IsProcessing )
			{
				yield return null;
			}

			GameObject battleButton = GameObject.Find("BattleButton");
			TextTutorialManager.GetInstance().SetButton(battleButton);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_RaceStart_Title_1"), GameData.Instance.GetContentText("Tutorial_RaceStart_Context_1"), GameData.Instance.GetContentText("Tutorial_RaceStart_Action_1"), Vector3.zero);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, battleButton.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(1.0f);
		}	// EnumCompletion.INTRCSHOWROOMNPCERASING
		else if  (TutorialData.GetIsTutorialCondition(EnumCompletion.INTRCSHOWROOMNPCERASING, 0))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.INTRCSHOWROOMNPCERASING);


			// Uses depth 50000, higher than the 10000 used in TutorialGirlScript.
			ScriptManager.Instance.SetDepth(50000);
			TextTutorialManager.GetInstance().TutorialScriptPlay("Main_Tutorial_Start", 1, () => {
				ScriptManager.Instance.ResetDepth();

				GameData.Instance.tutorialStep = EnumCompletion.INTRCSHOWROOMNPCERASING;

				GameObject battleButton = GameObject.Find("BattleButton");
				TextTutorialManager.GetInstance().SetButton(battleButton);
				TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_RaceStart_Title_1"), GameData.Instance.GetContentText("Tutorial_RaceStart_Context_1"), GameData.Instance.GetContentText("Tutorial_RaceStart_Action_1"), Vector3.zero);
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, battleButton.transform.localPosition);
				TextTutorialManager.GetInstance().PlayTutorial(1.0f);
			} );
		}	// EnumCompletion.INTRCSHOWROOMAVATAR
		else if(TutorialData.GetIsTutorialCondition(EnumCompletion.INTRCSHOWROOMAVATAR, 0))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.INTRCSHOWROOMAVATAR);


			GameData.Instance.ShowButtonUnlockAnimation(EnumCompletion.INTRCSHOWROOMAVATAR);

			GameData.Instance.tutorialStep = EnumCompletion.INTRCSHOWROOMAVATAR;
			// Avatar tutorial at state 2; OnClickItemButton later clears the step and sends the
			// completion bit.
			GameData.Instance.tutorialState = 2;

			GameObject itemButton = GameObject.Find("ItemButton");
			TextTutorialManager.GetInstance().SetButton(itemButton);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_UseInventory_Title_2"), GameData.Instance.GetContentText("Tutorial_UseInventory_Context_2"), GameData.Instance.GetContentText("Tutorial_UseInventory_Action_2"), Vector3.zero);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, itemButton.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(1.0f);
		}	// EnumCompletion.MAINGIRL_DATE_MEMORY/Date_Tutorial
		else if(!GameData.Instance.IsTutorialType(EnumCompletion.MAINGIRL_DATE_MEMORY) && GameData.Instance.CheckRaceState(1, 14, RaceInfo.Types.EnumRaceState.END))
		{
			yield return StartCoroutine("TutorialGirlScript");
		}	// EnumCompletion.INTRCSHOWROOMBIDCARSHOP/Car_Upgrade_Tutorial_01
		else if(TutorialData.GetIsTutorialCondition(EnumCompletion.INTRCSHOWROOMBIDCARSHOP, 0))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.INTRCSHOWROOMBIDCARSHOP);

			yield return StartCoroutine("TutorialGirlScript");
		}	// EnumCompletion.OPEN_SHOP/Shop_Open_Tutorial_01
		else if(TutorialData.GetIsTutorialCondition(EnumCompletion.OPEN_SHOP, 0))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.OPEN_SHOP);

			yield return StartCoroutine("TutorialGirlScript");
		}	// EnumCompletion.INTRCSUBSCENEPARTSINVEN/Parts_Upgrade_Tutorial_01
		else if(!GameData.Instance.IsTutorialType(EnumCompletion.INTRCSUBSCENEPARTSINVEN) && GameData.Instance.CheckRaceState(2, 11, RaceInfo.Types.EnumRaceState.END))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.INTRCSUBSCENEPARTSINVEN);

			yield return StartCoroutine("TutorialGirlScript");
		}	// EnumCompletion.WEEKLY_EVENT
		else if((GameData.Instance.user.UserInfo.SystemOpenFlag & (long)SystemOpenFlag.BATTLE_RACE) != 0x00 && TutorialData.GetIsTutorialCondition(EnumCompletion.WEEKLY_EVENT, 0))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.WEEKLY_EVENT);

			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.tutorialStep = EnumCompletion.WEEKLY_EVENT;
			GameData.Instance.tutorialState = 1;

			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_WeeklyRace_Title_1"), GameData.Instance.GetContentText("Tutorial_WeeklyRace_Context_1"), GameData.Instance.GetContentText("Tutorial_WeeklyRace_Action_1"), Vector3.zero);
			GameObject weeklyraceicon = GameObject.Find("VsRaceButton");

			TextTutorialManager.GetInstance().SetButton(weeklyraceicon);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, weeklyraceicon.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(1.0f);
		}	// EnumCompletion.WORLDTOUR
		else if((GameData.Instance.user.UserInfo.SystemOpenFlag & (long)SystemOpenFlag.MAIN_BATTLE_TUTORIAL) != 0x00 && TutorialData.GetIsTutorialCondition(EnumCompletion.WORLDTOUR, 0))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.WORLDTOUR);

			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.tutorialStep = EnumCompletion.WORLDTOUR;
			GameData.Instance.tutorialState = 1;
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_WorldTour_Title_1"), GameData.Instance.GetContentText("Tutorial_WorldTour_Context_1"), GameData.Instance.GetContentText("Tutorial_WorldTour_Action_1"), Vector3.zero);
			
			GameObject weeklyraceicon = GameObject.Find("VsRaceButton");
			TextTutorialManager.GetInstance().SetButton(weeklyraceicon);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, weeklyraceicon.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial(1.0f);
		}	// EnumCompletion.MAINGIRLCLICK
		else if(TutorialData.GetIsTutorialCondition(EnumCompletion.MAINGIRLCLICK, 0))
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.MAINGIRLCLICK);
		
			// Girl-click tutorial, state 1. The girl and the currency panel are lifted to 21000
			// and 22000 above the tutorial layer. Drags on her scroll view go to
			// CheckScrollViewPos, which advances to state 2, and OnClickMainGirl finishes the
			// tutorial.
			if(mainGirl.gameObject.activeSelf == false)
			{
				mainGirl.gameObject.SetActive(true);
			}
			
			GameData.Instance.tutorialStep = EnumCompletion.MAINGIRLCLICK;
			GameData.Instance.tutorialState = 1;
			
			GameObject battleButton = GameObject.Find("BottomBar");
			
			oldGirlPanelDepth = mainGirl.GetDepth();
			MainsceneUIManager mainsceneUIManager = MainsceneUIManager.GetInstance();
			if(mainsceneUIManager != null)
			{
				oldfuelCreditGoldPanelDepth = mainsceneUIManager.fuelCreditGoldPanel.GetDepth();
				mainsceneUIManager.fuelCreditGoldPanel.SetDepth(22000);
			}
			mainGirl.SetDepth(21000);

			scrollViewGirl = mainGirl.GetScrollView();
			scrollViewGirl.onDragFinished += CheckScrollViewPos;
			
			TextTutorialManager.GetInstance().SetActivMainBar(true);
			
			TextTutorialManager.GetInstance().SetButton(battleButton);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationTouchGirl_Title_1"), GameData.Instance.GetContentText("Tutorial_InformationTouchGirl_Context_1"), GameData.Instance.GetContentText("Tutorial_InformationTouchGirl_Action_1"), new Vector3(320, 0 , 0));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.MoveTo, new Vector3(-340, -180 , 0), new Vector3(-340, 180 , 0));
			TextTutorialManager.GetInstance().PlayTutorial(1.0f);
		}	// If there is no tutorial remaining, the popup notice will be displayed and the events will be checked.
		else
		{
			// No tutorial is pending. The notice popup opens, and IEventPopupCheck waits for it
			// through NoticeChecker before it shows the attendance and sale popups.
			TextTutorialManager.GetInstance().SetActiveTouch(false);
			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.OpenNoticePopup();
			StartCoroutine(IEventPopupCheck(NoticeChecker));

			if(GameData.Instance.user.UserInfo.HasMainGirl && mainGirl != null)
			{
				if(mainGirl.gameObject.activeSelf == false)
				{
					mainGirl.gameObject.SetActive(true);
				}
				// The flag is cleared before the greeting plays, so each setting of the flag
				// yields one greeting.
				if(GameData.Instance.mainGreetingOn)
				{
					GameData.Instance.mainGreetingOn = false;
					yield return StartCoroutine("IMainGirlGreeting");
				}
			}
		}
		// Runs on every path, after any tutorial coroutine that was yielded on.
		yield return StartCoroutine("IQuestPopupCheck");

		ButtonLockAnimationCheck();

		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.MAIN_SCENE);
	}

	/// <summary>
	/// Yields frames while the first notice popup is still flagged as showing.
	/// </summary>
	IEnumerator NoticeChecker()
	{
		while(GameData.Instance.IsFirstNoticePopup)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Yields frames until the store popup is gone.
	/// </summary>
	IEnumerator ShopChecker()
	{
		while(PopupManager.GetInstance().storePopup != null)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Called after each drag of the girl's scroll view during the girl-click tutorial. In state 1,
	/// dragging past y 500 ends the drag prompt, scrolls the girl back, locks the view and moves to
	/// state 2 with the tap prompt. In state 2, any upward offset is reset to 0 so the girl stays
	/// in place for the tap. The 500 matches the scroll height set in SetMainGirl.
	/// </summary>
	void CheckScrollViewPos()
	{
		if(GameData.Instance.tutorialStep == EnumCompletion.MAINGIRLCLICK && GameData.Instance.tutorialState == 1)
		{
			if(scrollViewGirl.transform.localPosition.y > 500.0f)
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();
				
				mainGirl.ScrollBack(true);
				scrollViewGirl.enabled = false;
				
				GameData.Instance.tutorialState = 2;
				GameObject battleButton = GameObject.Find("BottomBar");
				
				TextTutorialManager.GetInstance().SetActivMainBar(true);
				
				TextTutorialManager.GetInstance().SetButton(battleButton);
				TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationTouchGirl_Title_2"), GameData.Instance.GetContentText("Tutorial_InformationTouchGirl_Context_2"), GameData.Instance.GetContentText("Tutorial_InformationTouchGirl_Action_2"), new Vector3(320, 0 , 0));
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(320, 0 , 0), new Vector3(-340, 180 , 0));
				TextTutorialManager.GetInstance().PlayTutorial(1.0f);
			}
		}
		else if(GameData.Instance.tutorialStep == EnumCompletion.MAINGIRLCLICK && GameData.Instance.tutorialState == 2)
		{
			if(scrollViewGirl.transform.localPosition.y > 0.0f)
			{
				scrollViewGirl.transform.localPosition = new Vector3(0, 0 , 0);
			}
		}
	}
	
	/// <summary>
	/// Chooses one greeting script for the main girl, plays it and waits for it to end. It then
	/// reapplies her dress, face and accessories from her stored info. The special greeting wins
	/// when local time lies inside the configured window, a script name is set and the familiarity
	/// bit matches. Otherwise level 3 and above get a peevish, weekday or time-of-day greeting, and
	/// lower levels get the basic one.
	/// </summary>
	IEnumerator IMainGirlGreeting()
	{
		MyGirlInfo mainGirlInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.user.UserInfo.MainGirl);
		ScriptManager.Instance.SetFocusedGirl(mainGirl);
		int fmlevel = GameData.Instance.GetFamiliarityLevelForScript(mainGirlInfo.Girlid);

		string specialGreetingStartTime = GameData.Instance.GetVConstStr("specialGreetingStartTime", null);
		string specialGreetingEndTime = GameData.Instance.GetVConstStr("specialGreetingEndTime", null);
		string specialGreetingScript = GameData.Instance.GetVConstStr("specialGreetingScript", null);
		int specialGreetingFamiliarityFlag = (int)GameData.Instance.GetVConstNumber("specialGreetingFamiliarityFlag", 0);
		
		// Both bounds are inclusive and are compared with local DateTime.Now.
		DateTime startTime = DateTime.Parse(specialGreetingStartTime);
		DateTime endTime = DateTime.Parse(specialGreetingEndTime);

		bool timeCheck = (DateTime.Compare(DateTime.Now, startTime) >= 0 && DateTime.Compare(DateTime.Now, endTime) <= 0);
		bool scriptCheck = (string.IsNullOrEmpty(specialGreetingScript) == false);
		int currentFamiliarityFlag = 0;

		// Level n maps to bit 1 << (n-1). For example, a configured flag of 12 (8 + 4) matches
		// levels 3 and 4. Levels outside 1 to 6 get 0 and never match.
		switch(fmlevel)
		{
		case 1: currentFamiliarityFlag = 1; break;
		case 2: currentFamiliarityFlag = 2; break;
		case 3: currentFamiliarityFlag = 4; break;
		case 4: currentFamiliarityFlag = 8; break;
		case 5: currentFamiliarityFlag = 16; break;
		case 6: currentFamiliarityFlag = 32; break;
		default: break;
		}

		bool familiarityCheck = (specialGreetingFamiliarityFlag & currentFamiliarityFlag) != 0;

		if(timeCheck && scriptCheck && familiarityCheck)
		{
			ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, specialGreetingScript);
		}
		else if(fmlevel >= 3)
		{
			// Emotion 1 or 2 is the same peevish test that RewardCheck uses to block the reward.
			if(mainGirlInfo.Emotion == 1 || mainGirlInfo.Emotion == 2)
			{
				ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, "Greeting_Peevish");
			}
			else
			{
				int lastCheckDay = PlayerPrefs.GetInt("LastCheckDay");
				int cDay = DateTime.Now.DayOfYear;
				DayOfWeek today = DateTime.Today.DayOfWeek;

				// The Monday and weekend greetings play at most once per day of year, tracked in
				// LastCheckDay; later entries on that day fall through to the time-of-day
				// greeting. The key defaults to 0, which no DayOfYear value equals.
				if(lastCheckDay != cDay && today == DayOfWeek.Monday)
				{
					ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, "Greetings_Monday");
				}
				else if(lastCheckDay != cDay && (today == DayOfWeek.Saturday || today == DayOfWeek.Sunday))
				{
					ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, "Greeting_Weekend");
				}
				else
				{
					// The four hour ranges 7-11, 12-18, 19-23 and 0-6 cover every hour without
					// overlap, so exactly one script loads.
					if(DateTime.Now.Hour >= 7 && DateTime.Now.Hour < 12)
					{
						ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, "Greetings_Morning");
					}
					if(DateTime.Now.Hour >= 12 && DateTime.Now.Hour < 19)
					{
						ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, "Greetings_Noon");
					}
					if(DateTime.Now.Hour >= 19 && DateTime.Now.Hour < 24)
					{
						ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, "Greetings_Evening");
					}
					if(DateTime.Now.Hour >= 0 && DateTime.Now.Hour < 7)
					{
						ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, "Greetings_Dawn");
					}
				}

				// Written after every non-peevish greeting at level 3 or above.
				PlayerPrefs.SetInt("LastCheckDay", cDay);
			}
		}
		else
		{
			ScriptManager.Instance.LoadGirlScript(mainGirlInfo.Girlid, "Greetings_Basic");
		}
		
		ScriptManager.Instance.RunScript(false);

		while(ScriptManager.Instance.IsProcessing)
		{
			yield return null;
		}

		ScriptManager.Instance.SetFocusedGirl(null);
		mainGirl.SetDressByGirlInfo(null, false);
		mainGirl.SetFaceByGirlInfo(null);
		mainGirl.SetAccessaryByGirlInfo(null, false);
	}

	/// <summary>
	/// Each new-item badge is on when its stored id list in PlayerPrefs parses to at least one
	/// entry.
	/// </summary>
	void SetData()
	{
		partsNewSprite.enabled = CommonFunction.StringToIntArray(PlayerPrefs.GetString("NEW_PARTS_ARRAY")).Length > 0;
		itemNewSprite.enabled = CommonFunction.StringToIntArray(PlayerPrefs.GetString("NEW_ITEM_ARRAY")).Length > 0;
		myCarNewSprite.enabled = CommonFunction.StringToIntArray(PlayerPrefs.GetString("NEW_CAR_ARRAY")).Length > 0;
		achieveBoxSprite.enabled = GameData.Instance.IsGiftAllGirl();

		OnMailBoxChange();
		OnFriendChange();

		SetButtonState();
	}

	/// <summary>
	/// Undoes Enter. Handlers, the DataUpdate repeat and the named coroutine are stopped before the
	/// girl and quest rows are destroyed. The camera is reset only when the scene manager is not
	/// being torn down.
	/// </summary>
	public override void Exit()
	{
		if(ScriptManager.Instance != null)
		{
			ScriptManager.Instance.callbackTarget = null;
			ScriptManager.Instance.Reset();
		}

		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameEvent.onMailBoxChange -= OnMailBoxChange;
		GameEvent.onFriendChange -= OnFriendChange;
		GameEvent.onTourNumChange -= OnTourNumChange;
		GameEvent.Instance.onAttendRenewListener -= OnAttendRenewListener;

		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.BEFORE_MAIN_SCENE);

		gInfoHeartGauge.Exit();
		CancelInvoke("DataUpdate");

		StopCoroutine("RunMainSubsceneEvent");

		if(gInfoRewardCredit != null)
		{
			Animation anim = gInfoRewardCredit.GetComponent<Animation>();
			if(anim != null)
			{
				anim.Stop();
			}
		}

		DestroyDynamicObject();

		if(MainsceneUIManager.GetInstance().isDying) return;
		if(MainsceneUIManager.GetInstance() != null && MainScene3DObjects.Instance.myCarCamera != null)
		{
			MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_CENTER, 0.0f, 60.0f);
			MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable(true);
		}
	}

	void DestroyDynamicObject()
	{
		DestroyGirlQuestCellList();
		
		if(mainGirl != null)
		{
			Destroy(mainGirl.gameObject);
			mainGirl = null;
		}
	}
	
	/// <summary>
	/// Rebuilds the quest rows and badges. SetMainGirl rebuilds the girl only when the main girl id
	/// has changed, and it refreshes her labels either way.
	/// </summary>
	void OnUserdataChange()
	{
		SetGirlQuestView();
		SetData();

		if( GameData.Instance.user.UserInfo.HasMainGirl == true )
		{
			StartCoroutine(SetMainGirl(GameData.Instance.user.UserInfo.MainGirl));
		}
	}

	/// <summary>
	/// Mail and social entries are counted together. Above 99 the label reads +99, and at 0 the
	/// badge hides; e.g. 40 + 70 shows +99.
	/// </summary>
	void OnMailBoxChange()
	{
		int mailTotal = GameData.Instance.user.MailBox.Count + GameData.Instance.user.SocialBox.Count;
		newMailObject.SetActive((mailTotal>0));
		if(mailTotal>99) 
		{
			newMailLabel.text = "+99";
		}
		else
		{
			newMailLabel.text = mailTotal.ToString();
		}
	}
	
	/// <summary>
	/// Same display rule as mail: hidden at 0, the count up to 99, then +99.
	/// </summary>
	void OnFriendChange()
	{
		newFriendObject.SetActive((GameData.Instance.user.NotifyInfo.InvitationCount>0));
		if(GameData.Instance.user.NotifyInfo.InvitationCount>99) 
		{
			newFriendLabel.text = "+99";
		}
		else
		{
			newFriendLabel.text = GameData.Instance.user.NotifyInfo.InvitationCount.ToString();
		}
	}

	/// <summary>
	/// Stores the latest tour count in PlayerPrefs under TourNum.
	/// </summary>
	void OnTourNumChange(int newTourNum)
	{
		int oldTourNum = 0;
		if(PlayerPrefs.HasKey("TourNum"))
		{
			oldTourNum = PlayerPrefs.GetInt("TourNum");
		}

		PlayerPrefs.SetInt("TourNum", newTourNum);
	}

	void DataUpdate()
	{
	}

	/// <summary>
	/// Polls the notify, reward and spot sale timers each frame, then the date cooldown while the
	/// date window is up.
	/// </summary>
	void Update()
	{
		NotifyReqCheck();
		RewardCheck();
		SpotSaleCheck();

		if(mainGirl != null && dateWindow.activeSelf)
		{
			// Cooldown in seconds. For example, 3725 gives h 1, m 2, s 5 and the label 1:02:05. At
			// zero or below, the start button replaces the countdown.
			double cooltime = GameData.Instance.GetMyGirlInfo(mainGirl.girlID).DateCoolTime - Session.Instance.GetServerTime();
			if(cooltime > 0.0f)
			{
				if(dateStartButton.activeSelf == true)
				{
					dateStartButton.SetActive(false);
				}

				if(dateCooltimeObject.activeSelf == false)
				{
					dateCooltimeObject.SetActive(true);
				}
				int h = (int)(cooltime / 3600.0f);
				int m = (int)((cooltime - (3600 * h)) / 60.0f);
				int s = (int)(cooltime - (3600 * h) - (60 * m));
				dateCooltimeLabel.text = h.ToString() + ":" + m.ToString("00") + ":" + s.ToString("00");
			}
			else
			{
				if(dateStartButton.activeSelf == false)
				{
					dateStartButton.SetActive(true);
				}
				if(dateCooltimeObject.activeSelf == true)
				{
					dateCooltimeObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// The last state applied. RewardCheck compares against it so that SetRewardState, and its
	/// animation restart, run only on transitions.
	/// </summary>
	REWARD_STATE rewardState = REWARD_STATE.NONE;
	/// <summary>
	/// COOLTIME shows the timer and stops the credit animation. PEEVISH shows the credit at y 0 but
	/// disables the button. READY_TO_GET enables the button and plays the animation.
	/// </summary>
	void SetRewardState(REWARD_STATE _rewardState)
	{
		rewardState = _rewardState;
		switch(rewardState)
		{
		case REWARD_STATE.COOLTIME:
			gInfoRewardCooltime.SetActive(true);
			gInfoRewardCredit.SetActive(false);

			gInfoRewardCredit.GetComponent<Animation>().Stop();
			break;
		case REWARD_STATE.PEEVISH:
			gInfoRewardCooltime.SetActive(false);
			gInfoRewardCredit.SetActive(true);

			gInfoRewardCredit.GetComponent<Animation>().Stop();
			gInfoRewardCredit.transform.localPosition = new Vector3(gInfoRewardCredit.transform.localPosition.x, 0.0f, 0.0f);

			CommonFunction.SetButtonEnabled(gInfoRewardCredit, false);
			break;
		case REWARD_STATE.READY_TO_GET:
			gInfoRewardCooltime.SetActive(false);
			gInfoRewardCredit.SetActive(true);

			CommonFunction.SetButtonEnabled(gInfoRewardCredit, true);
			gInfoRewardCredit.GetComponent<Animation>().Play();
			break;
		}
	}

	/// <summary>
	/// Remaining time takes priority over emotion: a running cooldown shows the timer, a peevish
	/// girl blocks the reward, and otherwise the reward is ready. The label shows hours and minutes
	/// with the last minute rounded up, so 3725 s reads 01:02 and 45 s reads 00:01.
	/// </summary>
	void RewardCheck()
	{
		if(GameData.Instance != null && GameData.Instance.user != null && GameData.Instance.user.UserInfo.HasMainGirl)
		{
			MyGirlInfo mainGirlInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.user.UserInfo.MainGirl);
			if(mainGirlInfo != null)
			{
				float remainCoolTime = (float)(mainGirlInfo.NextFamiliarityTime - Session.Instance.GetServerTime());
				remainCoolTime = Mathf.Max(remainCoolTime, 0.0f);

				if(remainCoolTime > 0.0f)
				{
					int h = (int)(remainCoolTime / 3600.0f);
					int m = (int)((remainCoolTime % 3600.0f) / 60.0f);
					if(h == 0 && m == 0) m = 1;

					gInfoRewardCooltimeLabel.text = h.ToString("00") + ":" + m.ToString("00");
					
					if(rewardState != REWARD_STATE.COOLTIME)
					{
						SetRewardState(REWARD_STATE.COOLTIME);
					}
				}
				else if(mainGirlInfo.Emotion == 1 || mainGirlInfo.Emotion == 2)
				{
					if(rewardState != REWARD_STATE.PEEVISH)
					{
						SetRewardState(REWARD_STATE.PEEVISH);
					}
				}
				else
				{
					if(rewardState != REWARD_STATE.READY_TO_GET)
					{
						SetRewardState(REWARD_STATE.READY_TO_GET);
					}

					// Restarts the animation whenever it has stopped while the reward is ready.
					if(!gInfoRewardCredit.GetComponent<Animation>().isPlaying)
					{
						gInfoRewardCredit.GetComponent<Animation>().Play();
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the last spot sale entry, the same one that SpotSaleCheck counts down.
	/// </summary>
	void OnClickSpot()
	{
		if(GameData.Instance != null && GameData.Instance.spotSaleInfo.Count > 0)
		{
			SpotSaleInfo spotSaleInfo = GameData.Instance.GetSpotSaleInfo(GameData.Instance.spotSaleInfo.Count - 1);
			if(spotSaleInfo != null)
			{
				S_StoreItem storeItem = GameData.Instance.GetStoreItem(spotSaleInfo.StoreItemId);
				if(storeItem != null)
				{
					PopupManager.GetInstance().AddNPUPopup(storeItem);
				}
			}
		}
	}

	/// <summary>
	/// Counts down the newest sale and shows its minutes and seconds, e.g. 125 s reads 02:05. At
	/// zero the button hides and all sale info is cleared.
	/// </summary>
	void SpotSaleCheck()
	{
		if(GameData.Instance != null && GameData.Instance.spotSaleInfo.Count > 0)
		{
			SpotSaleInfo spotSaleInfo = GameData.Instance.GetSpotSaleInfo(GameData.Instance.spotSaleInfo.Count - 1);
			if(spotSaleInfo != null)
			{
				float remainCoolTime = (float)(spotSaleInfo.ExipreTime - Session.Instance.GetServerTime());
				remainCoolTime = Mathf.Max(remainCoolTime, 0.0f);
			
				if(remainCoolTime > 0.0f)
				{
					int h = (int)(remainCoolTime / 3600.0f);
					int m = (int)((remainCoolTime % 3600.0f) / 60.0f);
					int s = (int)(remainCoolTime - (3600 * h) - (60 * m));
					if(h == 0 && m == 0) m = 1;

					spotLeftTimeLabel.text = m.ToString("00") + ":" + s.ToString("00");
					
					if(spotSaleButton.activeSelf == false)
					{
						spotSaleButton.SetActive(true);
					}
				}
				else
				{
					spotSaleButton.SetActive(false);
					GameData.Instance.ClearSpotSaleInfo();
				}
			}
		}
	}

	/// <summary>
	/// Sends a notify request at most every 120 s of game time, each with the next sequence number.
	/// It skips while the store popup is open, and because the timer is not advanced during a skip,
	/// the request goes out as soon as the store closes.
	/// </summary>
	void NotifyReqCheck()
	{
		float newTime = Time.time;
		float term = newTime - GameData.Instance.notifiedTime;

		if(term > (60f * 2) && PopupManager.GetInstance().storePopup == null)
		{
			GameData.Instance.notifiedTime = Time.time;
			Session.Instance.connection.Send(MsgNotifyReq.CreateBuilder().SetSeq(GameData.Instance.notifyReqChecker++).Build());
		}
	}
	
	/// <summary>
	/// Builds the girl only when none exists or her id differs. Replacing a girl goes through
	/// DestroyDynamicObject, which destroys the quest rows as well as the old girl. The info
	/// labels, portrait and quest or date window are refreshed on every call.
	/// </summary>
	public IEnumerator SetMainGirl(int girlID)
	{
		if(mainGirl != null && mainGirl.girlID == girlID)
		{
		}
		else
		{
			if(mainGirl != null)
			{
				DestroyDynamicObject();
			}

			// The builder runs on ResourceManager's coroutine host and hands the girl back through
			// the callback; mainGirl is set from that value.
			yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlID, GameData.Instance.GetMyGirlInfo(girlID), null, mainGirlObject.transform, false, false, 
				(UIGirl _uiGirl) =>
				{
					mainGirl = _uiGirl as UIGirl;
					if(mainGirl)
					{
						mainGirl.SetTransformCenter(1.34f, 1.34f, false);
						mainGirl.transform.localPosition = new Vector3(mainGirl.transform.localPosition.x, mainGirl.transform.localPosition.y, mainGirl.transform.localPosition.z);
					
						mainGirl.SetDragEnable(true);
						// This 500 is the drag height that CheckScrollViewPos tests against in the
						// girl-click tutorial.
						mainGirl.SetScrollViewHeight(500f);
						// Taps on the girl are sent by name to this object's OnClickMainGirl.
						mainGirl.target = this.gameObject;
						mainGirl.functionName = "OnClickMainGirl";
						mainGirl.SetTouchVoiceEnabled(true);
						mainGirl.SetFaceByGirlInfo(null);
					}
				}
			));
		}

		// Set the girl data
		S_GirlInfo girlData = GameData.Instance.GetSGirlInfo(girlID);
		MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(girlID);

		gInfoNameLabel.text = GameData.Instance.GetContentText(girlData.Name);
		gInfoAgeLabel.text = GameData.Instance.GetContentText(girlData.Age) + GameData.Instance.GetGameText("age");
		gInfoJobLabel.text = GameData.Instance.GetContentText(girlData.Occupation);
		gInfoHeartGauge.SetFamiliarity(girlID);
		if(GameData.Instance.GetIsGirlLimitExpanded(girlID))
		{
			gInfoRoomLabel.text = GameData.Instance.GetGameText("RoomOf");
		}
		else
		{
			gInfoRoomLabel.text = GameData.Instance.GetGameText("FITTING_ROOM_Label_0");
		}

		float memoryProgress = GameData.Instance.GetGirlMemoryProgress(girlID);
		
		// Limits are imposed to 99% maximum before the 100% criteria is met
		int memoryProgressPercent = memoryProgress >= 1 ? 100 : (int)Mathf.Min(Mathf.Ceil(memoryProgress * 100f), 99);
		// For example, 0.991 gives ceil 100, which is capped to 99, and 0.004 gives 1; only 1 or
		// more gives 100.
		string achievementString = "(" + memoryProgressPercent.ToString() + "%)";
		achievementString = CommonFunction.MakeNGUIColorString(achievementString, new Color(230f/255f,190f/255f,230f/255f,1f));		// Set the color of the achievement

		// Update the achievement %
		gInfoAchievementLabel.text = GameData.Instance.GetGameText("memory") + achievementString;

		gInfoAchievementSprite.enabled = GameData.Instance.IsGift(girlID);

		gInfoEmotionButton.SetData(girlID);

		girlFace1Texture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + girlID.ToString(), null) as Texture;
		girlFace1Texture.alpha = 1.0f;

		// A pending girl quest replaces the date window with the quest window; without one, the
		// date window shows and Update drives its cooldown.
		QuestInfo questInfo = GameData.Instance.GetGirlQuest(girlID);
		if( questInfo != null )
		{
			questWindow.SetActive(true);
			dateWindow.SetActive(false);
			gInfoQuestTitleLabel.text = GameData.Instance.GetQuestTitle(questInfo.Questtype);
			
			if(questInfo.HasMax)
			{
				gInfoQuestTextLabel.text = string.Format(GameData.Instance.GetQuestDesc( (QuestInfo.Types.QuestType)questInfo.Questtype ), questInfo.Max.ToString());
			}
			else
			{
				gInfoQuestTextLabel.text = GameData.Instance.GetQuestDesc( (QuestInfo.Types.QuestType)questInfo.Questtype );
			}
			
			gInfoQuestProgressCurrentLabel.text = questInfo.Cur.ToString();
			gInfoQuestProgressMaxLabel.text = questInfo.Max.ToString();
			SetReward(questInfo);
			
			questCompleteObject.SetActive((questInfo.State == (int)QuestInfo.Types.QuestState.SUCCESS));
		}
		else
		{
			questWindow.SetActive(false);
			dateWindow.SetActive(true);

			gInfoDateBubbleObject.SetActive(false);
			gInfoDateGirlFaceTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + girlID.ToString(), null) as Texture;
			gInfoDateBubbleLabel.text = "0:00:00";
		}

		yield return null;
	}

	/// <summary>
	/// Lays rewards out right to left from rightSideXPos in the order gold, credit, exp, skipping
	/// any reward that is absent. Each label is placed, the cursor moves left by the label width
	/// plus the icon gap to place the icon, then left by the icon width plus the reward gap. With a
	/// start of 200, label 40, icon 20 and gaps 4 and 10, the label sits at 200, the icon at 156
	/// and the next label at 126.
	/// </summary>
	void SetReward(QuestInfo questInfo)
	{
		List<UISprite> rewardSprites = new List<UISprite>();
		List<UILabel> rewardLabels = new List<UILabel>();

		expSprite.enabled = expLabel.enabled = questInfo.HasRewardXP;
		creditSprite.enabled = creditLabel.enabled = questInfo.HasRewardCr;
		goldSprite.enabled = goldLabel.enabled = questInfo.HasRewardCash;

		if(questInfo.HasRewardCash)
		{
			goldLabel.text = questInfo.RewardCash.ToString("N0");
			rewardSprites.Add(goldSprite);
			rewardLabels.Add(goldLabel);
		}
		
		if(questInfo.HasRewardCr)
		{
			creditLabel.text = questInfo.RewardCr.ToString("N0");
			rewardSprites.Add(creditSprite);
			rewardLabels.Add(creditLabel);
		}
		
		if(questInfo.HasRewardXP)
		{
			expLabel.text = questInfo.RewardXP.ToString();
			rewardSprites.Add(expSprite);
			rewardLabels.Add(expLabel);
		}
		
		int x = rightSideXPos;
		for(int i = 0; i < rewardSprites.Count; ++i)
		{
			rewardLabels[i].transform.localPosition = new Vector3(x, rewardLabels[i].transform.localPosition.y, rewardLabels[i].transform.localPosition.z);
			x -= rewardLabels[i].width + iconLabelGapWidth;
			rewardSprites[i].transform.localPosition = new Vector3(x, rewardSprites[i].transform.localPosition.y, rewardSprites[i].transform.localPosition.z);
			x -= rewardSprites[i].width + rewardGapWidth;
		}
	}

	/// <summary>
	/// moveLeft selects the tween's to pose, otherwise its from pose; without a girl nothing moves.
	/// </summary>
	void SetMainGirlPos(bool moveLeft, bool useAnimation)
	{
		if(mainGirl != null)
		{
			TweenPosition tween = mainGirlObject.GetComponent<TweenPosition>();
			if(useAnimation)
			{
				tween.PlayCustom(moveLeft);
			}
			else
			{
				mainGirlObject.transform.localPosition = (moveLeft) ? tween.to : tween.from;
			}
		}
	}
	
	/// <summary>
	/// Keeps the panel, the girl and the camera in step. Opening slides the girl left, shows the
	/// panel and parks the camera to the right with movement locked; closing does the reverse. The
	/// unanimated branch shows that each tween's from value is the open pose. Opening fades over
	/// 0.6 s and closing over 0.4 s.
	/// </summary>
	void SetGirlInfoWindowOpen(bool openWindow, bool useAnimation)
	{
		isGirlInfoWindowOpen = openWindow;
		infoButtonArrowSprite.flip = (isGirlInfoWindowOpen) ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
		SetMainGirlPos(!isGirlInfoWindowOpen, useAnimation);
		
		TweenPosition posTween = girlInfoObject.GetComponent<TweenPosition>();
		TweenAlpha alphaTween = girlInfoPanel.GetComponent<TweenAlpha>();
		if(useAnimation)
		{
			float duration = (isGirlInfoWindowOpen) ? 0.6f : 0.4f;
			alphaTween.duration = duration;
			
			posTween.PlayCustom(!openWindow);
			alphaTween.PlayCustom(!openWindow);

		}
		else
		{
			girlInfoObject.transform.localPosition = (isGirlInfoWindowOpen) ? posTween.from : posTween.to;
			girlInfoPanel.alpha = (isGirlInfoWindowOpen) ? alphaTween.from : alphaTween.to;
		}
		
		if(mainGirl != null)
		{
			mainGirl.ScrollBack(false);
		}
		
		// Reposition the camera view
		float cameraAnimRatio = useAnimation ? 0.3f : 0.0f;
		// With animation the camera moves at ratio 0.3; without it, 0 snaps the camera into place.
		if(isGirlInfoWindowOpen)
		{
			MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_RIGHT, cameraAnimRatio, 60.0f);
			MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable(false);
		}
		else
		{
			MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_CENTER_RIGHT, cameraAnimRatio, 50.0f);
			MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable(true);
		}
	}

	public void SetButtonLockMail(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, mailLockSprite, open, useAnimation);
	}
		
	public void SetButtonLockFriend(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, friendLockSprite, open, useAnimation);
	}

	public void SetButtonLockCollection(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, collectionLockSprite, open, useAnimation);
	}

	public void SetButtonLockParts(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, partsLockSprite, open, useAnimation);
	}
	
	public void SetButtonLockItem(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, itemLockSprite, open, useAnimation);
	}

	/// <summary>
	/// Tints the lock with a fixed grey and ties the info button to the same unlock plus having a
	/// main girl.
	/// </summary>
	public void SetButtonLockDate(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, dateLockSprite, open, useAnimation, new Color(130f/255, 130f/255, 130f/255, 1f));
		infoButton.SetActive(open && (GameData.Instance.user.UserInfo.HasMainGirl == true));
	}

	public void SetButtonLockEventRace(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, eventRaceLockSprite, open, useAnimation);
	}

	public void SetButtonLockVsRace(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, vsRaceLockSprite, open, useAnimation);
	}

	/// <summary>
	/// Rebuilds one row per user quest from scratch, stacked 100 units apart downward so the third
	/// row sits at y -200, then resets the scroll position.
	/// </summary>
	void SetGirlQuestView()
	{
		DestroyGirlQuestCellList();
		
		for(int i=0; i < GameData.Instance.user.QuestSet.QuestCount; i++)
		{
			GameObject cellObject = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/MainGirlQuestCell", null)) as GameObject;
			cellObject.transform.parent = scrollView.transform;
			cellObject.transform.localScale = Vector3.one;
			cellObject.transform.localPosition = new Vector3(-14, -i*100, 0);
			MainGirlQuestCell girlQuestCell = cellObject.GetComponent<MainGirlQuestCell>();
			girlQuestCell.SetData(GameData.Instance.user.QuestSet.GetQuest(i));
			girlQuestCellList.Add(girlQuestCell);
		}
		
		scrollView.ResetPosition();
	}
	
	void DestroyGirlQuestCellList()
	{
		for(int i=0; i < girlQuestCellList.Count; i++)
		{
			Destroy(girlQuestCellList[i].gameObject);
		}
		girlQuestCellList.Clear();
	}

	/// <summary>
	/// For each quest still in PROCEEDING a gain popup is queued, and the next quest is checked
	/// only after every popup has closed.
	/// </summary>
	IEnumerator IQuestPopupCheck()
	{
		for(int i=0; i < GameData.Instance.user.QuestSet.QuestCount; i++)
		{
			QuestInfo questInfo = GameData.Instance.user.QuestSet.GetQuest(i);
			if( questInfo.State == (int)QuestInfo.Types.QuestState.PROCEEDING )
			{
				PopupManager.GetInstance().AddQuestGainPopup(questInfo);
				while(PopupManager.GetInstance().NumberOfPopups > 0)
				{
					yield return null;
				}
			}
		}
	}
	
	private List<int> dateGirlList = new List<int>();

	/// <summary>
	/// Waits on the given checker first, then shows the attendance popup while the first-attend
	/// flag is set. It next shows the sale popup when the first sale entry has display spot 99, and
	/// finally runs the selective notify.
	/// </summary>
	IEnumerator IEventPopupCheck(EventCheckCallback callBack)
	{
		DayGifts dg = GameData.Instance.daygift;
		if(callBack != null)
		{
			yield return StartCoroutine(callBack());
		}
		
		if(dg.DayCount > 0 && GameData.Instance.isfirstAttend == true)
		{
			AttendantEventPopup.UserType type = (GameData.Instance.daygift.ReturnUser == 1) ? AttendantEventPopup.UserType.OLD_USER : AttendantEventPopup.UserType.NEW_USER;
			Popup attendantPopup = PopupManager.GetInstance().AddAttendantEventPopup(type);
			// When the attendance popup closes, a pending package reward shows its first item only
			// and is then cleared.
			attendantPopup.closeCallback = (p) => {
				if(GameData.Instance.packageReward != null)
				{
					if(GameData.Instance.packageReward.ItemInfoCount > 0)
					{
						// Success Message
						PopupManager.GetInstance().AddRewardListPopup(GameData.Instance.packageReward.ItemInfoList[0]);
					}
					GameData.Instance.packageReward = null;
				}
			};
			GameData.Instance.isfirstAttend = false;
		}
		
		if(GameData.Instance != null && GameData.Instance.spotSaleInfo.Count > 0 && GameData.Instance.spotSaleInfo[0].DisplaySpot == 99)
		{
			GameData.Instance.ShowNPUPopup();
		}

		GameData.Instance.notifyListener.SelectiveNotify(3);

		yield return null;
	}

	/// <summary>
	/// Maps the renew type to a notice or store waiter and reruns the event popup sequence; other
	/// types run the sequence without waiting.
	/// </summary>
	void OnAttendRenewListener(EventCheckerType type)
	{
		attendCheckCallback = null;

		switch(type)
		{
			case EventCheckerType.NOTICE:
				attendCheckCallback = NoticeChecker;
				break;
			case EventCheckerType.STOREPOPUP:
				attendCheckCallback = ShopChecker;
				break;

			default:
				break;
		}

		StartCoroutine(IEventPopupCheck(attendCheckCallback));
	}

	/// <summary>
	/// A visible lock sprite means the button is locked, so a hint shows instead. Otherwise a
	/// mailbox request asks the server to open the popup, and the loading dialog calls
	/// NetworkTimeout if no answer arrives within 10 s.
	/// </summary>
	void OnClickMailButton()
	{
		UIWidget[] widgets = this.GetComponentsInChildren<UIWidget>();
		
		if(mailLockSprite.enabled == true)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetContentText("Unlock_Hint_Mail"), 1.0f);
			return;
		}
		
		MsgCheckMailBoxReq.Builder builder = MsgCheckMailBoxReq.CreateBuilder();
		builder.SetOpenPopup(true);
		MsgCheckMailBoxReq request = builder.Build();
		Session.Instance.connection.Send(request);

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {
			GameData.Instance.NetworkTimeout(false);
		});
	}

	/// <summary>
	/// Leaving for the garage releases the car-upgrade tutorial prompt that pointed here.
	/// </summary>
	void OnClickCarListButton()
	{
		if(GameData.Instance.tutorialStep == EnumCompletion.INTRCSHOWROOMBIDCARSHOP)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}

		UXAudio.OnGo();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	/// <summary>
	/// Opens the list popup first, then requests version 0 of the friend list.
	/// </summary>
	void OnClickFriendsButton()
	{
		if(friendLockSprite.enabled == true)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetContentText("Unlock_Hint_Friends"), 1.0f);
			return;
		}

		UXAudio.OnGo();
		PopupManager.GetInstance().AddFriendListPopup();

		MsgFriendListReq request = MsgFriendListReq.CreateBuilder().SetVersion(0).Build();
		Session.Instance.connection.Send(request);
		
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {
			GameData.Instance.NetworkTimeout(false);
		});
	}

	void OnClickDateButton()
	{
		if(dateLockSprite.enabled == true)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetContentText("Unlock_Hint_Date"), 1.0f);
			return;
		}
		
		TextTutorialManager.GetInstance().ReleaseTutorial();

		UXAudio.OnGo();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.GIRLMAIN, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	void OnClickBattleButton()
	{
		TextTutorialManager.GetInstance().ReleaseTutorial();

		UXAudio.OnGo();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.BATTLE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	void OnClickCollectionButton()
	{
		if(collectionLockSprite.enabled == true)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetContentText("Unlock_Hint_CollectionBook"), 1.0f);
			return;
		}

		UXAudio.OnGo();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.COLLECTION, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, SSShowroomParam.MakeParam(true, GameData.Instance.GetPlayerVisitInfo()));
	}

	void OnClickItemSlot()
	{
		UXAudio.OnGo();
		GameData.Instance.carIDInPartsSubScene = GameData.Instance.user.UserInfo.Currentcar;
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	/// <summary>
	/// During the parts tutorial steps, tutorial items and cars are pushed only while the matching
	/// backup is still null. The user-data event then refreshes every listener before the scene
	/// change.
	/// </summary>
	void OnClickPartsButton()
	{
		if(partsLockSprite.enabled == true)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetContentText("Unlock_Hint_PartsInventory"), 1.0f);
			return;
		}

		if(GameData.Instance.tutorialStep == EnumCompletion.INTRCSUBSCENEPARTSINVEN ||
		   GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS || 
		   GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSFAILURE)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetActivMainBar(true);

			if(GameData.Instance.backupItems == null)
			{
				GameData.Instance.PushTutorialItemSetting1();
			}

			if(GameData.Instance.backupCars == null)
			{
				GameData.Instance.PushCombinePartsTutorialCarSetting();
			}

			GameData.Instance.RehashItemInfo();
			GameEvent.Instance.onUserdataChange.Invoke();
		}
		
		UXAudio.OnGo();
		GameData.Instance.carIDInPartsSubScene = GameData.Instance.user.UserInfo.Currentcar;
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	/// <summary>
	/// If the avatar tutorial bit is unset, the step is cleared and the completion bit is sent
	/// before the scene change, so the avatar tutorial ends here.
	/// </summary>
	void OnClickItemButton()
	{
		if(itemLockSprite.enabled == true)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetContentText("Unlock_Hint_Inventory"), 1.0f);
			return;
		}

		if(!GameData.Instance.IsTutorialType(EnumCompletion.INTRCSHOWROOMAVATAR))
		{
			GameData.Instance.tutorialStep = EnumCompletion.EMPTYSTEP;
			GameData.Instance.tutorialState = 0;
			Session.Instance.connection.Send(MsgUpdateCompletionReq.CreateBuilder().SetUserInfo(UserInfo.CreateBuilder().SetCompletion((long)EnumCompletion.INTRCSHOWROOMAVATAR)).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {
				GameData.Instance.NetworkTimeout(false);
			});
		}
		
		TextTutorialManager.GetInstance().ReleaseTutorial();
		UXAudio.OnGo();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.INVENTORY, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);

	}

	void OnClickStoreButton()
	{
		TextTutorialManager.GetInstance().ReleaseTutorial();

		if(GameData.Instance.tutorialStep == EnumCompletion.OPEN_SHOP)
		{
			PopupManager.GetInstance().AddStorePopup((int)ConstValue.StorePopupType.MONEY);
		}
		else
		{
			PopupManager.GetInstance().AddStorePopup((int)ConstValue.StorePopupType.BASE);
		}
	}

	/// <summary>
	/// Sends the collect request for the main girl's familiarity reward, whose button state
	/// RewardCheck maintains.
	/// </summary>
	void OnClickReward()
	{
		UXAudio.OnGo();
		if( GameData.Instance.user.UserInfo.HasMainGirl == true)
		{
			MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.user.UserInfo.MainGirl);
			if(girlInfo != null)
			{
				Session.Instance.connection.Send(MsgCollectFamiliarityReq.CreateBuilder().SetGirlInfo(girlInfo).Build());
				
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {
					GameData.Instance.NetworkTimeout(false);
				});
			}
		}
	}
	
	void OnClickHeartButton()
	{
		UXAudio.OnGo();
		featuredButton.GetComponent<TweenAlpha>().PlayCustom(!isGirlInfoWindowOpen);
		SetGirlInfoWindowOpen(!isGirlInfoWindowOpen, true);
	}
	
	/// <summary>
	/// isAnimationPlaying blocks OnClickMainUIActive until AnimationEnd runs after the bottom bar
	/// tween's duration; isHide holds the current hide state.
	/// </summary>
	private bool isAnimationPlaying = false;
	private bool isHide = false;
	private bool isGooglePlayButtonsShowing = false;
	/// <summary>
	/// Toggles hiding the lobby UI. The bars, buff icons, girl and info button all tween together
	/// over the bottom bar's duration, and clicks are ignored until the tween ends. The info panel
	/// fades back in only if it was open. The camera goes to the centre when hidden, or to the pose
	/// matching the panel when shown.
	/// </summary>
	void OnClickMainUIActive()
	{
		if(!isAnimationPlaying)
		{
			float animationLength = bottomBar.GetComponent<TweenPosition>().duration;
			isAnimationPlaying = true;
			Invoke("AnimationEnd", animationLength);
			isHide = !isHide;
			
			featuredButton.GetComponent<TweenPosition>().PlayCustom(isHide);
			mainUIActiveButtonSprite.spriteName = (isHide) ? "btn_view1" : "btn_view";
			bottomBar.GetComponent<TweenPosition>().PlayCustom(isHide);
			MainsceneUIManager.GetInstance().fuelCreditGoldPanel.GetComponent<TweenPosition>().Play(isHide);

			leftBar.GetComponent<TweenPosition>().PlayCustom(isHide);
			rightBar.GetComponent<TweenPosition>().PlayCustom(isHide);
			eventBuffIconArrayRoot.GetComponent<TweenPosition>().PlayCustom(isHide);
			eventBuffIconArrayRoot.CloseEventBuffInfoWindow();

			mainGirlObject.GetComponent<TweenAlpha>().PlayCustom(isHide);
			if(mainGirl != null)
			{
				mainGirl.ScrollBack(false);
			}

			// The collider is off while hidden, so the faded-out info button cannot be tapped.
			infoButton.GetComponent<BoxCollider>().enabled = !isHide;
			TweenAlpha infoButtonTween = infoButton.GetComponent<TweenAlpha>();
			infoButtonTween.duration = animationLength;
			infoButtonTween.PlayCustom(isHide);

			TweenAlpha heartWindowTween = girlInfoPanel.GetComponent<TweenAlpha>();
			heartWindowTween.duration = animationLength;
			if(isHide && girlInfoPanel.alpha > 0.0f)
			{
				heartWindowTween.PlayCustom(true);
			}
			else if(!isHide && girlInfoPanel.alpha < 1.0f && isGirlInfoWindowOpen)
			{
				heartWindowTween.PlayCustom(false);
			}

			if(isHide)
			{
				MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_CENTER, 0.3f, 50.0f);
				MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable(true);
			}
			else
			{
				if(isGirlInfoWindowOpen)
				{
					MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_RIGHT, 0.3f, 60.0f);
					MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable(false);
				}
				else
				{
					MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_CENTER_RIGHT, 0.3f, 50.0f);
					MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable(true);
					// isHide is false here, so CameraZoom zooms out to zoomMax.
					StartCoroutine("CameraZoom", (isHide));
				}
			}
		}
	}

	void OnClickGirlDetail()
	{
		if(GameData.Instance.user.UserInfo.HasMainGirl == true)
		{
			UXAudio.OnGo();
			GameData.Instance.fittingRoomGirlID = GameData.Instance.user.UserInfo.MainGirl;
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.FITTING_ROOM, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
		}
	}
	
	void OnClickMainGirlDateButton()
	{
		if(GameData.Instance.user.UserInfo.HasMainGirl == true)
		{
			UXAudio.OnGo();
			GameData.Instance.dateGirlID = GameData.Instance.user.UserInfo.MainGirl;
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.DATE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
		}
	}

	void OnClickSkillButton()
	{
		UXAudio.OnGo();
		PopupManager.GetInstance().AddSimpleNotice("Skill", 1.0f);
	}

	void OnClickAchievement()
	{
		UXAudio.OnGo();
		PopupManager.GetInstance().AddMemoryPopup(GameData.Instance.user.UserInfo.MainGirl);
	}

	/// <summary>
	/// Closes the info panel, but only while the UI is visible and the panel is open.
	/// </summary>
	void OnClickEmptySpace()
	{
		if(!isHide && isGirlInfoWindowOpen)
		{
			OnClickHeartButton();
		}
	}

	void OnClickDailyQuest()
	{
		// The popup's close callback reruns ButtonLockCheck so the badges follow the new DQUEST
		// values.
		PopupManager.GetInstance().AddDailyQuestPopup(() => {
			ButtonLockCheck();
		});
	}
	
	void OnClickQuestComplete()
	{
		QuestInfo quest = GameData.Instance.GetGirlQuest(GameData.Instance.user.UserInfo.MainGirl);
		PopupManager.GetInstance().AddQuestCompletePopup(quest);
	}
	
	/// <summary>
	/// A tap does something here only in state 2 of the girl-click tutorial. It then unhooks
	/// CheckScrollViewPos, restores the saved depths, re-enables the scroll view, clears the step
	/// and reports the completion bit.
	/// </summary>
	void OnClickMainGirl()
	{
		if(GameData.Instance.tutorialStep == EnumCompletion.MAINGIRLCLICK && GameData.Instance.tutorialState == 2)
		{
			scrollViewGirl.onDragFinished -= CheckScrollViewPos;
			TextTutorialManager.GetInstance().ReleaseTutorial();
			MainsceneUIManager mainsceneUIManager = MainsceneUIManager.GetInstance();
			if(mainsceneUIManager != null)
			{
				mainsceneUIManager.fuelCreditGoldPanel.SetDepth(oldfuelCreditGoldPanelDepth);
			}
			mainGirl.SetDepth(oldGirlPanelDepth);
			scrollViewGirl.enabled = true;
			scrollViewGirl.ResetPosition();
			
			GameData.Instance.tutorialStep = EnumCompletion.EMPTYSTEP;
			GameData.Instance.tutorialState = 0;
			Session.Instance.connection.Send(MsgUpdateCompletionReq.CreateBuilder().SetUserInfo(UserInfo.CreateBuilder().SetCompletion((long)EnumCompletion.MAINGIRLCLICK)).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {
				GameData.Instance.NetworkTimeout(false);
			});
		}
	}

	void OnClickAchievements()
	{
		UXAudio.OnGo();
	}

	void OnClickLeaderboards()
	{
		UXAudio.OnGo();
	}

	void OnClickMultiplay()
	{
		UXAudio.OnGo();
		PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("prepare_for_update"), 1.0f);
	}

	void OnClickEventRace()
	{
		if(eventRaceLockSprite.enabled == true)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("EventRace_not_open"), 1.0f);
			return;
		}

		UXAudio.OnGo();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.EVENT_RACE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	void OnClickVSRace()
	{
		if(vsRaceLockSprite.enabled == true)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("BattleRace_not_open"), 1.0f);
			return;
		}

		if(GameData.Instance.tutorialStep == EnumCompletion.WORLDTOUR || GameData.Instance.tutorialStep == EnumCompletion.WEEKLY_EVENT)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}

		UXAudio.OnGo();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.VS_RACE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	/// <summary>
	/// Opens the event page through the platform UI launcher with its top bar shown.
	/// </summary>
	void OnClickEvent()
	{
		UXAudio.OnGo();
		HSPUiUri uri = HSPUiFactory.GetUiUri("supports.toast.event");
		uri.SetParameter("_topbarShow", "true");
		HSPUiLauncher.GetInstance().Launch(uri);
	}

	void OnClickMyAch()
	{
		PopupManager.GetInstance().AddAchievementPopup();
	}

	/// <summary>
	/// Slides the extra button container in or out, alternating on each click.
	/// </summary>
	void OnClickGooglePlay()
	{
		UXAudio.OnGo();
		googlePlayButtonsContainer.GetComponent<TweenPosition>().to = new Vector3(5f, 0, 0);
		googlePlayButtonsContainer.GetComponent<UITweener>().PlayCustom(!isGooglePlayButtonsShowing);
		isGooglePlayButtonsShowing = !isGooglePlayButtonsShowing;
	}

	void AnimationEnd()
	{
		isAnimationPlaying = false;
	}

	/// <summary>
	/// Moves the camera distance over 0.3 s with a quadratic ease-in, so at half time it has
	/// covered a quarter of the way: going from 10 to 20 gives 12.5 at 0.15 s. The final step sets
	/// the exact target.
	/// </summary>
	IEnumerator CameraZoom(bool zoomIn)
	{
		UXAudio.OnGo();
		MyCarCamera camera = MainScene3DObjects.Instance.myCarCamera;
		float duration = 0.3f;
		float startDistance = camera.GetDistance();
		float targetDistance = (zoomIn) ? camera.zoomMin : camera.zoomMax;
		float startTime = Time.time;

		while(true)
		{
			float distance = startDistance;
			float elapsedTime = Time.time - startTime;
			if(elapsedTime >= duration)
			{
				MainScene3DObjects.Instance.myCarCamera.SetDistance(targetDistance);
				break;
			}

			distance += (targetDistance - startDistance) * (elapsedTime / duration) * (elapsedTime / duration);
			MainScene3DObjects.Instance.myCarCamera.SetDistance(distance);
			yield return null;
		}
	}
}
