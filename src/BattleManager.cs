/*
 * Runs one race battle in a Unity scene, from loading to sending the result. Start waits for game
 * data, picks a battle mode from the race info, and lets InitializeScenarioBattle build the track
 * and spawn both cars; SetPath then lays out the lanes and the drift action points. In the READY
 * state, Update moves the start RPM needle. The countdown chain OnStartCount, IStartCount,
 * ReadyCount and OnStart judges the perfect start and switches to RACING. While racing,
 * OnDriftButton and the missed-point check in FixedUpdate grade each action point by the car's
 * horizontal distance to it, charge the booster gauge and log race actions, sending them to the
 * server in realtime multiplay. FinishRace and the chase and time-attack checks lead to OnEndRace
 * and OnEndRaceSend, which set END and send the result request; OnBattleResultAns then moves on to
 * the result screen, the prologue scripts or the start scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Brivavel;

[AddComponentMenu("Battle/Scenario Battle Manager")]
public class BattleManager : MonoBehaviour
{
	/// <summary>
	/// Horizontal distance within which a drift button press is judged against the next action
	/// point. Start also multiplies the car type's start RPM bounds by it to turn them into needle
	/// degrees.
	/// </summary>
	const float driftActionCheckDistance = 30f;
	/// <summary>
	/// Grade bands on the absolute horizontal distance to the action point: under 1.6 is GREAT,
	/// under 4.25 is GOOD, up to 6 is BAD and beyond 6 is MISS. PERFECT uses perfectDistance
	/// instead, and FixedUpdate uses badDistance to mark a point the car has passed without input
	/// as a MISS.
	/// </summary>
	const float greatDistance = 1.6f;
	const float goodDistance = 4.25f;
	const float badDistance = 6f;


	public bool IsTutorial { get { return battleMode == BATTLE_MODE.TUTORIAL; } }
	/// <summary>
	/// Time attack runs without an opponent, so the code guards every enemyCar access that can
	/// occur in that mode with this flag.
	/// </summary>
	public bool IsSoloRace { get { return battleMode == BATTLE_MODE.TIME_ATTACK; } }

	public bool soundOffInEditor = false;
	public bool isPrologue { get { return battleMode == BATTLE_MODE.PROLOGUE; } }

	public int passengerGirlFamiliarityLevel = 0;
	public int passengerGirlSkillCounter = 0;
	public static bool UseMotionBlur = false;

	/// <summary>
	/// Drives the state switch in Update. Start sets READY, OnStart (or the prologue branch of
	/// Start) sets RACING, and OnEndRaceSend sets END. OnResetToStart returns to READY.
	/// </summary>
	public RACE_STATE raceState = RACE_STATE.READY;
	public BATTLE_MODE battleMode = BATTLE_MODE.SCENARIO;
	public bool IsRealtimeMultiPlay;
	//배틀 관련
	//배틀 결과 생성에 사용
	public double battleResultUserTime = 0f;
	/// <summary>
	/// Best speeds are kept in the car simulation's units; OnEndRaceSend multiplies them by 3.6
	/// when it builds the result request, the same factor the speed label uses.
	/// </summary>
	public float battleResultUserStraightBestSpeed = 0f;
	public float battleResultUserDriftBestSpeed = 0f;
	/// <summary>
	/// Stays 0 until FinishRace(false) or the chase catch-up in Update records it. OnEndRaceSend
	/// compares the two times only when both are above 0.
	/// </summary>
	public double battleResultOpponentTime = 0f;
	public float battleResultOpponentStraightBestSpeed = 0f;
	public float battleResultOpponentDriftBestSpeed = 0f;
	public int battleResultScore = 0;
	/// <summary>
	/// Per-grade tallies; OnEndRace turns greatCount plus perfectCount into a percentage of the
	/// action points and adds it to battleResultScore.
	/// </summary>
	public int missCount = 0;
	public int badCount = 0;
	public int goodCount = 0;
	public int greatCount = 0;
	public int perfectCount = 0;
	/// <summary>
	/// OnStart resets this, and IOnPlayerUseBooster raises it only when the car actually fired a
	/// booster.
	/// </summary>
	public int nitroUseCount = 0;
	//추격전
	public float chaseUserRemainDistance;
	/// <summary>
	/// Filled only when the chase ends by the player overtaking, from both cars' leftDistance at
	/// that moment.
	/// </summary>
	public float chaseOpponentRemainDistance;

	//나이트로 아이템전
	public int nitroUserUsedNitro;
	public int nitroUserRemainNitro;
	public int nitroOpponentUsedNitro;
	public int nitroOpponentRemainNitro;

	//타임어택전
	public float timeAttackUserRemainTime;

	public bool bPlayerPS = false;		// Player Perfect Start
	public bool bEnemyPS = false;		// Enemy Perfect Start

	public FollowCamera followCamera;
	/// <summary>
	/// Track distance range set from outside through SetCameraDramaticExceptionRange. While it is
	/// null, IsPlayerCarInRestrictedRange returns false and the dramatic drift camera is not
	/// blocked.
	/// </summary>
	private TrackRange followCamDramaticExceptionRange = null;

	PassengerIcon passengerIcon;

	private PerformancePopup performancePopupPlayer;
	private PerformancePopup performancePopupEnemy;
	
	CarSoundController csController;
	
	/// <summary>
	/// -1 means no passenger. The voice coroutines play only when the id is above 0.
	/// </summary>
	public int passengerGirlId = -1;
	public int passengerGirlSkillId = -1;
	
	/// <summary>
	/// Both grades are read from battleStart near the end of Start; they keep 1 when there is no
	/// battleStart.
	/// </summary>
	public int playerCarGrade = 1;
	public int enymyCarGrade = 1;
	/// <summary>
	/// FinishRace(false) clears this when the opponent reaches the goal.
	/// </summary>
	public bool battleResultIsOpponentRetired = true; // Opponent의 경우 기본적으로 Failure로 설정. BattleResult에서는 db 정보 필요안하므로..

	/// <summary>
	/// AddBalancePoint fills these two fields. balanceFactor receives the reference amount of each
	/// event, and currentBalancePoint receives what was actually earned.
	/// </summary>
	public float currentBalancePoint = 0f;
	public float balanceFactor = 0f;

	public bool isNewbieBattle = false;
	
	public bool IsFinished = false;
	
	public Camera driftCamera;
	
	public GameObject skyBoxCamera = null;
	public GameObject skyCylinder = null;
	private static BattleManager instance;
	public BattleCar playerCar;
	public BattleCar enemyCar;
	public Track track;
	
	/// <summary>
	/// Advanced by Time.deltaTime in RACING and END. UpdateVisualRPM treats values under 0.01 as
	/// the first racing frame, UpdateDistanceInfo waits until it passes 3, and OnResetToStart
	/// zeroes it.
	/// </summary>
	public float realRacingTime = 0;
	public bool isBossRace = false;
	
	public bool loadingDone = false;
	public HUD hud;

	/// <summary>
	/// 드리프트 액션 포인트
	/// </summary>
	public List<Vector3> driftActionPoints = new List<Vector3>();
	/// <summary>
	/// Index of the next action point to judge. Only OnDriftButton and the missed-point check in
	/// FixedUpdate advance it, and once it reaches driftActionPoints.Count drift input is ignored.
	/// Even indices are drift entries, judged on press, and odd indices are exits, judged on
	/// release.
	/// </summary>
	public int currentDriftActionPointIndex = 0;

	/// <summary>
	/// Grows with each GOOD-or-better grade and resets on a worse one, unless passenger skill 99919
	/// absorbs the first break. It is shared by OnDriftButton and FixedUpdate.
	/// </summary>
	public int currentComboCount = 0;
	public UILabel situationLabel;
	public UILabel dotLabel;
	public TutorialEffectManager tutorialEffectManager;
	
	/// <summary>
	/// Seconds left in time attack. Start sets it from RaceInfo.TimeLimit, Update counts it down
	/// while racing, and FinishRace copies it into timeAttackUserRemainTime.
	/// </summary>
	float leftTimeInTimeAttackMode = 0f;
	
	public bool enableSkippedCamera = false;

	private Transform playerStartPos;
	private Transform enemyStartPos;

	/// <summary>
	/// Created only for race type 3. The code here lets INHIBIT_QTE and GOOD_TO_GREAT each fire
	/// once per race, checking that their counter is 0 before use.
	/// </summary>
	public Dictionary<EnumRaceBuffType, int> weeklyRaceBuffType2Counter;

	/// <summary>
	/// When set, the first perfect check of the race accepts distances up to perfectDistance + 0.8.
	/// easyCrazyUsed closes that wider window once a press inside the extra band has been used.
	/// </summary>
	private bool isEasyCrazyBattle;
	private bool easyCrazyUsed;

	/// <summary>
	/// Waypoint arrays 2 units to the right of, along, and 2 units to the left of the track centre,
	/// built in SetPath. The cars follow the side lanes, and the centre line locates triggers and
	/// distances.
	/// </summary>
	private Vector3[] rightPath;
	private Vector3[] centerLine;
	private Vector3[] leftPath;

	private CarAttributes playerCarAttr;
	private CarAttributes enemyCarAttr;

	private bool isTestMode;
	/// <summary>
	/// True while a held drift button is rotating the car. Update starts the drift effect when the
	/// button is held during a drift and stops it on release.
	/// </summary>
	private bool driftRotating;
	/// <summary>
	/// Set by the prologue. Any drift input is then accepted regardless of range or press/release
	/// order, graded GREAT, and never counted as the wrong button. The perfect start also always
	/// succeeds.
	/// </summary>
	public bool autoDrift;

	private bool backButtonClickedInTutorial;
	private Popup appQuitPopupInTutorial;

	/// <summary>
	/// UpdateInstrumentPanel adds vibeOffset, from -2 to 1 because the integer Random.Range
	/// excludes its upper bound, to the shown speed. It picks a new offset each time Time.time
	/// passes displaySpeedVibeTime, 0.02 to 0.2 s later.
	/// </summary>
	private float displaySpeedVibeTime;
	private int vibeOffset;

	/// <summary>
	/// Makes Update switch to the goal camera only once per race.
	/// </summary>
	private bool goalCameraChecked;
	public bool alreadySkipped;
	/// <summary>
	/// Time.time when the countdown started. While it is 0, Update lets a tap skip the ready
	/// camera.
	/// </summary>
	public float countStartTime;
	public bool alreadyStartCount;
	public float startEngineTime;
	public bool rpmNeedleStop;
	public bool isPressStartButton;
	/// <summary>
	/// Start needle angle in degrees, 0 to 270. Update maps 270 to 9000 rpm for the engine sound,
	/// and OnStart compares it with the start window.
	/// </summary>
	public float needleZ;

	/// <summary>
	/// Time of the last forward play of the close-distance tween; UpdateDistanceInfo waits 3 s
	/// after it before changing that tween again.
	/// </summary>
	private float lastDistanceInfoChangeTime;

	public List<double> driftTimeLog;
	public List<double> speedLog;

	/// <summary>
	/// Number of PERFECT grades still allowed. SetPath sets it to floor(20% of the action points),
	/// so 12 points give 2; once it reaches 0, further PERFECTs are lowered to GREAT.
	/// </summary>
	private int perfectMaxNum;

	public bool isDriftButtonPressed;
	public bool currentDriftIsRight;
	public bool wrongDriftButtonPressed;

	/// <summary>
	/// After the first dramatic drift camera is chosen, Update does not choose it again outside the
	/// prologue.
	/// </summary>
	private bool driftDramaticCameraDirty;
	/// <summary>
	/// Set when an entry point is judged or a point is missed. Update consumes it once the car has
	/// entered that point and set its drift info, then switches to the drift camera.
	/// </summary>
	private bool driftCameraWaiting;

	public BattleAchListener listener = new BattleAchListener();

	/// <summary>
	/// Perfect window in distance units. OnDriftButton passes it by ref to the PERFECT car effect
	/// on every call, so that effect can change it.
	/// </summary>
	float perfectDistance = 0.07f;
	/// <summary>
	/// Grade of the last judged point. Update uses it to pick the dramatic camera and to start the
	/// drift effect.
	/// </summary>
	GRADE_TYPE currentDriftActionGrade = GRADE_TYPE.BAD;
	bool isPlayerWin = true;
	/// <summary>
	/// Time scale saved when the app pauses and restored when it resumes.
	/// </summary>
	float lastTimeScale = 1f;
	
	/// <summary>
	/// Procs keyed by ECarEffect id and filled by ApplyCarEffectOnDrift. Dictionary.Add throws if
	/// the car lists the same effect id twice.
	/// </summary>
	Dictionary<int, MyCarEffect> effectApplier= new Dictionary<int, MyCarEffect>();

	/// <summary>
	/// Balance points indexed by (int)GRADE_TYPE. AddBalancePoint divides an entry by the action
	/// point count, so over a whole track the drifts add up to one entry's worth.
	/// </summary>
	float[] gradePoint = new float[] { 0, 0, 0, 200, 200, 300, 400, 500 };
	
	/// <summary>
	/// A successful perfect start adds 100 to currentBalancePoint; every start adds 50 to
	/// balanceFactor. A booster use adds usingBoosterPoint to the points and half of it to the
	/// factor.
	/// </summary>
	float startBoosterPoint = 100;
	public float usingBoosterPoint = 100;

	public enum BALANCE_POINT_TYPE
	{
		PERFECT_START = 0,
		DRIFT,
		USE_BOOSTER,
	}

	public enum BattleActionResult
	{
		NONE = 0,
		EXCELLENT = 1,
		PERFECT = 2,
		GOOD = 3,
		BAD = 4,
		MISS = 5,
	}

	/// <summary>
	/// Needle window for a perfect start, open at both ends. The defaults are 180 to 210, the
	/// tutorial uses 150 to 240, and regular races use the car type's bounds times 30.
	/// </summary>
	float startMinRPM = 180f;
	float startMaxRPM = 210f;

	/// <summary>
	/// Finds the GameObject named "BattleManager" on first use and caches its component. Returns
	/// null while no such object exists. OnDestroy clears the cache so the next battle scene
	/// searches again.
	/// </summary>
	public static BattleManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject managerObject = GameObject.Find("BattleManager");
				if (managerObject)
				{
					instance = managerObject.GetComponent<BattleManager>();
				}
				else
				{
					return null;
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Falls back to zone 15 when there is no battleStart or no race info.
	/// </summary>
	public int ZoneId
	{
		get
		{
			if (GameData.Instance != null && GameData.Instance.battleStart != null && GameData.Instance.battleStart.HasRaceInfo)
			{
				return GameData.Instance.battleStart.RaceInfo.ZoneId;
			}
			return 15;
		}
	}

	/// <summary>
	/// PERFECT_START counts isSuccess; DRIFT divides by the number of action points, so with 10
	/// points each drift adds gradePoint[GOOD]/10 to the factor and gradePoint[grade]/10 to the
	/// points. USE_BOOSTER always counts as earned. DRIFT ignores isSuccess.
	/// </summary>
	public void AddBalancePoint(BALANCE_POINT_TYPE type, bool isSuccess = true, GRADE_TYPE grade = GRADE_TYPE.NONE)
	{
		switch( type )
		{
			case BALANCE_POINT_TYPE.PERFECT_START:
				balanceFactor += startBoosterPoint * 0.5f;
				if( isSuccess )
				{
					currentBalancePoint += startBoosterPoint;
				}
				break;

			case BALANCE_POINT_TYPE.DRIFT:
				// The reference amount is always the GOOD entry, so a run of all-GOOD drifts earns
				// exactly the factor.
				balanceFactor += gradePoint[(int)GRADE_TYPE.GOOD] / driftActionPoints.Count;
				currentBalancePoint += gradePoint[(int)grade] / driftActionPoints.Count;
				break;

			case BALANCE_POINT_TYPE.USE_BOOSTER:
				balanceFactor += usingBoosterPoint * 0.5f;
				currentBalancePoint += usingBoosterPoint;
				break;
		}
	}
	#region EVENT_FUNCTION
	/// <summary>
	/// Resets the logs, tells the shared background music object to enter battle mode, and turns on
	/// the sky objects when the option is set. OnDestroy reverses the music call.
	/// </summary>
	private void Awake()
	{
		driftTimeLog = new List<double>();
		speedLog = new List<double>();

		
		GameObject singletonAudio = GameObject.Find("InstanceOf_SingletonAudio");
		if( null != singletonAudio )
		{
			BGMMain bgm = singletonAudio.GetComponentInChildren<BGMMain>();
			if( null != bgm )
				bgm.EnterBattle( true );
		}
		
		// Both sky objects are scene references and must be assigned whenever useSkyCylinder is
		// on.
		if (OptionManager.useSkyCylinder)
		{
			skyBoxCamera.SetActive(true);
			skyCylinder.SetActive(true);
		}

		followCamDramaticExceptionRange = null;
	}
	
	private void OnDestroy()
	{
		// Pause, TogglePause and the goal slow motion change Time.timeScale globally, so it is
		// reset here before the next scene runs.
		Time.timeScale = 1f;

		driftTimeLog = new List<double>();
		speedLog = new List<double>();
		
		GameObject singletonAudio = GameObject.Find("InstanceOf_SingletonAudio");
		if( null != singletonAudio )
		{
			BGMMain bgm = singletonAudio.GetComponentInChildren<BGMMain>();
			if( null != bgm )
				bgm.EnterBattle( false );
		}
		

		instance = null;
	}

	/// <summary>
	/// Runs as a coroutine: it waits for data, sets up the mode, and then places and introduces
	/// both cars. The order matters, because SetPath and everything after it read the track and
	/// cars that InitializeScenarioBattle creates.
	/// </summary>
	System.Collections.IEnumerator Start()
	{
		EffectManager.Instance.ClearCubemap();

		
		tutorialEffectManager = (TutorialEffectManager)FindObjectOfType(typeof(TutorialEffectManager));
		HOTween.Init(true, true, true);

		// Starts the network if not logged in. OnEndRaceSend later waits for the Logined state
		// before it sends the result.
		if (Session.Instance.curState != Session.SN_State.Logined)
			Session.Instance.StartNetwork();
		
		// Polls every 0.01 s until game data is loaded, since the rest of the method reads
		// GameData.Instance.battleStart.
		while (!GameData.Instance.IsLoaded)
		{
			yield return new WaitForSeconds(0.01f);
		}
		// Any exception from this UI setup is caught and ignored, so loading continues without it.
		try
		{
			UIManager.GetInstance().hud.SetButtonCallbackTarget(this.gameObject);
			UIManager.GetInstance().ReplaceSubScene(BATTLE_SUB_SCENES.BS_EMPTY, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
			UIManager.GetInstance().HideHUD();
		}
		catch (System.Exception ex)
		{
		}


		// Without battleStart, battleMode keeps its serialized value. With it, RaceMode 2, 3 and 4
		// choose time attack, nitro and chase, and any other value gives SCENARIO;
		// InitializeScenarioBattle may then override this with TUTORIAL or PROLOGUE based on
		// RaceType.
		IsRealtimeMultiPlay = false;
		if (GameData.Instance.battleStart != null)
		{
			battleMode = BATTLE_MODE.SCENARIO;
			switch (GameData.Instance.battleStart.RaceInfo.RaceMode)
			{
				case 2:
					battleMode = BATTLE_MODE.TIME_ATTACK;
					break;
				case 4:
					battleMode = BATTLE_MODE.CHASE;
					break;
				case 3:
					battleMode = BATTLE_MODE.NITRO;
					break;
			}
			if (GameData.Instance.battleStart.IsMultiPlay)
			{
				IsRealtimeMultiPlay = true;
			}
		}
		hud = UIManager.GetInstance().hud;
		battleResultOpponentTime = 0;
		battleResultUserTime = 0;

		// Every mode runs the same initializer. Time attack also loads its time limit and shows it
		// before racing.
		switch (battleMode)
		{
			case BATTLE_MODE.CHASE:
				{
					yield return StartCoroutine(InitializeScenarioBattle());
				}
				break;
			case BATTLE_MODE.TIME_ATTACK:
				{
					yield return StartCoroutine(InitializeScenarioBattle());
					leftTimeInTimeAttackMode = GameData.Instance.battleStart.RaceInfo.TimeLimit;
					SetTimeAttackTime();
				}
				break;
			case BATTLE_MODE.NITRO:
				{
					yield return StartCoroutine(InitializeScenarioBattle());
				}
				break;
			case BATTLE_MODE.SCENARIO:
			case BATTLE_MODE.TUTORIAL:
			case BATTLE_MODE.PROLOGUE:
				{
					yield return StartCoroutine(InitializeScenarioBattle());
				}
				break;
		}

		if (!isPrologue)
		{
			UIManager.GetInstance().HideHUD();	// 튜토리얼 중일 때, guide_mid, guide_skip 메시지 보이지 않는 현상 수정.
		}

		// Cars and track exist from here on. The car types are set before SetPath hands each car
		// its lane.
		UIManager.GetInstance().playerCar = playerCar;

		playerCar.battleCarType = BattleCarType.PLAYER;
		if (enemyCar != null)
			enemyCar.battleCarType = BattleCarType.AI;
		// SetPath also sets perfectMaxNum and driftActionPoints, which grading needs.
		SetPath();
			
		hud.MakeDriftRegions(track.trackData);

		// Only race types 1 and 6 can become an easy crazy battle, and only while the
		// EnableEasyCrazyBattle constant (default 1) is above 0.
		if (GameData.Instance.GetVConstNumber("EnableEasyCrazyBattle", 1) > 0)
		{
			if (GameData.Instance.battleStart.RaceType == 6 || GameData.Instance.battleStart.RaceType == 1)
			{
				isEasyCrazyBattle = GameData.Instance.IsEasyCrazyBattle();
			}
		}


		// Test, tutorial and prologue runs skip performance and start-window setup, so they keep
		// the default or tutorial RPM window.
		if( false == isTestMode
		 && false == IsTutorial
		 && false == isPrologue ) {
			int myCarId = GameData.Instance.battleStart.MyCarInfo.Carid;
			// A server-supplied FinalAttr always wins. Otherwise race type 3 computes total
			// attributes with a different set of flags than other races.
			if( GameData.Instance.battleStart.RaceType == 3 ) 
			{
				playerCarAttr = GameData.Instance.battleStart.MyCarInfo.HasFinalAttr? GameData.Instance.battleStart.MyCarInfo.FinalAttr : GameData.Instance.GetCarTotalAttribute(myCarId, passengerGirlId, true, true, false, false, true, false);
			}
			else
			{
				playerCarAttr = GameData.Instance.battleStart.MyCarInfo.HasFinalAttr? GameData.Instance.battleStart.MyCarInfo.FinalAttr : GameData.Instance.GetCarTotalAttribute(myCarId, passengerGirlId, true, true, true, true, true, true);
			}
			playerCar.SetPerformance(playerCarAttr);
			S_Car mycar = GameData.Instance.GetCarType(GameData.Instance.battleStart.MyCarInfo.Cartype);
			// Converts the car type's start bounds into needle degrees: bounds of 6 and 7 give 180
			// and 210, the same as the defaults.
			startMinRPM = mycar.StartMinRPM*driftActionCheckDistance;
			startMaxRPM = mycar.StartMaxRPM*driftActionCheckDistance;
			int playerDisplayPerformance = CommonFunction.CalculatePerformance(playerCarAttr);
			performancePopupPlayer.SetData(playerCar, GameData.Instance.user.UserInfo.Charname, playerDisplayPerformance, mycar.Grade, passengerGirlId >= 0);

			

			if (IsSoloRace == false)
			{
				enemyCar.SetPerformance(enemyCarAttr);
				S_Car opponent = GameData.Instance.GetCarType(GameData.Instance.battleStart.OpponentCarInfo.Cartype);
				// Name priority: the opponent user's name in realtime multiplay, then an explicit
				// OpponentName, then the car name with its postfix.
				string enemyName = GameData.Instance.GetCarNameWithPostfix(GameData.Instance.battleStart.OpponentCarInfo);
				if( IsRealtimeMultiPlay && GameData.Instance.battleStart.HasOpponentUserInfo ) {
					enemyName = GameData.Instance.battleStart.OpponentUserInfo.Charname;
				}
				else if( GameData.Instance.battleStart.HasOpponentName ) {
					enemyName = GameData.Instance.battleStart.OpponentName;
				}
				performancePopupEnemy.SetData(enemyCar, enemyName, CommonFunction.CalculatePerformance(enemyCarAttr), opponent.Grade);
			}
		}
		
		// The start window marker is shown in the tutorial, for cars of grade 2 or lower, or with
		// passenger skill 24. For 180 to 210 the fill is 30/360, about 0.083, and the rotation is
		// 180 - 180 = 0 degrees.
		if( IsTutorial
		 || ( GameData.Instance.battleStart != null
			 && ( GameData.Instance.GetCarType(GameData.Instance.battleStart.MyCarInfo.Cartype).Grade <= 2 || GameData.Instance.battleStart.PassengerSpecialSkill == 24) )
		) {
			hud.perfectRangeMarker.enabled = true;
			hud.perfectRangeMarker.fillAmount = (startMaxRPM - startMinRPM)/360f;
			hud.perfectRangeMarker.transform.localRotation = Quaternion.Euler(0, 0, (180f-startMinRPM));
	    }
		
		// The cars are placed only after InitializeCar moved them apart for shadows; these start
		// positions are final.
		playerCar.transform.position = playerStartPos.position;
		playerCar.transform.rotation = playerStartPos.rotation;
		playerCar.Initialize();
		if (IsSoloRace == false)
		{
			enemyCar.transform.position = enemyStartPos.position;
			enemyCar.transform.rotation = enemyStartPos.rotation;

			// Each car is linked to the other before Initialize runs.
			playerCar.opponentCar = enemyCar;
			enemyCar.opponentCar = playerCar;
			enemyCar.Initialize();
		}
		
		followCamera.Initialize(playerCar, enemyCar);
		TrackCamera tpc = followCamera.gameObject.GetComponent<TrackCamera>();
		if( null != tpc ) {
			tpc.track = track;
		}

		// Boss and chase intros skip the performance popups at once. Other modes play the ready
		// camera, and only single-player non-tutorial races show the girl-appear sub scene.
		if( true == isBossRace ) {
			followCamera.StartBossCameraAnimation();
			OnEndPerformancePopup();
			SoundManager.Instance.PlayTier("se_bossenter", null, 2.9f);
		}
		else if (battleMode == BATTLE_MODE.CHASE)
		{
			followCamera.StartChaseCameraAnimation();
			OnEndPerformancePopup();
		}
		else
		{
			if (true == IsTutorial) {
				TutorialManager.Instance.NextStep(true);
			}
			else if( false == IsRealtimeMultiPlay ) {
				UIManager.GetInstance().ReplaceSubScene(BATTLE_SUB_SCENES.BS_GIRLAPPEAR, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
			}
			followCamera.PlayCameraAnimation("ready_camera_01");
		}

		hud.playerPerformance.text = playerCar.nTotalPerformance.ToString();
		if (this.IsSoloRace == false)
		{
			hud.enemyPerformance.text = enemyCar.nTotalPerformance.ToString();
		}

		// The starting booster count from the server is applied to the car, the HUD and the car's
		// B count in the same way.
		if( GameData.Instance.battleStart != null ) {
			int boosterCnt = GameData.Instance.battleStart.NitroReadyNum;
			playerCar.SetBoosterCount(boosterCnt);
			hud.SetBooster(boosterCnt);
			playerCar.SetBCount(boosterCnt);
		}

		// The drift camera rides 5 units above the player car and looks straight down.
		driftCamera.transform.parent = playerCar.transform;
		driftCamera.transform.transform.localPosition = Vector3.up * 5f;
		driftCamera.transform.transform.localRotation = Quaternion.Euler(90, 0, 0);

		battleResultScore = 0;
		
		// loadingDone and READY are set only after cameras and cars are ready, so Update's needle
		// logic never runs on missing objects.
		followCamera.SetEnableCamera(true);
		loadingDone = true;
		raceState = RACE_STATE.READY;

		if( GameData.Instance.battleStart != null ) {
			playerCarGrade = CommonFunction.GetCarGrade(GameData.Instance.battleStart.MyCarInfo);
			enymyCarGrade = CommonFunction.GetCarGrade(GameData.Instance.battleStart.OpponentCarInfo);			
		}

		// Effects are registered once here, after loading, so the first drift press already sees
		// them.
		ApplyCarEffectOnDrift();
		// The prologue skips the countdown. It sets RACING directly, starts both cars at speed 50
		// and shows the booster button; it needs an enemy car.
		if( isPrologue ) {
			alreadySkipped = true;
			followCamera.OnRaceStart(false);
			autoDrift = true;
			raceState = RACE_STATE.RACING;
			playerCar.OnStart();
			enemyCar.OnStart();

			hud.startButton.SetActive(false);
			hud.boosterButton.SetActive(true);
			playerCar.raceSim.realSpeed = 50f;
			playerCar.raceSim.speed = 50f;

			enemyCar.raceSim.realSpeed = 50f;
			enemyCar.raceSim.speed = 50f;

			yield return StartCoroutine(hud.IStartPrologueStartEffect());
			hud.AddBoosterChargeGauge(3.0f);
		}
		yield return null;
	}

	/// <summary>
	/// Builds three lanes from the track and finds, by brute force over every centre-line waypoint,
	/// the one nearest each drift trigger and the one nearest the goal. It then places each action
	/// point 2 units sideways from its trigger, towards the player's lane. Finally it passes lane,
	/// centre line, total length and indices to each car.
	/// </summary>
	void SetPath() {
		int _pointCount = 100;
		float OFFSETX = 2f;

		rightPath = BattleHelper.GetTrackWayPoints(track, OFFSETX);
		leftPath = BattleHelper.GetTrackWayPoints(track, -OFFSETX);

		centerLine = BattleHelper.GetTrackWayPoints(track, 0);

		//find trigger index number
		float[] nearestDist = new float[track.driftActionTriggersList.Count];
		// Every trigger starts at infinity, so any waypoint replaces it on the first pass.
		for (int i = 0; i < track.driftActionTriggersList.Count; i++)
		{
			nearestDist[i] = float.PositiveInfinity;
		}
		int[] triggerIndex = new int[track.driftActionTriggersList.Count];

		// The goal search starts at 99999, so a goal farther than that from every waypoint would
		// keep index 0.
		float nearestGoalDist = 99999f;
		int goalIndex = 0;

		int wayIndex = 0;
		foreach (Vector3 v in centerLine)
		{
			for (int i = 0; i < track.driftActionTriggersList.Count; i++)
			{
				if ((track.driftActionTriggersList[i].transform.position - v).magnitude < nearestDist[i])
				{
					nearestDist[i] = (track.driftActionTriggersList[i].transform.position - v).magnitude;
					triggerIndex[i] = wayIndex;

				}
			}

			if ((track.goalTrigger.transform.position - v).magnitude < nearestGoalDist)
			{
				nearestGoalDist = (track.goalTrigger.transform.position - v).magnitude;
				goalIndex = wayIndex;
			}
			
			wayIndex++;
		}

		driftActionPoints = new List<Vector3>();
		//center가장 가까운 지점 --> 화살표 방향으로 OFFSETX만큼 옆으로 지정
		for (int i = 0; i < track.driftActionTriggersList.Count; i++)
		{
			// Direction of the centre-line segment ending at the trigger's nearest waypoint. This
			// needs triggerIndex[i] of at least 1, because waypoint 0 has no predecessor.
			var direction = centerLine[triggerIndex[i]] - centerLine[triggerIndex[i] - 1];
			direction.Normalize();
			// Side choice: for a forward of (0,0,1), dir -1 gives Cross((0,0,-1), up) = (1,0,0),
			// to the right, which matches the right lane used when MyPosition is 0. dir 1 gives
			// (-1,0,0), to the left.
			float dir = -1;
			if( null != GameData.Instance && null != GameData.Instance.battleStart )
			{
				dir = GameData.Instance.battleStart.MyPosition == 0 ? -1:1;
			}	
			var right = Vector3.Cross(dir*direction, Vector3.up);
			
			driftActionPoints.Add(track.driftActionTriggersList[i].transform.position + right * OFFSETX);
		}
			
		// With fewer than 5 action points this is 0, so no PERFECT grade is ever kept.
		perfectMaxNum = Mathf.FloorToInt(driftActionPoints.Count*0.2f);
		
		float totalDistance = 0f;
		var forwardDistance = 0f;
		var resultDistance = 0f;

		// Sums segment lengths up to the goal waypoint. The flag flips each time i passes the next
		// trigger's waypoint, which assumes the trigger list is in track order. Only totalDistance
		// leaves this method.
		bool isForward = true;
		int nextAction = 0;
		for (int i = 0; i < goalIndex; i++)
		{
			if( triggerIndex.Length > nextAction && triggerIndex[nextAction] < i)
			{
				nextAction++;
				isForward = !isForward;
			}

			float dist = Vector3.Distance(centerLine[i], centerLine[i + 1]);
			
			totalDistance += dist;
			if (isForward)
				resultDistance += dist;
			else
				forwardDistance += dist;
		}
	
		// MyPosition 0 puts the player on the right lane and the opponent on the left; any other
		// value swaps them. A solo race passes no lane to an opponent.
		var forwardPoints = rightPath;
		var backwardPoints = leftPath;

		if( null != GameData.Instance && null != GameData.Instance.battleStart )
		{
			forwardPoints = GameData.Instance.battleStart.MyPosition == 0 ? rightPath : leftPath;
			if( !IsSoloRace )
				backwardPoints = GameData.Instance.battleStart.MyPosition == 0 ? leftPath : rightPath;
		}


		playerCar.SetPathPoints(forwardPoints, centerLine, totalDistance, triggerIndex, goalIndex);

		if (IsSoloRace == false)
			enemyCar.SetPathPoints(backwardPoints, centerLine, totalDistance, triggerIndex, goalIndex);
	}

	void SetPassengerInfo()
	{
		passengerIcon = FindObjectOfType(typeof(PassengerIcon)) as PassengerIcon;

		// Passenger setup: with an id of 0 or more, it attaches the model, sets the icon and
		// cut-in, reads familiarity, and loads the special skill, where skill 24 adds the judge
		// beam. With no passenger, or a negative id, the icon object is destroyed.
		if (GameData.Instance.battleStart.HasPassenger)
		{
			passengerGirlId = GameData.Instance.battleStart.Passenger;
			if (passengerGirlId > -1)
			{
				playerCar.AttachPassengerModel();
				if (passengerIcon != null)
					passengerIcon.SetGirl(passengerGirlId);

				MyGirlInfo girl = GameData.Instance.GetMyGirlInfo(passengerGirlId);
				passengerGirlFamiliarityLevel = GameData.Instance.GetFamiliarityLevel(passengerGirlId);
				UIManager.GetInstance().hud.SetCutInGirl(passengerGirlId);

				if (GameData.Instance.battleStart.HasPassengerSpecialSkill)
				{
					passengerGirlSkillId = GameData.Instance.battleStart.PassengerSpecialSkill;
					passengerGirlSkillCounter = 0;
					if (passengerGirlSkillId == 24)
					{
						SetJudgeBeam();
						
					}
				}
			}
			else
			{
				Destroy(passengerIcon.gameObject);
			}
		}
		else
		{
			Destroy(passengerIcon.gameObject);
		}
	}

	public bool IsPlayerCarInRestrictedRange( Vector2 testRange ) {
		if( followCamDramaticExceptionRange == null ) {
		    return false;
		}

        // Tests whether the track range [d + x, d + y] intersects the restricted range, where d is
        // the player's road distance. Update passes (-50, 100), so at d = 300 it checks 250 to
        // 400.
        return followCamDramaticExceptionRange.Intersection((float)playerCar.realPassedRoadDistance + testRange.x,
                                                            (float)playerCar.realPassedRoadDistance + testRange.y);
	}
	
	public void SetJudgeBeam()
	{
		// Loads the beam prefab, parents it to the player car with an identity local transform,
		// and starts its animation.
		GameObject beam = GameObjectBrivavel.Instantiate (ResourceManager.Instance.Load ("Prefabs/Battle/beam_red")) as GameObject;
		beam.transform.parent = playerCar.gameObject.transform;
		beam.transform.localPosition = Vector3.zero;
		beam.transform.localRotation = Quaternion.identity;
		beam.transform.localScale = Vector3.one;
		beam.GetComponent<Animator> ().Play ("beam_red");
	}
	/// <summary>
	/// 드리프트 액션 포인트를 기즈모로 그림
	/// </summary>
	void OnDrawGizmos()
	{
		// Each action point is drawn as a 0.3-radius sphere lifted 0.2 above the point.
		if (driftActionPoints == null)
		{
			return;
		}

		foreach (Vector3 point in driftActionPoints)
		{
			Gizmos.DrawSphere(point + new Vector3(0, 0.2f, 0), 0.3f);
		}
	}
	
	public bool IsTutorialDucking()
	{
		// True only in the tutorial while TutorialManager reports ducking.
		if( !IsTutorial )
			return false;

		if (TutorialManager.Instance && TutorialManager.Instance.isTutorialDuck)
			return true;

		return false;
	}

	TrackBuilderBase CreateTrackBuilder(int theme, int lightingIndex)
	{	
		// The theme index wraps at 17, and 16 (or a negative remainder) falls through to the last
		// builder. For example, theme 20 becomes 3, which gives TrackBuilder variant 1.
		theme = theme % 17;

		if (theme == 0)
		{
			return new TrackBuilder_CA(lightingIndex, 1);
		}
		else if (theme == 1)
		{
			return new TrackBuilder_CA(lightingIndex, 2);
		}
		else if (theme == 2)
		{
			return new TrackBuilder_CA(lightingIndex, 3);
		}
		else if (theme == 3)
		{
			return new TrackBuilder(lightingIndex, 1);
		}
		else if (theme == 4)
		{
			return new TrackBuilder(lightingIndex, 2);
		}
		else if (theme == 5)
		{
			return new TrackBuilder(lightingIndex, 3);
		}
		else if (theme == 6)
		{
			return new TrackBuilder_LO(lightingIndex, 1);
		}
		else if (theme == 7)
		{
			return new TrackBuilder_LO(lightingIndex, 2);
		}
		else if (theme == 8)
		{
			return new TrackBuilder_LO(lightingIndex, 3);
		}
		else if (theme == 9)
		{
			return new TrackBuilder_CI(lightingIndex, 1);
		}
		else if (theme == 10)
		{
			return new TrackBuilder_HW(lightingIndex, 1);
		}
		else if (theme == 11)
		{
			return new TrackBuilder_HW(lightingIndex, 2);
		}
		else if (theme == 12)
		{
			return new TrackBuilder_HW(lightingIndex, 3);
		}
		else if (theme == 13)
		{
			return new TrackBuilder_HW(lightingIndex, 4);
		}
		else if (theme == 14)
		{
			return new TrackBuilder_VG(lightingIndex, 1);
		}
		else if (theme == 15)
		{
			return new TrackBuilder_HWN(lightingIndex, 1);
		}

		return new TrackBuilder_CAN(lightingIndex, 1);
	}
	
	System.Collections.IEnumerator BuildTrack()
	{
		bool bRebuildTrack = true;
		TrackInfo trackInfo = null;
		TrackBuilderBase trackBuilder = null;

		// With no battleStart, a test run uses track 32; otherwise it uses the race track from
		// battleStart.
		if (GameData.Instance.battleStart == null)
		{
			if (trackInfo == null)
				trackInfo = GameData.Instance.GetTrack(32);
		}
		else if ( GameData.Instance.battleStart != null && GameData.Instance.battleStart.HasTrack)
		{
			trackInfo = GameData.Instance.GetRaceTrack(GameData.Instance.battleStart.Track);
		}

		if (bRebuildTrack)
		{
			if (trackBuilder == null)
				trackBuilder = CreateTrackBuilder(trackInfo.Thema, trackInfo.LightingIndex);

			trackBuilder.Track.trackData.Set(trackInfo);

			// Loading progress reserves 0 to 20 for earlier work and maps the builder's 0 to 100
			// into 20 to 100.
			int preloadPercent = 20;
			int percent = 0;

			while (trackBuilder.BuildStep(ref percent))
			{
				// A builder value of 50 gives ceil(50 × 0.8 + 20) = 60.
				int p = Mathf.CeilToInt((percent * ((100 - preloadPercent) / 100f)) + preloadPercent);
				GameEvent.Instance.onLoadingProgress("Building Track ", p);
				yield return null;
			}

			track = trackBuilder.Track;

			if (FPSDisplay.Instance != null)
			{
				FPSDisplay.Instance.InitReport(trackInfo.TrackId.ToString());
			}
		}

		// Used only if building produced no track: the prebuilt track object is looked up by name.
		if (track == null)
		{
			track = GameObject.Find("BT_Track_01_01").GetComponent<Track>();
		}
		GameEvent.Instance.onLoadingProgress("Loading ", 90);
		yield return null;
	}
	
	private CarInfo CreateCarInfo( string cartype, string colortable, int colortableindex )
	{
		// Returns null without GameData; otherwise builds a car description from a car type name,
		// a colour table and an index, for the tutorial and test cars.
		GameData gData = GameData.Instance;
		if( null == gData )
		{
			return null;
		}

		CarInfo.Builder car = CarInfo.CreateBuilder();
		car.SetCartype( gData.GetCarTypeID( cartype ) );
		car.SetColorIndex( colortableindex );
		car.SetColorTable( colortable );
		
		return car.Build();
	}
	
	System.Collections.IEnumerator InitializeScenarioBattle()
	{
		// Loads the track and both cars for the current mode, then runs the shared tail: sound
		// controller, attached cameras, passenger, buffs, size scaling, voice cache and cleanup.
		// Each branch follows the same pattern: build the track, load each car prefab
		// asynchronously, instantiate it, name it CAR_Player or CAR_Enemy, run InitializeCar,
		// colour it, and set the start positions.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, null, LoadingDialog.preLoadingTip);
		listener.InitCurrentCount();

		// Popups are assigned by their isPlayer flag; if several of one kind exist, the last one
		// found is used.
		var popups = FindObjectsOfType(typeof(PerformancePopup));
		foreach (PerformancePopup p in popups)
		{
			if (p.isPlayer)
			{
				performancePopupPlayer = p;
			}
			else
			{
				performancePopupEnemy = p;
			}
		}
		
		// RaceType 2 forces the tutorial and RaceType 7 the prologue, overriding the RaceMode
		// choice made in Start.
		if( null != GameData.Instance.battleStart)
		{
			if( GameData.Instance.battleStart.RaceType == 2 )
			{
				battleMode = BATTLE_MODE.TUTORIAL;
			}
			else if( GameData.Instance.battleStart.RaceType == 7 )
			{
				battleMode = BATTLE_MODE.PROLOGUE;
				GameData.Instance.TraceMATEvent("TRACE_START_PROLOGUE");
			}
		}
		
		if (battleMode == BATTLE_MODE.TUTORIAL)
		{
			yield return StartCoroutine(BuildTrack());
			isNewbieBattle = true;
			{
				CarInfo carInfo = CreateCarInfo("BENZ_SLK200", "slk200Color",10);
				{
					UnityEngine.Object obj = null;
					// The load callback stores the result in obj; if it stays null, no car is
					// created and code that needs the car will fail later.
					yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(carInfo.BattlePrefabPath(), (_obj, param)=>obj=_obj));
					if( obj != null )
					{
						playerCar = (GameObjectBrivavel.Instantiate(obj) as GameObject).GetComponent<BattleCar>();
						playerCar.gameObject.name = "CAR_Player";
						InitializeCar(playerCar);
						playerCar.SetCarLight(true);
	
						CarColor pColor = playerCar.gameObject.GetComponent(typeof(CarColor)) as CarColor;
						if( null != pColor )
						{
							pColor.SetColor( carInfo );
							pColor.SetDecal( carInfo );
							pColor.SetNumPlateText("Drift Girls");
						}
					}
				}
			}

			{
				CarInfo carInfo = CreateCarInfo("BMW_M3", "m3Color", 9);
				{
					UnityEngine.Object obj = null;
					yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(carInfo.BattlePrefabPath(), (_obj, param)=>obj=_obj));
					if( obj != null )
					{
						enemyCar = (GameObjectBrivavel.Instantiate(obj) as GameObject).GetComponent<BattleCar>();
						enemyCar.gameObject.name = "CAR_Enemy";
						InitializeCar(enemyCar);
						playerCar.SetCarLight(true);
	
						CarColor pColor = enemyCar.gameObject.GetComponent(typeof(CarColor)) as CarColor;
						if( null != pColor )
						{
							pColor.SetColor( carInfo );
							pColor.SetDecal( carInfo );
							pColor.SetNumPlateText("Tutorial");
						}
					}
				}
			}

			GameObject tutorialEffect = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Battle/TutorialManager")) as GameObject;
			tutorialEffect.name = "TutorialManager";


			passengerIcon = FindObjectOfType(typeof(PassengerIcon)) as PassengerIcon;
			// Destroying the component only removes PassengerIcon; its GameObject stays in the
			// scene.
			Destroy(passengerIcon);

			// The tutorial uses a wider start window of 150 to 240 degrees.
			startMinRPM = 150f;
			startMaxRPM = 240f;
			
			playerStartPos = track.playerStartPos;
			enemyStartPos = track.enemyStartPos;
			
			hud.menuButton.SetActive(false);
			hud.ArrangeBattleButtonPlacement(BATTLE_BUTTON_PLACEMENT.DEFAULT);
		}
		else if (battleMode == BATTLE_MODE.PROLOGUE)
		{
			// The HUD is shown before the prologue builds its track, and the prologue effect panel
			// is switched on.
			UIManager.GetInstance().ShowHUD();	// 프롤로그중 Audio Volume 세팅창에서 Test Drive 종료 후, HUD안보이던 현상 수정.
			hud.prologueEffectPanel.gameObject.SetActive(true);

			yield return StartCoroutine(BuildTrack());
			hud.menuButton.SetActive(false);
			isNewbieBattle = true;
			{
				CarInfo carInfo = GameData.Instance.battleStart.MyCarInfo;
				{
					UnityEngine.Object obj = null;
					yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(carInfo.BattlePrefabPath(), (_obj, param) => obj = _obj));
					if( obj != null )
					{
						playerCar = (GameObjectBrivavel.Instantiate(obj) as GameObject).GetComponent<BattleCar>();
						playerCar.gameObject.name = "CAR_Player";
						InitializeCar(playerCar);
						playerCar.SetCarLight(true);
	
						CarColor pColor = playerCar.gameObject.GetComponent(typeof(CarColor)) as CarColor;
						if( null != pColor )
						{
							pColor.SetColor( carInfo );
							pColor.SetDecal( carInfo );
							pColor.SetNumPlateText("Drift Girls");
						}
					}
				}
			}
			{
				CarInfo carInfo = GameData.Instance.battleStart.OpponentCarInfo;
				{
					UnityEngine.Object obj = null;
					yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(carInfo.BattlePrefabPath(), (_obj, param) => obj = _obj));
					if( obj != null )
					{
						enemyCar = (GameObjectBrivavel.Instantiate(obj) as GameObject).GetComponent<BattleCar>();
						enemyCar.gameObject.name = "CAR_Enemy";

						InitializeCar(enemyCar);
						playerCar.SetCarLight(true);
	
						CarColor pColor = enemyCar.gameObject.GetComponent(typeof(CarColor)) as CarColor;
						if( null != pColor )
						{
							pColor.SetColor( carInfo );
							pColor.SetDecal( carInfo );
							pColor.SetNumPlateText("Tutorial");
						}
					}
				}
			}

			passengerIcon = FindObjectOfType(typeof(PassengerIcon)) as PassengerIcon;
			Destroy(passengerIcon);

			playerStartPos = track.playerStartPos;
			enemyStartPos = track.enemyStartPos;
		}
		else if (null == GameData.Instance.battleStart) 
		{
			// No battleStart means a test run: sound effects at full volume, fixed cars, and
			// isTestMode set, so race actions are not logged.
			VolumeManager.volEffect = 1f;
			isTestMode = true;
			yield return StartCoroutine(BuildTrack());

			string carModel = "PORSCHE_911_GT2";
			string colorTable = "r8Color";
			int colorIndex = 1;

			{
				CarInfo carInfo = CreateCarInfo(carModel, colorTable, colorIndex);
				{
					UnityEngine.Object obj = null;
					yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(carInfo.BattlePrefabPath(), (_obj, param)=>obj=_obj));
					if( obj != null )
					{
						playerCar = (GameObjectBrivavel.Instantiate(obj) as GameObject).GetComponent<BattleCar>();
						playerCar.gameObject.name = "CAR_Player";
                        InitializeCar(playerCar);

						CarColor pColor = playerCar.gameObject.GetComponent(typeof(CarColor)) as CarColor;
						if( null != pColor )
						{
							pColor.SetColor( carInfo );
							int EditorDecal = 0;
							pColor.SetDecal( carInfo, EditorDecal );
							pColor.SetNumPlateText("Drift Girls");
						}
					}
				}
			}
			{
				string enemyCarModel = "PORSCHE_911_GT2";
				string enemyColorTable = "r8Color";
				int enemyColorIndex = 1;
				
				CarInfo carInfo = CreateCarInfo(enemyCarModel, enemyColorTable, enemyColorIndex);
				{
					UnityEngine.Object obj = null;
					yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(carInfo.BattlePrefabPath(), (_obj, param)=>obj=_obj));
					if( obj != null )
					{
						enemyCar = (GameObjectBrivavel.Instantiate(obj) as GameObject).GetComponent<BattleCar>();
						enemyCar.gameObject.name = "CAR_Enemy";
    	                InitializeCar(enemyCar);
						CarColor pColor = enemyCar.gameObject.GetComponent(typeof(CarColor)) as CarColor;
						if( null != pColor )
						{
							pColor.SetColor( carInfo );
							int EditorDecal = 0;
							pColor.SetDecal( carInfo, EditorDecal );
							pColor.SetNumPlateText("Drift Girls");
						}
					}
				}
			}

			// The test run then fills battleStart, so the later code that reads it (SetPath, the
			// race type checks, the voice cache) finds a value.
			passengerGirlId = 20202;
			GameData.Instance.battleStart = MsgBattleStartAns.CreateBuilder()
				.SetMyCarInfo(CarInfo.CreateBuilder()
				              .SetCartype( 11002 )
				              .SetColorIndex( 2 )
				              .Build())
				.SetOpponentCarInfo(CarInfo.CreateBuilder()
				                    .SetCartype( 11002 )
				                    .SetColorIndex( 4 )
				                    .Build())
				.SetPassenger( passengerGirlId )
				.Build();

			passengerIcon = FindObjectOfType(typeof(PassengerIcon)) as PassengerIcon;

			UIManager.GetInstance().SetRaceMode(battleMode);

			performancePopupPlayer.SetData(playerCar, "Player", (int)playerCar.nTotalPerformance, 5);
			performancePopupEnemy.SetData(enemyCar, "Enemy", (int)enemyCar.nTotalPerformance, 5);
	
			passengerGirlFamiliarityLevel = 4;
			UIManager.GetInstance().hud.SetCutInGirl(passengerGirlId);

			isBossRace = false;

			OnStartYourEngines();

			playerStartPos = track.playerStartPos;
			enemyStartPos = track.enemyStartPos;
		}
		else
		{
			yield return StartCoroutine(BuildTrack());
			isBossRace = GameData.Instance.battleStart.HasBoss;

			// Player Init.
			CarInfo myCarInfo = GameData.Instance.battleStart.MyCarInfo;
			{
				UnityEngine.Object obj = null;
				yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(myCarInfo.BattlePrefabPath(), (_obj, param)=>obj=_obj));
				if( obj != null )
				{
					playerCar = ( GameObjectBrivavel.Instantiate( obj ) as GameObject ).GetComponent<BattleCar>();
					InitializeCar(playerCar);
					playerCar.gameObject.name = "CAR_Player";
					playerCarAttr = myCarInfo.Attributes;

					CarColor pColor = playerCar.gameObject.GetComponent(typeof( CarColor )) as CarColor;
					if( null != pColor ) {
						pColor.SetColor( myCarInfo );
						pColor.SetDecal( myCarInfo );
						pColor.SetNumPlateText( GameData.Instance.GetCarPlateName(myCarInfo, string.Empty) );
					}
				}
			}

			// The player takes the track's player start for MyPosition 0 and the enemy start
			// otherwise, consistent with the lane swap in SetPath.
			playerStartPos = (GameData.Instance.battleStart.MyPosition == 0) ? track.playerStartPos : track.enemyStartPos;

			if( IsSoloRace == false ) {
				// Opponent Init.
				CarInfo opCarInfo = GameData.Instance.battleStart.OpponentCarInfo;
				{
					UnityEngine.Object opObj = null;
					yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(opCarInfo.BattlePrefabPath(), (_obj, param)=>opObj=_obj));
					if( opObj != null ) {
						enemyCar = (GameObjectBrivavel.Instantiate(opObj) as GameObject).GetComponent<BattleCar>();
						InitializeCar(enemyCar);
						enemyCar.gameObject.name = "CAR_Enemy";
						enemyCarAttr = opCarInfo.Attributes;


						// When the server supplies opponent actions, they go to the car; OnStart
						// then skips the random start booster roll for that car.
						if( GameData.Instance.battleStart.HasOpponentAction) {
							enemyCar.actionList = GameData.Instance.battleStart.OpponentAction;
						}

						CarColor eColor = enemyCar.gameObject.GetComponent(typeof( CarColor )) as CarColor;
						if( null != eColor ) {
							eColor.SetColor( opCarInfo );
							eColor.SetDecal( opCarInfo );
							eColor.SetNumPlateText( GameData.Instance.GetCarPlateName(opCarInfo, "Drift Girls") );
						}
					}
				}

				enemyStartPos = (GameData.Instance.battleStart.MyPosition == 0) ? track.enemyStartPos : track.playerStartPos;
			}

			UIManager.GetInstance().SetRaceMode(battleMode);

			// ForceWin from the server marks the battle as a newbie battle.
			isNewbieBattle = GameData.Instance.battleStart.ForceWin;
		}

		// Can be null; Update and the countdown check it before use.
		csController = playerCar.GetComponentInChildren<CarSoundController>();

		// Optional scene cameras are re-parented to the player car with fixed local offsets, so
		// they follow it.
		GameObject paraboloid = GameObject.Find("ParaboloidCamera");
		if (paraboloid != null)
		{
			paraboloid.transform.parent = playerCar.transform;
			paraboloid.transform.localPosition = new Vector3(0, -1.1f, 1.5f);
			paraboloid.transform.localRotation = Quaternion.Euler(270, 0, 0);
		}
		
		GameObject cubemapCamera = GameObject.Find("CubemapCamera");
		if (cubemapCamera != null)
		{
			cubemapCamera.transform.parent = playerCar.transform;
			cubemapCamera.transform.localPosition = new Vector3(0,0.3f,0);
			cubemapCamera.transform.localRotation = Quaternion.identity;
		}
		
		// 탑승 여성 정보.
		if (false == isTestMode && IsTutorial == false)
		{
			SetPassengerInfo();
        }
        else if (IsTutorial)
        {
			passengerGirlId = 20503;
			UIManager.GetInstance().hud.SetCutInGirl(passengerGirlId);
		}
		
		// Buff counters exist only for race type 3; FixedUpdate and OnDriftButton index into them
		// only under the same race type check.
		if (GameData.Instance.battleStart.RaceType == 3)
		{
			weeklyRaceBuffType2Counter = new Dictionary<EnumRaceBuffType, int>();
			weeklyRaceBuffType2Counter.Add(EnumRaceBuffType.INHIBIT_QTE, 0); // 플레이어 QTE 성공으로 처리. 연출만 보여줌.
			weeklyRaceBuffType2Counter.Add(EnumRaceBuffType.GOOD_TO_GREAT, 0); // 굿 -> 그레이트. 
			weeklyRaceBuffType2Counter.Add(EnumRaceBuffType.SURVIVAL_NITRO, 0); // 미스 -> 나이트로 생존. 
		}

		hud.SetWidget();
        
		// Scaling runs after every other component was added.
		if (playerCar != null)
		{
			FinishInitializeCar(playerCar);
		}
		if (enemyCar != null)
		{
			FinishInitializeCar(enemyCar);
		}

		// The tutorial caches passenger 20503 voices at familiarity 1; other modes use the
		// battle's passenger and familiarity.
		SoundManager.Instance.ClearCache();
		if (this.battleMode != BATTLE_MODE.TUTORIAL)
			StartCoroutine(SoundManager.Instance.InitBattleVoiceCache(GameData.Instance.battleStart.Passenger, Instance.passengerGirlFamiliarityLevel));
		else
			StartCoroutine(SoundManager.Instance.InitBattleVoiceCache(20503, 1));

		// Frees cached resources and forces a GC before racing, so collection pauses happen during
		// loading.
		ResourceManager.Instance.CleanupCache();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		GameEvent.Instance.onLoadingProgress("Loading ", 100);
		// The prologue keeps the loading dialog and hands over to its fade object instead of
		// ending the load.
		if( battleMode != BATTLE_MODE.PROLOGUE )
			LoadingDialog.Instance.EndLoad();
		else
			hud.OnPrologueFadeObject();
		yield return null;
	}

	public void FadeInOut()	
	{
		StartCoroutine(IFadeInOut());
	}

	System.Collections.IEnumerator IFadeInOut()
	{
		hud.fadeObject.gameObject.SetActive(true);
		// Play followed by ResetToBeginning restarts the fade from its first frame on every call.
		UITweener tw = hud.fadeObject.GetComponent<UITweener>();
		tw.Play();
		tw.ResetToBeginning();
		yield return null;
	}
	
	void InitializeCar(BattleCar car)
	{
		// Adds per-car components from scene and device settings: motion blur mask, shadow, night
		// projection light and LOD.
		if (BattleManager.UseMotionBlur) 
		{
			car.gameObject.AddComponent<CarMaskEntity>();
		}
		
	  	// 밤 씬이면 투과맵 및 그림자 사용감소
		bool isNight = IsNightScene();
		// Night scenes never get shadows, and the device setting can turn them off as well.
		bool useShadow = !isNight;
		if( null != GameData.Instance && null != GameData.Instance.deviceSetting && !GameData.Instance.deviceSetting.CarShadow ) {
			useShadow = false;
		}
		if (useShadow)
		{
			car.gameObject.AddComponent<CarShadow>();
			// Shadowed cars are kept 100 units apart until Start moves them to their start
			// positions.
			if( this.playerCar == car )
				car.transform.position = new Vector3(0,0,0);
			else
				car.transform.position = new Vector3(100,0,0);
		}
		if (isNight)
		{
			car.gameObject.AddComponent<CarProjectionLight>();
		}

		// LOD is added only while the EnableCarLOD constant (default 1) equals 1.
		if( GameData.Instance.GetVConstNumber("EnableCarLOD",1f) == 1f )
		{
			car.gameObject.AddComponent<CarLOD>();
		}
	}
	/// <summary>
	/// Scales the car's "root" child by BattleCar.sizeModifier; a car without that child would
	/// throw here.
	/// </summary>
	void FinishInitializeCar( BattleCar car ) {
	  	// budget의 따라 차량 크기 조절
		car.transform.FindChild("root").localScale = Vector3.one * (float)BattleCar.sizeModifier;
	}

	public bool IsNightScene()
	{
		// Reads the night flag from the object named "Directional light"; returns false when the
		// object or its component is missing.
		GameObject lightObject = GameObject.Find("Directional light");
		if (lightObject != null && lightObject.GetComponent<TrackDirectionalLight>() != null)
		{
			TrackDirectionalLight trackLight = lightObject.GetComponent<TrackDirectionalLight>();
			return trackLight.isNightScene;
		}
		return false;
	}

	protected TrackDirectionalLight GetSceneDirectionalLight()
	{
		GameObject lightObject = GameObject.Find("Directional light");
		if (lightObject == null)
		{
			return null;
		}
		return lightObject.GetComponent<TrackDirectionalLight>();
	}

	Color IntToColor(int d)
	{
		// Reads a packed 0xRRGGBB value: 0xFF8000 gives (1, 0.502, 0, 1). Alpha is always 1.
		return new Color(((d >> 16) & 255) / 255f, ((d >> 8) & 255) / 255f, (d & 255) / 255f, 1f);
	}

	void Update()
	{
		// Escape in the tutorial has three cases. With the skip popup open, it closes the popup
		// and resumes. With the quit popup open, it unpauses, closes the popup and restores the
		// guide camera depth. Otherwise it pauses and opens the quit popup with the guide camera
		// lowered.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (IsTutorial)
			{
				if (tutorialEffectManager.tutorialSkipPopup != null && !tutorialEffectManager.tutorialSkipPopup.isClosing)
				{
					tutorialEffectManager.tutorialSkipPopup.Close(true);
					tutorialEffectManager.ResumeTutorialBattle();
				}
				else if (backButtonClickedInTutorial)
				{
					TogglePause();
					if (appQuitPopupInTutorial != null && !appQuitPopupInTutorial.isClosing)
					{
						appQuitPopupInTutorial.Close(true);
					}
					backButtonClickedInTutorial = false;
					TutorialManager.Instance.guideCamera.depth = 50f;
				}
				else
				{
					TogglePause();
					UXAudio.OnPopupOpen();
					backButtonClickedInTutorial = true;
					TutorialManager.Instance.guideCamera.depth = 0f;
					appQuitPopupInTutorial = PopupManager.GetInstance().AddCommonPopup(
						GameData.Instance.GetGameText("exit_popup_title"),
						CommonPopup.ICONTYPE.NONE,
						GameData.Instance.GetGameText("exit_popup_context"),
						GameData.Instance.GetGameText("popup_common_ok"),
						GameData.Instance.GetGameText("popup_common_cancel"),
						(ret) => {
							backButtonClickedInTutorial = false;
							TutorialManager.Instance.guideCamera.depth = 50f;
							if (ret)
								Application.Quit();
							else
								TogglePause();
						}, 50000);
				}
			}
			else if (hud.isMenuButtonState)
			{
				// Closes the menu; race type 4 does not toggle the pause back.
				PopupManager.GetInstance().CloseAllPopup();
				hud.isMenuButtonState = false;
				if (GameData.Instance.battleStart != null && GameData.Instance.battleStart.RaceType != 4)
				{
					TogglePause();
				}
			}
			else
			{
				hud.OnClickMenuButton();
			}
		}

		switch (raceState)
		{
			case RACE_STATE.LOADING:
				break;

			case RACE_STATE.READY:
				if (!rpmNeedleStop)
				{
					// The needle rises 300°/s while start is held and falls 100°/s otherwise,
					// clamped between about 21 (with a small random jitter) and 270. From 21,
					// holding for 0.6 s reaches 201, inside the default 180 to 210 window, so the
					// lamp lights.
					needleZ += Time.deltaTime * (isPressStartButton ? 300f : -100f);
					needleZ = Mathf.Clamp(needleZ, 21f + Random.Range(-0.3f, 0.5f), 270f);
					GameObject rpmNeedle = UIManager.GetInstance().hud.rpmNeedle;
					rpmNeedle.transform.localRotation = Quaternion.Euler(0f, 180f, needleZ);
					UIManager.GetInstance().hud.startLamp.enabled = needleZ > startMinRPM && needleZ < startMaxRPM;
				}
				if (csController)
				{
					// 180 degrees gives 180/270 × 9000 = 6000 rpm for the engine sound.
					csController.rpm = needleZ / 270f * 9000f;
				}
				// A tap skips the ready camera only before the countdown and never in boss or
				// tutorial races.
				if (enableSkippedCamera && countStartTime == 0f && Input.GetMouseButtonDown(0) && !isBossRace && !IsTutorial)
				{
					SkipReadyCamera();
				}
				break;

			case RACE_STATE.RACING:
				// The goal camera starts within 200 of the goal once every action point has been
				// judged; in the tutorial, only after phase 6.
				if (!goalCameraChecked && playerCar.leftDistance < 200f && currentDriftActionPointIndex >= driftActionPoints.Count)
				{
					if (!IsTutorial || (int)TutorialManager.Instance.currentTutorialPhase > 6)
					{
						goalCameraChecked = true;
						followCamera.ChangeCameraMode(CAMERA_MODE.GOAL_FAR);
					}
				}

				// The drift camera waits until the car has entered the last judged point and set
				// its drift info.
				if (currentDriftActionPointIndex > 0 && driftCameraWaiting
					&& playerCar.driftActionEntered[currentDriftActionPointIndex - 1]
					&& playerCar.driftInfoSetted[currentDriftActionPointIndex - 1])
				{
					driftCameraWaiting = false;
					bool useDramaticCamera = false;
					bool inRestrictedRange = IsPlayerCarInRestrictedRange(new Vector2(-50f, 100f));
					// The dramatic camera is used in the prologue for drifts longer than 120.
					// Otherwise it is used once per race, for a grade above GOOD in enum order, a
					// drift longer than 120, outside the restricted range and never in the
					// tutorial.
					if ((isPrologue && playerCar.currentDriftDistance > 120)
						|| (!driftDramaticCameraDirty && currentDriftActionGrade > GRADE_TYPE.GOOD && playerCar.currentDriftDistance > 120 && !inRestrictedRange && !IsTutorial))
					{
						useDramaticCamera = true;
						driftDramaticCameraDirty = true;
					}
					followCamera.ChangeToDriftCamera(currentDriftIsRight, useDramaticCamera);
				}

				// Holding the correct button during a drift starts the rotation effect. Releasing
				// early, while the car is still at the unjudged point, shows a wrong-button result
				// and stops it.
				if (playerCar.IsDrift)
				{
					if (isDriftButtonPressed && !driftRotating)
					{
						playerCar.StartDriftEffect(currentDriftActionGrade, currentDriftIsRight);
						driftRotating = true;
					}
					else if (!isDriftButtonPressed && driftRotating)
					{
						if (playerCar.currentDriftActionTriggerIndex == currentDriftActionPointIndex)
						{
							HUD.DriftUIEffectParameters releaseEffect = new HUD.DriftUIEffectParameters();
							releaseEffect.isWrongButtonPressed = true;
							hud.driftResult.ShowResult(releaseEffect);
						}
						playerCar.StopDriftEffect();
						driftRotating = false;
					}
				}
				else
				{
					driftRotating = false;
				}

				// Goal slow motion uses squared distances: within 2.7 units (7.29) the time scale
				// returns to 1. Within 11 units (121), before finishing and with the enemy within
				// 10 units (100), it drops to 0.1.
				if (followCamera.mode == CAMERA_MODE.GOAL_NEAR && !IsSoloRace)
				{
					float goalSqrDistance = Vector3.SqrMagnitude(playerCar.transform.position - track.goalTrigger.transform.position);
					if (goalSqrDistance < 7.2900004f)
					{
						Time.timeScale = 1f;
					}
					else if (!playerCar.isFinished && goalSqrDistance < 121f)
					{
						float enemySqrDistance = Vector3.SqrMagnitude(playerCar.transform.position - enemyCar.transform.position);
						if (enemySqrDistance < 100f)
						{
							Time.timeScale = 0.1f;
						}
					}
				}

				// Time attack counts down while racing, turns the label red under 5 s, and on
				// reaching zero finishes the car and ends the race as a loss.
				if (battleMode == BATTLE_MODE.TIME_ATTACK)
				{
					if (leftTimeInTimeAttackMode > 0f)
					{
						leftTimeInTimeAttackMode -= Time.deltaTime;
					}
					if (leftTimeInTimeAttackMode < 5f)
					{
						hud.timeAttack_leftTimeLabel.color = Color.red;
					}
					if (leftTimeInTimeAttackMode < 0f && !playerCar.isFinished)
					{
						leftTimeInTimeAttackMode = 0f;
						playerCar.OnFinishRace();
						StartCoroutine(OnEndRace(false));
					}
					SetTimeAttackTime();
				}
				else if (battleMode == BATTLE_MODE.CHASE && raceState == RACE_STATE.RACING
					&& !playerCar.isFinished && !enemyCar.isFinished
					&& playerCar.GetDistanceProgress() > enemyCar.GetDistanceProgress())
				{
					// The chase ends as a win once the player's progress passes the enemy's. Both
					// times become the current race time.
					chaseUserRemainDistance = playerCar.leftDistance;
					chaseOpponentRemainDistance = enemyCar.leftDistance;
					battleResultUserTime = realRacingTime;
					battleResultOpponentTime = realRacingTime;
					playerCar.OnFinishRace();
					enemyCar.OnFinishRace();
					StartCoroutine(OnEndRace(true));
				}

				UpdateInstrumentPanel();
				UpdateVisualRPM();
				realRacingTime += Time.deltaTime;
				break;

			// END eases any slow motion back towards 1, and any scale above 1 is first clamped
			// down to 1.
			case RACE_STATE.END:
				if (Time.timeScale > 1f)
				{
					Time.timeScale = 1f;
				}
				Time.timeScale = iTween.FloatUpdate(Time.timeScale, 1f, 60f);
				realRacingTime += Time.deltaTime;
				break;
		}
	}
	//===============================================================
	// public
	//===============================================================
	public void SkipReadyCamera()
	{
		// Skips only while the ready animation plays, and only once. The countdown starts here
		// unless the girl-appear screen is the current scene.
		if (!followCamera.camAnimation.isPlaying)
			return;

		if (alreadySkipped)
			return;
		
		followCamera.SkipCameraAnimation();
		
		if (!(UIManager.GetInstance().CurrentScene is GirlAppearUI))
		{
			OnStartCount();
		}
		
		alreadySkipped = true;
	}

	public void OnStartCount()
	{
		StartCoroutine(IStartCount());
	}

	/// <summary>
	/// Waits up to 61 frames for the voice cache. In realtime multiplay it then sends ready and
	/// waits up to 30 s for the server's go message. On timeout it offers a return to the start
	/// scene and stops; otherwise it waits until the server start time. Then it runs the countdown,
	/// and in a chase it starts the enemy early.
	/// </summary>
	System.Collections.IEnumerator IStartCount()
	{
		// 사운드 캐싱 완료될때 까지 대기
		int waitCount = 0;
		while (true)
		{
			if (waitCount > 60 || SoundManager.Instance.HasBattleVoiceInitialized())
				break;
			waitCount++;
			yield return true; // wait for 1 frame
		}

		// battleGo is cleared first so the loop below waits for a fresh message.
		if (IsRealtimeMultiPlay)
		{
			GameData.Instance.battleGo = null;
			//=> GameData.Instance.battleGo가 null이 아닌 시간까지 대기
			//=> 패킷을 받으면 GameTCPHandler.cs에서 GameData.Instance.battleGo를 채움.
			Session.Instance.Send(MsgBattleReady.CreateBuilder().Build());
			float rtime = Time.time;
			PopupManager.GetInstance().AddSimpleNotice2(GameData.Instance.GetGameText("worldrace_waiting_opponent"), 30f);
			while (GameData.Instance.battleGo == null)
			{
				if (Time.time - rtime > 30f)
				{
					//timeout
					break;
				}
				yield return null;
			}
			PopupManager.GetInstance().CloseAllPopup();
			if (GameData.Instance.battleGo == null)
			{
				Popup popup = null;
				popup = PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, string.Empty, GameData.Instance.GetGameText("worldrace_waiting_timeout"), GameData.Instance.GetGameText("worldrace_waiting_gotomain"), () => 
				{
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, () => {}, null);
					SceneLoader.Instance.LoadDummyScene("BeginScene");
				}, Vector3.zero);
				yield break;
			}
			// Seconds until the server's start time. A negative value, meaning the start time is
			// already past, skips the wait.
			double delayTime = GameData.Instance.battleGo.StartTime - Session.Instance.GetServerTime();
			if (delayTime > 0.0f)
				yield return new WaitForSeconds((float)delayTime);
		}

		alreadyStartCount = true;

		if( csController )
			csController.Count321GoEvent();
		countStartTime = Time.time;
		StartCoroutine(ReadyCount());
		UIManager.GetInstance().ShowHUD();
		hud.ShowCount();

		// The countdown takes 3 s, so the enemy starts after 3 - min(TimeDiff, 3) s. With a
		// TimeDiff of 1 it leaves at 2 s, one second before the player; the default 3 starts both
		// cars together.
		if (this.battleMode == BATTLE_MODE.CHASE)
		{
			//추격전은 플레이어차량보다 늦게 출발해서 신호가 켜져 있는 동안 기다려야 한다.
			//그렇지만 두 차량의 성능차이가 있어서 패턴을 같이 실행해야되는경우 너무 기다려야하는 경우도 있다.
			//따라서 최대한 대기시간을 줄이기 위해 다음과 같이 구현.
			float timeDiff = 3f;
			if (null != GameData.Instance.battleStart && GameData.Instance.battleStart.HasRaceInfo && GameData.Instance.battleStart.RaceInfo.HasTimeDiff)
			{
				timeDiff = GameData.Instance.battleStart.RaceInfo.TimeDiff;
			}
			if (timeDiff > 3f)
				timeDiff = 3f;
			yield return new WaitForSeconds(3f-timeDiff);
			enemyCar.OnStart();
		}
	}
	
	public void OnStartYourEngines()
	{
		if( csController )
			csController.StartYourEngines();
		startEngineTime = Time.time;
	}

	/// <summary>
	/// Three 1-second steps. In the last one the gear-down comes 0.55 to 0.65 s in, then the rest
	/// of the second passes. OnStart runs about 3 s after the call.
	/// </summary>
	IEnumerator ReadyCount()
	{
		OnEndPerformancePopup();
	
		int currentCount = 3;
		while ( currentCount > 0 )
		{
			currentCount--;
			if( currentCount == 0 )
			{
				float before = Random.Range(0.35f, 0.45f);
				yield return new WaitForSeconds(1f-before);
				if( playerCar )
					playerCar.OnGearDown();
				yield return new WaitForSeconds(before);
			}
			else 
			{
				yield return new WaitForSeconds(1f);
			}
		}
		OnStart();
	}

	/// <summary>
	/// Switches to RACING, starts the cars, swaps the start button for the drift and booster
	/// buttons, judges the perfect start and records its balance points.
	/// </summary>
	public void OnStart()
	{
		if (IsTutorial)
		{
			tutorialEffectManager.FingerDestroy();
			BattleManager.Instance.tutorialEffectManager.FocusDestroy();
		}
		
		HidePassengerIcon();

		raceState = RACE_STATE.RACING;
		playerCar.OnStart();

        

		nitroUseCount = 0;

		if (IsSoloRace == false)
		{
			enemyCar.OnStart();
        }

		hud.startButton.SetActive(false);
		hud.driftLeftButton.SetActive(true);	// 좌, 우 드리프트 액션 버튼 출력
		hud.driftRightButton.SetActive(true);	// 좌, 우 드리프트 액션 버튼 출력
		hud.boosterButton.SetActive(true);
		
		if (IsSoloRace == false)
		{
			if (enemyCar.actionList == null)
			{
				if (IsRealtimeMultiPlay == false)
				{
					// AI start booster chance is performance × 0.0003: 2000 gives 60%, and 3334 or
					// more always fires. The roll happens only for a local AI without scripted
					// actions.
					float maxRandom = enemyCar.nTotalPerformance * 0.0003f;
					if (maxRandom >= Random.Range(0, 1f))
					{
						enemyCar.OnStartEffect();
						enemyCar.UseStartBooster();
					}
				}
			}
		}

		// Tween group 0 of the marker is stopped, and other groups play their start animation.
		if( hud.perfectRangeMarker.enabled )
		{
			UITweener[] tws = hud.perfectRangeMarker.GetComponents<UITweener>();
			foreach (UITweener tw in tws)
			{
				if (tw.tweenGroup == 0)
				{
					tw.enabled = false;
				}
				else
				{
					tw.PlayForward();
				}
			}
		}

		hud.startLamp.enabled = needleZ > startMinRPM && needleZ < startMaxRPM;
		bool perfectStarted = false;

		// A start is perfect with passenger skill 4, with the needle strictly inside the window,
		// or with autoDrift. A needle at or above the upper bound gets only the start effect, with
		// no booster.
		if (passengerGirlSkillId == 4 || needleZ > startMinRPM && needleZ < startMaxRPM || autoDrift)
		{
			//퍼펙트 스타트 성공.
			hud.startLamp.enabled = true;
			perfectStarted = true;
			battleResultScore += 25;
			followCamera.ChangeFOV(FollowCamera.FOV_PERFECT_START, 0.2f, 1.5f);
			hud.driftResult.ShowPerfectStart();
			playerCar.OnStartEffect();
			playerCar.UseStartBooster();

			// A perfect start adds 25 to the score and fires the start booster. It also logs a
			// start boost action, which is sent to the server in realtime multiplay.
			listener.Listen(BattleAchListener.BattleAch.PFSTART);

			if (null != GameData.Instance)
			{
				RaceAction action = GameData.Instance.AddStartBoostRaceAction();
				if (IsRealtimeMultiPlay)
				{
					Session.Instance.Send(
					MsgRaceAction.CreateBuilder()
						.SetRaceAction(action)
						.Build()
					);
				}
			}
			playerCar.OnNitroSound(1.01f);
		}
		else if( needleZ > startMinRPM && needleZ >= startMaxRPM )
		{
			//윌리이펙트만 발생
			playerCar.OnStartEffect();
		}

		
		playerCar.OnStartSound();

		if (IsTutorial)
		{
			TutorialManager.Instance.OnSuccessPerfectStart(perfectStarted);
		}

		followCamera.OnRaceStart(perfectStarted);

		// Uses the cached static instance, which the Instance property has already set by now.
		instance.AddBalancePoint(BALANCE_POINT_TYPE.PERFECT_START, perfectStarted);
	}

	IEnumerator IOnPlayerUseBooster()
	{
		// Only a booster that actually fires counts. In the prologue the enemy answers one second
		// later.
		if (playerCar.UseBooster(false))
		{
			nitroUseCount++; //실제로 나이트로를 사용했을때만 카운트를 올려준다.
			listener.Listen(BattleAchListener.BattleAch.NITRO);
			if (isPrologue)
			{
				yield return new WaitForSeconds(1f);
				enemyCar.EnemyUseBooster(1.0f, false);
			}
		}
	}

	public void UIButtonEvent(UI_BUTTON_EVENT_TYPE buttonEventType)
	{
		// Generic and left drift events both map to the left button; only the right events set
		// isRightButton.
		switch (buttonEventType)
		{
			case UI_BUTTON_EVENT_TYPE.PressStart:
				isPressStartButton = true;
				if (playerCar)
					playerCar.PlayWheelSpin();
				break;
			case UI_BUTTON_EVENT_TYPE.ReleaseStart:
				isPressStartButton = false;
				if (playerCar)
					playerCar.StopWheelSpin();
				break;
			case UI_BUTTON_EVENT_TYPE.ClickBooster:
				if (playerCar)
					StartCoroutine(IOnPlayerUseBooster());
				break;
			case UI_BUTTON_EVENT_TYPE.PressDrift:
				OnDriftButton(true, false);
				break;
			case UI_BUTTON_EVENT_TYPE.ReleaseDrift:
				OnDriftButton(false, false);
				break;
			case UI_BUTTON_EVENT_TYPE.PressDriftRight:
				OnDriftButton(true, true);
				break;
			case UI_BUTTON_EVENT_TYPE.ReleaseDriftRight:
				OnDriftButton(false, true);
				break;
			case UI_BUTTON_EVENT_TYPE.PressDriftLeft:
				OnDriftButton(true, false);
				break;
			case UI_BUTTON_EVENT_TYPE.ReleaseDriftLeft:
				OnDriftButton(false, false);
				break;
		}
	}

	/// <summary>
	/// Shown gear schedule: gear changes at these seconds of gearAccTime. gearStart gives each
	/// gear's base rpm, and the first frame overwrites gearStart[0] from the needle.
	/// </summary>
	float gearDur = 1.2f;
	float[] gearTiming = { 3.467f, 6.412f, 10.308f, 17.652f };
	float[] gearStart = { 900f, 3100f, 4100f, 4400f, 5100f };
	float gearAccTime = 0f;
	/// <summary>
	/// Draws the racing rpm needle from a fixed gear schedule rather than from the simulation. On
	/// the first frame it settles the needle and seeds gear 0. Afterwards it finds the current gear
	/// and shapes the rpm within it with a curve. OnDriftSound restarts the schedule by zeroing
	/// gearAccTime on each drift exit.
	/// </summary>
	void UpdateVisualRPM()
	{
		if (realRacingTime < 0.01f) // first frame
		{
			needleZ = Mathf.Clamp(iTween.FloatUpdate(needleZ, needleZ + Time.deltaTime * -50f, 50f), 0f, 270f);
			hud.rpmNeedle.transform.localRotation = Quaternion.Euler(0f, 180f, needleZ);
			gearAccTime = 0f;
            gearStart[0] = needleZ / 270f * 9000f;
		}
		else
		{
			float visualRPM_MAX = 270f;
			float physicalRpmStart = gearStart[0];
			float physicalRpmMax = 9000f;
			float drawingRpmMax = 8000f;

			bool isNeutral = false;

			int idx = 0;
			// Finds the gear index, 0 to 3, and its duration. At gearAccTime 5, i = 0 fails both
			// tests and i = 1 matches 3.467 to 6.412, giving idx 2 and gearDur 2.945; past 17.652
			// it stays at idx 3 with the last duration.
			for (int i = 0; i < gearTiming.Length - 1; i++)
			{
				if (gearAccTime < gearTiming[i])
				{
					gearDur = gearTiming[i];
					break;
				}
				if (gearTiming[i] <= gearAccTime && gearAccTime < gearTiming[i + 1])
				{
					gearDur = gearTiming[i + 1] - gearTiming[i];
					idx++;
					break;
				}
				idx++;
			}

			idx = Mathf.Min(idx, gearTiming.Length - 1);
			physicalRpmStart = gearStart[idx];
			gearAccTime += Time.deltaTime;

			float gearStartTime = 0f;
			if (idx != 0)
			{
				gearStartTime = gearTiming[idx - 1];
			}
			// t is the fraction of the current gear elapsed, wrapped by Mathf.Repeat.
			float t = Mathf.Repeat((gearAccTime - gearStartTime), gearDur) / gearDur;
			// Right after a shift (t < 0.1), t runs from 1 down to 0, so the needle drops quickly
			// before climbing again.
			if (gearTiming[0] <= realRacingTime && t < 0.1f)
			{
				t = 1f - (t / 0.1f);
			}
			const float param1 = 0;
			const float param3 = 1;
			const float param4 = 0.8f;
			float f1 = (1 - t) * (1 - t);
			float f2 = 2 * t * (1 - t);
			float f3 = t * t;
			float f4 = param4;

			// Quadratic Bezier from 0 to 1 with control point 0.8: t = 0.5 gives 0.5 × 0.8 + 0.25
			// = 0.65.
			float f = (f1 * param1) + (f2 * f4) + (f3 * param3);

			float shiftPoint = f; // should be [0~1]
            float physicalRpmNormalized = physicalRpmStart / physicalRpmMax;	// 값 : [0~1], 3000이상이면 1
            float drawingRpmNormalized = (drawingRpmMax - physicalRpmStart) / physicalRpmMax; // 값 [0~1], 3000이상이면 0
			// For gear 2 (base 4100) and f = 0.65: 4100/9000 × 270 = 123 plus (8000 - 4100)/9000 ×
			// 270 × 0.65 ≈ 76, about 199 degrees before jitter.
			float visualRpmPart1 = physicalRpmNormalized * visualRPM_MAX;
            float visualRpmPart2 = drawingRpmNormalized * 270f * shiftPoint;

            float distor = UnityEngine.Random.Range(-2f, 2f) * (shiftPoint / 1.5f);
            hud.rpmNeedle.transform.localRotation = Quaternion.Euler(0f, 180f, visualRpmPart1 + visualRpmPart2 + distor);
		}

	}

	#endregion //EVENT_FUNCTION
	#region PLAYER_CONTROLL

	/// <summary>
	/// Formats the remaining time as mm:ss:cc. 75.456 s gives 1 minute, 15 seconds and hundredths
	/// (15.456 - 15) × 100 = 45, so "01:15:45".
	/// </summary>
	void SetTimeAttackTime()
	{
		int min = (int)(leftTimeInTimeAttackMode/60f);
		int sec = (int)(leftTimeInTimeAttackMode - (60f*min));
		int msec = (int)(((leftTimeInTimeAttackMode - (60f*min))-sec)*100f);

		hud.timeAttack_leftTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}",
			                                                   min,sec,msec);
	}

	/// <summary>
	/// Skipped while paused or stuck. The shown speed is realSpeed × 3.6 plus the jitter offset
	/// (only while moving), never below 0. Progress bars show 1 once a car finishes.
	/// </summary>
	void UpdateInstrumentPanel()
	{
		if (Time.timeScale == 0)
			return;

		if( playerCar.IsStuck )
			return;

		if (displaySpeedVibeTime < Time.time)
		{
			displaySpeedVibeTime = Time.time + Random.Range(0.02f, 0.2f);
			vibeOffset = Random.Range(-2, 2);
		}

		int speedKm = Mathf.Max(0, ((int)(playerCar.raceSim.realSpeed * 3.6f)) + ((playerCar.raceSim.realSpeed > 0f)? vibeOffset : 0));
		hud.SetSpeedLabel(speedKm);
		
		hud.UpdatePlayerDistanceProgressBar(playerCar.isFinished ? 1.0f : playerCar.GetDistanceProgress());
		if (IsSoloRace == false)
		{
			hud.UpdateEnemyDistanceProgressBar(enemyCar.isFinished? 1.0f : enemyCar.GetDistanceProgress());
		}
		// The int cast binds before the division, so 125.4 s gives 2 minutes and 5.4 seconds.
		int currentMiniute = (int)realRacingTime / 60;
		float currentSecond = realRacingTime - currentMiniute * 60f;
		UIManager.GetInstance().hud.SetRaceTimeLabel(currentMiniute, currentSecond);
	}
	public UnityEngine.Vector3 GetCameraFocusWorldPoint()
	{
		FocusType type = FocusType.Forward;
		if (type == FocusType.Forward)
		{	
			// With Forward, the focus is the track point 40 distance units ahead of the player.
			// The DriftLine branch instead targets the start of the next drift region, or the end
			// of the one the player is in.
			float focusDistance = 40.0f; // % 심사
			var trackData = track.trackData;
			var playerPoint = (float)playerCar.realPassedRoadDistance + focusDistance;
			return trackData.CanvasToWorld(trackData.PointAtDistanceFromStart(playerPoint));
		}
		else if (type == FocusType.DriftLine)
		{
			float position = 0.0f;
			float playerDistance = (float)playerCar.realPassedRoadDistance;
			List<DriftArea> areas = track.trackData.DriftRegions;

			for (int i = 0; i < areas.Count; i++)
			{
				DriftArea area = areas[i];
				if (playerDistance < area.Start)
				{
					position = area.Start;
					break;
				}
				else if (playerDistance < area.End)
				{
					position = area.End;
					break;
				}
			}
			var trackData = track.trackData;
			return trackData.CanvasToWorld(trackData.PointAtDistanceFromStart(position));
		}

		return Vector3.zero;
	}

	public enum FocusType
	{
		Forward,
		DriftLine
	}


	/// <summary>
	/// Two jobs on every physics step. If the car has moved past the next action point without
	/// input, that point is judged as a miss (or as GREAT under the race type 3 buff). Otherwise,
	/// after 60% progress with the point not yet entered, the win/lose voice plays. It then updates
	/// the opponent distance and notifies the achievement listener.
	/// </summary>
	void FixedUpdate()
	{
		if( null == playerCar )
		{
			return;	
		}

		// The car's trigger index moving ahead of the judge index means it reached a later trigger
		// before this point was judged.
		if (playerCar.currentDriftActionTriggerIndex > currentDriftActionPointIndex)
		{
			Vector3 myForward = playerCar.transform.forward;
			// A negative dot product means the point lies behind the car, so the car has passed
			// it.
			bool isBefore = (Vector3.Dot(myForward, (driftActionPoints[currentDriftActionPointIndex] - playerCar.transform.position).normalized) < 0);

			if (isBefore)
			{	
				Vector3 forNavPos = new Vector3(playerCar.transform.position.x, 0, playerCar.transform.position.z);
				Vector3 forNavAPos = new Vector3(driftActionPoints[currentDriftActionPointIndex].x, 0, driftActionPoints[currentDriftActionPointIndex].z);
				float forDis = Vector3.Distance(forNavPos, forNavAPos);
				// Only a pass wider than badDistance (6) counts as missed; a closer pass stays
				// open for the button.
				if (forDis > badDistance)
				{
					HUD.DriftUIEffectParameters signalEffect = new HUD.DriftUIEffectParameters();
					float boosterCharge = 0.0f;
					
					// Race type 3 with buff bit 1 still unused turns this miss into a GREAT, with
					// a 0.25 booster charge and the coin effect.
					if (GameData.Instance.battleStart != null &&
					    GameData.Instance.battleStart.RaceType == 3 && (GameData.Instance.battleStart.BuffFlag & 1) > 0 &&
					    weeklyRaceBuffType2Counter[EnumRaceBuffType.INHIBIT_QTE] == 0)
					{
						// 버프 처리
						weeklyRaceBuffType2Counter[EnumRaceBuffType.INHIBIT_QTE]++;
						hud.driftResult.ShowCoinEffect(EnumRaceBuffType.INHIBIT_QTE);
						
						signalEffect.diffDistance = forDis;
						signalEffect.grade = GRADE_TYPE.GREAT;
						signalEffect.isWrongButtonPressed = false;
						
						hud.StartDriftUIEffect(signalEffect);
					
						BattleHelper.SetDriftActionBooster(playerCar, signalEffect.grade);

						boosterCharge = 0.25f; //부스터 충전 필요
						AddBoosterChargeGauge(boosterCharge);
						
					}
					else
					{
						signalEffect.diffDistance = forDis;
						// Lead over the opponent in road distance, scaled by 0.1; without an
						// opponent the full player distance is used.
						signalEffect.diff2Opponent = (float)(playerCar.realPassedRoadDistance - (enemyCar != null ? enemyCar.realPassedRoadDistance : 0)) * 0.1f;
						signalEffect.grade = GRADE_TYPE.MISS;
						signalEffect.isWrongButtonPressed = false;

						hud.StartDriftUIEffect(signalEffect);
						OnDriftBadSound(signalEffect);
					}
						
					BattleHelper.SetDriftActionBooster(playerCar, signalEffect.grade);
					AddBalancePoint(BALANCE_POINT_TYPE.DRIFT, false, GRADE_TYPE.MISS);
					
					if (!isTestMode)
					{
						RaceAction action = GameData.Instance.AddRaceAction(signalEffect.grade, playerCar.raceSim.accumDistance, boosterCharge);
						if (IsRealtimeMultiPlay)
						{
							Session.Instance.Send(
								MsgRaceAction.CreateBuilder()
									.SetRaceAction(action)
									.Build()
								);
						}
					}
                    
					
					// Marks the point entered, lets Update switch the drift camera, and moves to
					// the next point, as a button judgement would.
					playerCar.driftActionEntered[currentDriftActionPointIndex] = true;
					driftCameraWaiting = true;

					currentDriftActionPointIndex++;
					// GOOD or better keeps the combo. Passenger skill 99919 forgives the first
					// break once; anything else resets the combo. The best combo is stored in
					// raceAction.
					if (signalEffect.grade >= GRADE_TYPE.GOOD)
					{
						currentComboCount++;
					}
					else if (passengerGirlSkillId == 99919 && passengerGirlSkillCounter == 0) // 예외처리
					{
						passengerGirlSkillCounter++;
					}
					else
					{
						currentComboCount = 0;
					}
					if (GameData.Instance != null && GameData.Instance.raceAction != null && GameData.Instance.raceAction.ComboCount < currentComboCount)
						GameData.Instance.raceAction.SetComboCount(currentComboCount);

					if (IsTutorial)
					{
						if (TutorialManager.Instance.currentTutorialPhase == TUTORIAL_PHASE.TUTORIAL_02_DRIFT2)
						{
							if (TutorialManager.Instance.stepIndex == 4)
							{
								TutorialManager.Instance.GotoStep(6);
							}
							else if (TutorialManager.Instance.stepIndex == 6)
							{
								TutorialManager.Instance.GotoStep(7);
							}
						}
					}
				}
			}
		}
		else if (battleMode != BATTLE_MODE.TUTORIAL && raceState == RACE_STATE.RACING && currentDriftActionPointIndex < driftActionPoints.Count && playerCar.GetDistanceProgress() >= 0.6f && !playerCar.driftActionEntered[currentDriftActionPointIndex])
		{
			// This fires on every fixed step while the conditions hold, so how often the voice
			// repeats depends on SoundManager.
			OnRaceWinLoseSound();
		}

		if (IsSoloRace == false)
		{
			UpdateDistanceInfo();
		}

		listener.Notify();
	}

	/// <summary>
	/// Shows the signed road gap to the opponent from 3 s into the race. The close-gap tween plays
	/// forward when the player leads by less than 5, at most once every 3 s, and otherwise plays in
	/// reverse.
	/// </summary>
	void UpdateDistanceInfo()
	{	
		if (raceState != RACE_STATE.RACING || realRacingTime < 3f)
		{
			return;
		}

		float diffDistance = (float)(playerCar.realPassedRoadDistance - enemyCar.realPassedRoadDistance);
		hud.distance2OpponentLabel.text = string.Format("{0:0.00}m", diffDistance);
    	
		// Alpha is 1 while behind and fades as 1 - 0.2 × gap while ahead: a lead of 2 gives 0.6,
		// and 5 or more gives 0.
		hud.distance2OpponentIcon.alpha = Mathf.Clamp(diffDistance < 0.0f ? 1.0f : diffDistance * -0.2f + 1f, 0f, 1f);

		if (Time.time - lastDistanceInfoChangeTime > 3f)
		{
			
			if (diffDistance > 0.0f && diffDistance < 5f)
			{
				hud.distanceInfoObject.GetComponent<UITweener>().PlayForward();
				lastDistanceInfoChangeTime = Time.time;
			}
			else
			{	
				hud.distanceInfoObject.GetComponent<UITweener>().PlayReverse();				
			}
		}
	}

	/// <summary>
	/// 드리프트 버튼 입력 처리
	/// </summary>
	/// <param name='isPress'>
	/// isPress true=누름, false=뗌
	/// </param>
	public void OnDriftButton(bool isPress, bool isRightButton = false)
	{
		// The PERFECT car effect is applied to perfectDistance on every call, before the racing
		// check, so it also runs on presses outside a race.
		if (effectApplier.ContainsKey((int)ECarEffect.PERFECT))
		{
			MyCarEffect effect = effectApplier[(int)ECarEffect.PERFECT];
			effect.Excute(ref perfectDistance);
		}

		if (raceState != RACE_STATE.RACING)
		{
			 return;
		}

		// After the last action point, drift input is ignored.
		if (currentDriftActionPointIndex >= driftActionPoints.Count)
		{
			return;
		}

		
		// Only drift start triggers set the direction; for any other trigger currentDriftIsRight
		// keeps its last value, so an exit point uses its entry's direction.
		if (track.driftActionTriggersList[currentDriftActionPointIndex] is DriftStartTrigger)
		{
			DRIFT_TYPE driftType = (track.driftActionTriggersList[currentDriftActionPointIndex] as DriftStartTrigger).driftType;
			if ((driftType == DRIFT_TYPE.RIGHT_180_0 || driftType == DRIFT_TYPE.RIGHT_90_0 || driftType == DRIFT_TYPE.RIGHT_90_01))
			{
				currentDriftIsRight = true;
			}
			else 
			{
				currentDriftIsRight = false;
			}
		}
		
		wrongDriftButtonPressed = false;

		// The button must match the drift direction; autoDrift clears the mismatch afterwards.
		if (currentDriftIsRight && !isRightButton)
		{
			wrongDriftButtonPressed = true;
		}
		if (!currentDriftIsRight && isRightButton)
		{
			wrongDriftButtonPressed = true;
		}
		
		
		if (autoDrift)
			wrongDriftButtonPressed = false;
		
		
		Vector3 myForward = playerCar.transform.forward;
		// The sign is positive when the point lies behind the car, meaning the input came after
		// passing it, and negative before. The grade uses only the absolute value.
		bool isBefore = (Vector3.Dot(myForward, (driftActionPoints[currentDriftActionPointIndex] - playerCar.transform.position).normalized) < 0);

		Vector3 forNavPos = new Vector3(playerCar.transform.position.x, 0, playerCar.transform.position.z);
		Vector3 forNavAPos = new Vector3(driftActionPoints[currentDriftActionPointIndex].x, 0, driftActionPoints[currentDriftActionPointIndex].z);
		float signedDistance = Vector3.Distance(forNavPos, forNavAPos);
		bool isInRange = (signedDistance < driftActionCheckDistance);
		// In range means within driftActionCheckDistance (30) horizontally.
		signedDistance = isBefore ? signedDistance : -signedDistance;
		
		
		// Despite its name, this is true when the input kind fits the point: a press on an even
		// (entry) index or a release on an odd (exit) index. Other inputs only update
		// isDriftButtonPressed below.
		bool isOddWay = !((currentDriftActionPointIndex % 2 == 0 && !isPress) || (currentDriftActionPointIndex % 2 == 1 && isPress));
		
		if (IsTutorial)
		{
			//TUTORIAL
			if (TutorialManager.Instance.currentTutorialPhase == TUTORIAL_PHASE.TUTORIAL_02_DRIFT2)
			{
				if (isPress)
				{
                    // 4번 index : 첫번째 화살표선, 5번 index : 두번째 화살표선
					if (TutorialManager.Instance.stepIndex < 3)
					{
						return;
					}
					else if (TutorialManager.Instance.stepIndex == 5)
					{
						TutorialManager.Instance.GotoStep(6);
						playerCar.StartDriftEffect(GRADE_TYPE.GREAT, true);
						return;
					}
				}
				else
				{
					if (TutorialManager.Instance.stepIndex == 4 || TutorialManager.Instance.stepIndex == 6)
					{
						if (playerCar.currentDriftActionTriggerIndex > 0 && !isInRange && !isBefore)
						{
							TutorialManager.Instance.GotoStep(5);
						}
					}
				}
			}
		}

		GRADE_TYPE driftGrade = GRADE_TYPE.NONE;
		
		// Grading: 0.05 is PERFECT, 1.0 GREAT, 3 GOOD, 5 BAD and 7 MISS; a wrong button is always
		// a MISS. autoDrift overrides the result to GREAT.
		if (autoDrift || (isInRange && isOddWay))
		{
			float perfectRange = perfectDistance;
			float absolutDistance = Mathf.Abs(signedDistance);

			if (wrongDriftButtonPressed || absolutDistance > badDistance )
			{
				driftGrade = GRADE_TYPE.MISS;  		// miss
			}
			else if (absolutDistance < perfectRange + (isEasyCrazyBattle && !easyCrazyUsed ? 0.8f : 0))
			{

				// A press inside the one-time easy crazy band is reported as a random distance
				// within the real perfect window, and the band is then used up.
				if (absolutDistance > perfectRange)
				{
					absolutDistance = Random.Range(0, perfectRange);
					signedDistance = (signedDistance < 0 ? -1 : 1) * absolutDistance;
					easyCrazyUsed = true;
				}
				
				driftGrade = GRADE_TYPE.PERFECT;
				// Stored step counter, starting at 1 and capped at 3; each PERFECT raises it.
				PlayerPrefs.SetInt("CrazySerial_Step", Mathf.Min(3, PlayerPrefs.GetInt("CrazySerial_Step", 1) + 1));
			}	
			else if (absolutDistance < BattleManager.greatDistance)
			{
				driftGrade = GRADE_TYPE.GREAT;  	// great
			}
			else if (absolutDistance < BattleManager.goodDistance)
			{
				driftGrade = GRADE_TYPE.GOOD;
			}
			else
			{
				driftGrade = GRADE_TYPE.BAD;
			}
					
			if (autoDrift)
			{
				driftGrade = GRADE_TYPE.GREAT;  	// great
			}

			// Passenger skill 9996 upgrades one sub-GREAT grade to PERFECT on an entry point, and
			// skill 9997 does so on an exit point. Each works once, through
			// passengerGirlSkillCounter.
			if (driftGrade < GRADE_TYPE.GREAT && passengerGirlSkillId == 9996 && currentDriftActionPointIndex % 2 == 0 && passengerGirlSkillCounter == 0)
			{
				passengerGirlSkillCounter++;
				driftGrade = GRADE_TYPE.PERFECT;  	// perfect
			}

			if (driftGrade < GRADE_TYPE.GREAT && passengerGirlSkillId == 9997 && currentDriftActionPointIndex % 2 == 1 && passengerGirlSkillCounter == 0)
			{
				passengerGirlSkillCounter++;
				driftGrade = GRADE_TYPE.PERFECT;  	// perfect
			}


			// Race type 3 buffs: bit 1 turns one MISS or BAD into GREAT, and bit 2 turns one GOOD
			// into GREAT.
			if (GameData.Instance.battleStart != null && GameData.Instance.battleStart.RaceType == 3)
			{	
				if (driftGrade == GRADE_TYPE.MISS || driftGrade == GRADE_TYPE.BAD)
				{
					if ((GameData.Instance.battleStart.BuffFlag & 1) > 0 && weeklyRaceBuffType2Counter[EnumRaceBuffType.INHIBIT_QTE] == 0)
					{
						driftGrade = GRADE_TYPE.GREAT;
						
						// 버프 처리
						weeklyRaceBuffType2Counter[EnumRaceBuffType.INHIBIT_QTE]++;
						
						hud.driftResult.ShowCoinEffect(EnumRaceBuffType.INHIBIT_QTE);
					}
					
				}
				
				if (driftGrade == GRADE_TYPE.GOOD && (GameData.Instance.battleStart.BuffFlag & 2) > 0 && weeklyRaceBuffType2Counter[EnumRaceBuffType.GOOD_TO_GREAT] == 0)
				{
					driftGrade = GRADE_TYPE.GREAT;
					weeklyRaceBuffType2Counter[EnumRaceBuffType.GOOD_TO_GREAT]++;
					hud.driftResult.ShowCoinEffect(EnumRaceBuffType.GOOD_TO_GREAT);
				}
			}

			
			// Once the PERFECT quota is used up, the grade becomes GREAT and the reported distance
			// is set to the edge of the perfect window. The booster charge below still uses the
			// real distance.
			if (driftGrade == GRADE_TYPE.PERFECT)
			{
				if (perfectMaxNum <= 0)
				{
					driftGrade = GRADE_TYPE.GREAT;
					if (signedDistance > 0)
					{
						signedDistance = perfectDistance;
					}
					else
					{
						signedDistance = -perfectDistance;
					}
				}
				else
				{
					perfectMaxNum--;
				}
			}

			BattleHelper.SetDriftActionBooster(playerCar, driftGrade);
			
			float boosterCharge = 0;

			// Booster charge grows as the distance shrinks. GOOD gives 0.05 at 4.25 and about
			// 0.094 at 1.6. GREAT gives 0.25 at 1.6 and 0.45 at 0. PERFECT gives 1.0 at the window
			// edge and 1.5 at 0. autoDrift gives a flat 0.35.
			if (driftGrade >= GRADE_TYPE.GOOD)
			{
				if (autoDrift)
				{
					boosterCharge = 0.35f;
				}
				else if (driftGrade == GRADE_TYPE.GOOD)
				{
					boosterCharge = 0.05f + (BattleManager.goodDistance - absolutDistance) * 0.016470589f;
				}
				else if (driftGrade == GRADE_TYPE.GREAT)
				{
					// The GREAT_NITRO car effect may then change the charge through its ref
					// argument.
					boosterCharge = 0.25f + (BattleManager.greatDistance - absolutDistance) * 0.125f;
					if (effectApplier.ContainsKey((int)ECarEffect.GREAT_NITRO))
					{
						MyCarEffect effect = effectApplier[(int)ECarEffect.GREAT_NITRO];
						effect.Excute(ref boosterCharge);
					}
				}
				else if (driftGrade == GRADE_TYPE.PERFECT)
				{
					playerCar.ShowPerfectFlame();
					boosterCharge = 1.0f + (perfectDistance - absolutDistance) * (0.5f / perfectDistance);
				}

				AddBoosterChargeGauge(boosterCharge);	// for GraphicEffect
			}
			
			// Same combo rule as the missed-point path in FixedUpdate.
			if (driftGrade >= GRADE_TYPE.GOOD)
			{
				currentComboCount++;
			}
			else if (passengerGirlSkillId == 99919 && passengerGirlSkillCounter == 0) // 예외처리
			{
				passengerGirlSkillCounter++;
			}
			else
			{
				currentComboCount = 0;
			}

			if( currentComboCount > 0)
				hud.SetCombo();

			// The same reference and earned amounts as described at AddBalancePoint, with
			// isSuccess ignored for drifts.
			AddBalancePoint(BALANCE_POINT_TYPE.DRIFT, false, driftGrade);

			currentDriftActionGrade = driftGrade;

			// Test runs log nothing. Otherwise the grade, distance and charge are logged, and sent
			// at once in realtime multiplay.
			if (!isTestMode)
			{
				RaceAction action = GameData.Instance.AddRaceAction(currentDriftActionGrade, playerCar.raceSim.accumDistance, boosterCharge);
				if (IsRealtimeMultiPlay)
				{
					Session.Instance.Send(
						MsgRaceAction.CreateBuilder()
							.SetRaceAction(action)
							.Build()
					);
				}
				if (GameData.Instance.raceAction.ComboCount < currentComboCount)
					GameData.Instance.raceAction.SetComboCount(currentComboCount);
			}
			


			// Entry points arm the drift camera; Update switches it once the car has entered the
			// point.
			if (currentDriftActionPointIndex%2==0)
			{
				driftCameraWaiting = true;
			}

			HUD.DriftUIEffectParameters param = new HUD.DriftUIEffectParameters();
			param.diffDistance = signedDistance;
			param.grade = driftGrade;
			param.isWrongButtonPressed = wrongDriftButtonPressed;
			// for drift result
			hud.StartDriftUIEffect(param);
			
			// Exit points also play the bad voice right away for BAD or MISS.
			if (currentDriftActionPointIndex%2==1)// odd
			{
				OnDriftBadSound(param);
			}
			
			if (driftGrade >= GRADE_TYPE.GOOD)
			{
				float fov = FollowCamera.FOV_DRIFT_GOOD;
				if (driftGrade == GRADE_TYPE.PERFECT)
				{
					fov = FollowCamera.FOV_DRIFT_PERFECT;
				}
				else if (driftGrade == GRADE_TYPE.GREAT)
				{
					fov = FollowCamera.FOV_DRIFT_GREAT;
				}
				
				followCamera.ChangeFOV(fov, 1.0f, 1.0f);
			}
			// The nitro sound plays for every grade except NORMAL.
			if (currentDriftActionGrade != GRADE_TYPE.NORMAL)
				playerCar.OnNitroSound(1.01f);

			// A press passes 2 and a release passes 1; a wrong button plays no drift sound.
			if (!wrongDriftButtonPressed && isPress)
				OnDriftSound(driftGrade, 2);
			else if (!wrongDriftButtonPressed && !isPress)
				OnDriftSound(driftGrade, 1);

			// The point is consumed only when judged here. Out-of-range or out-of-order input
			// leaves it for a later press or for the miss check in FixedUpdate.
			playerCar.driftActionEntered[currentDriftActionPointIndex] = true;
			currentDriftActionPointIndex++;

			
			if (IsTutorial)
			{
				if (TutorialManager.Instance.currentTutorialPhase == TUTORIAL_PHASE.TUTORIAL_02_DRIFT2)
				{
					if (TutorialManager.Instance.stepIndex == 4)
					{
						TutorialManager.Instance.GotoStep(6);
					}
					else if (TutorialManager.Instance.stepIndex == 6)
					{
						if (driftGrade >= GRADE_TYPE.GOOD && !wrongDriftButtonPressed)
						{
							TutorialManager.Instance.DelayedGotoStep(8);
						}
						else
						{
							TutorialManager.Instance.GotoStep(7);
						}
					}
				}
			}
		}

		// A wrong button counts as not pressed, so Update does not start the drift rotation.
		isDriftButtonPressed = wrongDriftButtonPressed ? false : isPress;

	}
	/// <summary>
	/// Registers drift procs from the current car's effects: GREAT_NITRO affects the GREAT booster
	/// charge, and PERFECT affects perfectDistance. Other effect ids are ignored.
	/// </summary>
	private void ApplyCarEffectOnDrift()
	{
		if (GameData.Instance == null || GameData.Instance.user == null)
			return;
		
		CarInfo playerCar = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
		foreach (CarEffect effect in playerCar.CarEffectList)
		{
			switch((ECarEffect)effect.ECarEffectId)
			{
			case ECarEffect.GREAT_NITRO :
				{
					MyCarEffect effectProc = new MyCarEffect(effect, CarEffectProc.GreatNitroProc);
					effectApplier.Add(effect.ECarEffectId, effectProc);
				}
				break;
			case ECarEffect.PERFECT :
				{
					MyCarEffect effectProc = new MyCarEffect(effect, CarEffectProc.CrazyRangeProc);
					effectApplier.Add(effect.ECarEffectId, effectProc);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Race type 4 ignores charges once the car's trigger index has reached the last action point.
	/// Negative amounts and the tutorial are ignored as well.
	/// </summary>
	void AddBoosterChargeGauge(float amount)
	{
		if (GameData.Instance != null && GameData.Instance.battleStart != null && GameData.Instance.battleStart.RaceType == 4)
		{
			//BT_CHASE := 4, // 추격
			//마지막 코너에서 드리프트를 실패할 경우 : 해당 코너의 드리프트 실패는 다음 계산을 하지 않는다.
			if (playerCar.currentDriftActionTriggerIndex >= driftActionPoints.Count)
				return;
		}

		if (amount < 0)
		{
			return;
		}

		if (battleMode == BATTLE_MODE.TUTORIAL) //TUTORIAL
		{
			return;
		}

		hud.AddBoosterChargeGauge(amount);
	}

	public void AddTutorialBooster()
	{
		// Gives exactly one booster in the tutorial, through the car, the HUD and the car's B
		// count alike.
		if (IsTutorial)
		{
			playerCar.SetBoosterCount(1);
			hud.SetBooster(1);
			playerCar.SetBCount(1);
		}
	}
	#endregion //PLAYER_CONTROLL

	/// <summary>
	/// Runs before the judge index advances, so the index is the point just judged. The tutorial's
	/// third point (index 2) plays a fixed passenger voice. Exit points play the leave-drift sound,
	/// restart the gear schedule and play a voice 0.1 to 0.4 s later. Entry points play the
	/// enter-drift sound and, for BAD, MISS or PERFECT, a voice 0.5 to 1.0 s later. Grades that do
	/// not return early fall through to the random tail.
	/// </summary>
	public void OnDriftSound(GRADE_TYPE grade, int maxRange)
	{
		if (IsTutorial && currentDriftActionPointIndex == 2)
		{
			DriftSound_Tutorial(20503, 1, 0.4f);
		}
		else if (battleMode != BATTLE_MODE.TUTORIAL)
		{
			if (currentDriftActionPointIndex % 2 == 1)
			{
				if (null != playerCar)
				{
			        playerCar.carSound.OnLeaveDrift();
					gearAccTime = 0f;

					switch (grade)
					{
						case GRADE_TYPE.BAD:
							{
								DriftSound_Battle_Bad(Random.Range(0.1f, 0.4f));
								return;
							}
						case GRADE_TYPE.MISS:
							{
								DriftSound_Battle_Bad(Random.Range(0.1f, 0.4f));
								return;
							}
						case GRADE_TYPE.GOOD:
							{
								DriftSound_Battle_Good(Random.Range(0.1f, 0.4f));
								break;
							}
						case GRADE_TYPE.GREAT:
							{
								DriftSound_Battle_Perfect(Random.Range(0.1f, 0.4f));
								break;
							}
						case GRADE_TYPE.PERFECT:
							{
								DriftSound_Battle_Excellent(Random.Range(0.1f, 0.4f));
								return;
							}
					}
				}
			}
			else
			{
				if (null != playerCar)
				{
			        playerCar.carSound.OnEnterDrift();
				}

				switch (grade)
				{
					case GRADE_TYPE.BAD:
						{
							DriftSound_Battle_Bad(Random.Range(0.5f, 1.0f));
							return;
						}
					case GRADE_TYPE.MISS:
						{
							DriftSound_Battle_Bad(Random.Range(0.5f, 1.0f));
							return;
						}
					case GRADE_TYPE.PERFECT:
						{
							DriftSound_Battle_Excellent(Random.Range(0.5f, 1.0f));
							return;
						}
				}
			}
			
			
			// Half the time nothing more happens. Otherwise the car's drift sound plays after 0.1
			// to 0.3 s, and the passenger is shown unless the grade was BAD or MISS.
			if (Random.Range(0, 2) == 0)
			{
				switch (grade)
				{
					case GRADE_TYPE.GOOD:
						{
							break;
						}
					case GRADE_TYPE.GREAT:
						{
							break;
						}
				}

			}
			else
			{
				float wait = Random.Range(0.1f, 0.3f);
			    playerCar.OnDriftSound(wait);

			    if (grade != GRADE_TYPE.BAD && grade != GRADE_TYPE.MISS)
			    {
                    playerCar.InvokeOnDriftShowGirl(wait);
			    }
			}
		}
	}
	/// <summary>
	/// Each voice wrapper starts a coroutine that waits and then plays a named voice, only when the
	/// passenger id is above 0. GREAT uses "Battle_Perfect" and PERFECT uses "Battle_Excellent".
	/// The good-or-better versions show the smile cut-in immediately, before the wait.
	/// </summary>
	public void DriftSound_Battle_Bad(float secToWait)
	{
		StartCoroutine(IDriftSound_Battle_Bad(secToWait));
	}
	IEnumerator IDriftSound_Battle_Bad(float secToWait)
	{
		if (Instance.passengerGirlId > 0)
		{
			yield return new WaitForSeconds(secToWait);
			
			float audioLength = 0.0f;
			SoundManager.Instance.PlaySound("Battle_Bad", passengerGirlId, passengerGirlFamiliarityLevel, out audioLength);
		}
	}
	public void DriftSound_Battle_Good(float secToWait)
	{
		StartCoroutine(IDriftSound_Battle_Good(secToWait));
	}
	IEnumerator IDriftSound_Battle_Good(float secToWait)
	{
		if (Instance.passengerGirlId > 0)
		{	
			hud.ShowGirlSmileCutIn(1f);

			yield return new WaitForSeconds(secToWait);
			
			float audioLength = 0.0f;
			SoundManager.Instance.PlaySound("Battle_Good", passengerGirlId, passengerGirlFamiliarityLevel, out audioLength);
		}
	}
	public void DriftSound_Battle_Perfect(float secToWait)
	{
		StartCoroutine(IDriftSound_Battle_Perfect(secToWait));
	}
	IEnumerator IDriftSound_Battle_Perfect(float secToWait)
	{
		if (Instance.passengerGirlId > 0)
		{	
			hud.ShowGirlSmileCutIn(1f);
			
			yield return new WaitForSeconds(secToWait);
			
			float audioLength = 0.0f;
			SoundManager.Instance.PlaySound("Battle_Perfect", passengerGirlId, passengerGirlFamiliarityLevel, out audioLength);
		}
	}
	public void DriftSound_Battle_Excellent(float secToWait)
	{
		StartCoroutine(IDriftSound_Battle_Excellent(secToWait));
	}
	IEnumerator IDriftSound_Battle_Excellent(float secToWait)
	{
		if (Instance.passengerGirlId > 0)
		{
			hud.ShowGirlSmileCutIn(1f);

			yield return new WaitForSeconds(secToWait);
			
			float audioLength = 0.0f;
			SoundManager.Instance.PlaySound("Battle_Excellent", passengerGirlId, passengerGirlFamiliarityLevel, out audioLength);
		}
	}
	public void DriftSound_Tutorial(int girlID, int familiarity, float secToWait)
	{
		StartCoroutine(IDriftSound_Tutorial(girlID, familiarity, secToWait));
	}
	/// <summary>
	/// The tutorial voice always plays, for the given girl and familiarity, with no passenger
	/// check.
	/// </summary>
	IEnumerator IDriftSound_Tutorial(int girlID, int familiarity, float secToWait)
	{	
		hud.ShowGirlSmileCutIn(1f);
		
		yield return new WaitForSeconds(secToWait);
		
		float audioLength = 0.0f;
		
		SoundManager.Instance.PlaySound("Battle_Perfect", girlID, familiarity, out audioLength);
	}

	/// <summary>
	/// Plays the bad voice at once, without delay, for BAD or MISS when there is a passenger.
	/// </summary>
	public void OnDriftBadSound(HUD.DriftUIEffectParameters param)
	{	
	
		if (param.grade == GRADE_TYPE.BAD || param.grade == GRADE_TYPE.MISS)
		{	
			if (BattleManager.Instance.passengerGirlId > 0)
			{	
				float audioLength = 0.0f;
				SoundManager.Instance.PlaySound("Battle_Bad", passengerGirlId, passengerGirlFamiliarityLevel, out audioLength);
			}
		}
	}

	IEnumerator IDriftScreenTween()
	{
		// Plays the drift screen tween in reverse after one second.
		yield return new WaitForSeconds(1f);
		
		hud.driftScreen.parent.GetComponent<UITweener>().PlayReverse();
	}

	/// <summary>
	/// Compares the remaining distances, scaled by 1/10. With the enemy at 400 left and the player
	/// at 300 the value is +10, which plays "winning". Within ±5 (±50 distance) it plays "close",
	/// and -5 or below plays "losing".
	/// </summary>
	public void OnRaceWinLoseSound()
	{
		if (BattleManager.Instance.passengerGirlId <= 0 || IsSoloRace)
			return;

		float winOrLose = enemyCar.leftDistance - playerCar.leftDistance;
		winOrLose /= 10.0f;
		float audioLength = 0.0f;
		
		if (winOrLose <= -5f)
		{	
			SoundManager.Instance.PlaySound("Battle_Losing", passengerGirlId, passengerGirlFamiliarityLevel, out audioLength);
		}
		else if (winOrLose <= 5f)
		{
			SoundManager.Instance.PlaySound("Battle_Close", passengerGirlId, passengerGirlFamiliarityLevel, out audioLength);
		}
		else
		{
			SoundManager.Instance.PlaySound("Battle_Winning", passengerGirlId, passengerGirlFamiliarityLevel, out audioLength);
		}

	}

	System.Collections.IEnumerator PlayPrologueScript(MsgBattleResultAns result)
	{
		// Runs each result script in order and blocks touches until ScriptManager finishes it. It
		// then ends loading and returns to the start scene.
		for(int i = 0; i < result.CallScriptCount; ++i)
		{
			CallScript script = result.GetCallScript(i);
			ScriptManager.Instance.LoadScript(script.Girlid, script.Name, script.FmLevel, true);
			ScriptManager.Instance.RunScript(true);

			ScriptManager.Instance.SetSwallowTouch(true);

			while(ScriptManager.Instance.IsProcessing)
				yield return null;
		}
		ScriptManager.Instance.SetSwallowTouch(false);
		
		GameData.Instance.TraceMATEvent("TRACE_FINISH_PROLOGUE");

		LoadingDialog.Instance.EndLoad();
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, () => {}, CommonFunction.GetRandomLoadingTip(11));
		SceneLoader.Instance.LoadScene("BeginScene");
	}

	public void OnBattleResultAns(MsgBattleResultAns result)
	{
		// Stops voices and all car coroutines before choosing the next screen: prologue scripts,
		// the result sub scene (advancing the tutorial phase), or the start scene when the result
		// says withdraw.
		LoadingDialog.Instance.EndLoad();
		SoundManager.Instance.StopVoice();
		if( playerCar )
			playerCar.StopAllCoroutines();
		if( enemyCar )
			enemyCar.StopAllCoroutines();

		if( isPrologue ) {
			// 프롤로그 스크립트 재생 후 홈으로 이동.
			StartCoroutine(PlayPrologueScript(result));
		}
		else if( !result.HasWithdraw ) {
			if( playerCar )
				playerCar.OnFinishRaceSound();
			if( enemyCar )
				enemyCar.OnFinishRaceSound();
			UIManager.GetInstance().ReplaceSubScene(BATTLE_SUB_SCENES.BS_RESULT, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);

			if( Instance.IsTutorial ) {
				TutorialManager.Instance.NextPhase(true);
			}
		}
		else {
			LoadingDialog.Instance.EndLoad();
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, () => {}, CommonFunction.GetRandomLoadingTip(11));
			SceneLoader.Instance.LoadScene("BeginScene");
		}
	}

	public void ShowPassengerIcon()
	{
		if (passengerIcon != null)
		{
			passengerIcon.Show();
		}
	}

	public void HidePassengerIcon()
	{
		if (passengerIcon != null)
		{
			passengerIcon.Hide();
		}
	}

	public void TogglePause()
	{
		// Flips between 0 and 1: 1 becomes 0 and 0 becomes 1. A slow-motion 0.1 becomes 1.1.
		Time.timeScale = (Time.timeScale + 1) % 2;
		if (Time.timeScale == 0)
		{
			if (null != playerCar)
				playerCar.carSound.OnTutorialPause();
			if (null != enemyCar)
				enemyCar.carSound.OnTutorialPause();
		}
		else
		{
			if (null != playerCar)
				playerCar.carSound.OnTutorialResume();
			if (null != enemyCar)
				enemyCar.carSound.OnTutorialResume();
		}
	}

	public void FinishRace(bool isPlayer)
	{
		// Uses the player car's race time as the record.
		FinishRace(isPlayer, playerCar.raceSim.raceTime);
	}

	/// <summary>
	/// For the player, it records the time (and time-attack remainder) and finishes the car. For
	/// the opponent, it records the time and clears the retired flag; a chase then ends at once,
	/// won only if the player already finished. The first player finish ends the race: a solo race
	/// is a win, otherwise it is a win if the enemy has not finished.
	/// </summary>
	public void FinishRace(bool isPlayer, double timeRecord)
	{
		if(null != tutorialEffectManager)
		{
			tutorialEffectManager.TutorialPopupRelease();
			ScriptManager.Instance.Reset();
		}
		
		if (isPlayer)
		{
			battleResultUserTime = timeRecord;
			if (battleMode == BATTLE_MODE.TIME_ATTACK)
			{
				timeAttackUserRemainTime = leftTimeInTimeAttackMode;
			}
            playerCar.OnFinishRace();
		}
		else
		{
			battleResultIsOpponentRetired = false;
			battleResultOpponentTime = timeRecord;
			
			if( null != enemyCar )
                enemyCar.OnFinishRace();

			if (battleMode == BATTLE_MODE.CHASE)
			{
				StartCoroutine(OnEndRace(playerCar.isFinished));
				return;
			
			}
		}

		if (isPlayer == true && IsFinished == false)
		{
			StartCoroutine(OnEndRace(IsSoloRace ? true : (enemyCar.isFinished == false)));//만약 싱글게임이거나 적차보다 빠르게 들어온것이면 승리.
			IsFinished = true;
		}
	}

	/// <summary>
	/// Ends the race as a loss.
	/// </summary>
	public void FinishRaceOpponentWin()
	{
		StartCoroutine(OnEndRace(false));
	}

	IEnumerator OnEndRace(bool _isPlayerWin)
	{
		isPlayerWin = _isPlayerWin;
	
		// Adds the GREAT-plus-PERFECT share in percent: 4 of 10 points add 40. Then the sound
		// fades out and, 0.3 s later, the result is sent.
		battleResultScore += (int)(((float)(greatCount + perfectCount)) / (float)driftActionPoints.Count * 100);
		
		if (csController)
			csController.OnFadeOut();
		
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(OnEndRaceSend(isPlayerWin));
	}

	/// <summary>
	/// Sends the result once. It returns if already END, unless a retry forces it, and waits for
	/// login. Outside chases, when both times are known the lower time wins.
	/// </summary>
	System.Collections.IEnumerator OnEndRaceSend(bool _isPlayerWin, bool bForce = false)
	{
		if (raceState == RACE_STATE.END && bForce == false)
			yield break;
		while (Session.Instance.curState != Session.SN_State.Logined)
		{
			yield return null;
		}
		raceState = RACE_STATE.END;
		
		if (battleMode == BATTLE_MODE.CHASE)
		{
			playerCar.OnFinishRaceSound();
			enemyCar.OnFinishRaceSound();
		}
		if (battleResultOpponentTime > 0 && battleResultUserTime > 0 && battleMode != BATTLE_MODE.CHASE)
		{
			isPlayerWin = (battleResultUserTime < battleResultOpponentTime);
		}

		UIManager.GetInstance().hud.SetActiveMenuButton();

		bool isOk = false;

		Session.Instance.Send(
			GameData.Instance.CreateBattleResultReq()
			.SetIsPlayerWin(isPlayerWin)
			.SetTimeRecord(Instance.battleResultUserTime)
			.SetOpponentTimeRecord(Instance.battleResultOpponentTime)
			.SetLeftBoost(Instance.playerCar.GetBCount())
			.SetLinearMaxSpeed(battleResultUserStraightBestSpeed * 3.6f)
			.SetCornerMaxSpeed(battleResultUserDriftBestSpeed * 3.6f)
			.Build()
		);
		// If no answer arrives within 10 s: while still connected, a popup offers a retry (forced
		// resend) or exits to the entry level; when disconnected, GameData handles the timeout.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
		{
			if (Session.Instance.IsConnected())
			{
				LoadingDialog.Instance.EndLoad();
				//다시 시도할 팝업 나옴
				PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.TEXT,
					string.Empty,
					GameData.Instance.GetGameText("notice_popup_raceResultError"),
					GameData.Instance.GetGameText("notice_popup_raceResultError_retry"),
					GameData.Instance.GetGameText("notice_popup_raceResultError_exit"),
					(useRemapping) => {
					if (useRemapping)
						StartCoroutine(OnEndRaceSend(isPlayerWin, true));
					else
					{
						Session.Instance.Disconnect();
						Application.LoadLevel("Entry");
					}
				}, Vector3.zero);
			}
			else
			{
				GameData.Instance.NetworkTimeout(false);
			}
		}, null);

		yield return null;
	}

	public void OnEndPerformancePopup()
	{
		// Hides both performance popups; both must have been found during initialization.
		performancePopupPlayer.gameObject.SetActive(false);
		performancePopupEnemy.gameObject.SetActive(false);
	}

	public void OnResetToStart()
	{
		// Puts the race back to READY: restores the start button and the camera, zeroes the needle
		// and race time, and removes all skid marks. It does not reset the action point index or
		// the counters.
		raceState = RACE_STATE.READY;
		IsFinished = false;
		hud.startButton.SetActive(true);
		hud.driftLeftButton.SetActive(false);	// 좌, 우 드리프트 액션 버튼 출력
		hud.driftRightButton.SetActive(false);	// 좌, 우 드리프트 액션 버튼 출력
		hud.boosterButton.SetActive(false);
		followCamera.ChangeCameraMode(CAMERA_MODE.NORMAL);
		followCamera.isFovChanging = false;
		followCamera.SetCameraFOV(45.0f);
		rpmNeedleStop = false;
		isPressStartButton = false;
		needleZ = 0;
		realRacingTime = 0f;

		GameObject[] skidMarks = GameObject.FindGameObjectsWithTag("Skidmark");
		foreach (GameObject m in skidMarks)
		{
			Destroy(m);
		}
	}

	public void OnEnemyDriftResult(GRADE_TYPE enemyDriftGrade)
	{
		// Enemy drift, start and booster events take effect only in realtime multiplay.
		if (!IsRealtimeMultiPlay)
			return;

		BattleHelper.SetDriftActionBooster(enemyCar, enemyDriftGrade);
	}

	public void OnEnemyPerfectStart()
	{
		if (!IsRealtimeMultiPlay)
			return;
		enemyCar.OnStartEffect();
		enemyCar.UseStartBooster();
	}

	public void OnEnemyUseBooster()
	{
		if (!IsRealtimeMultiPlay)
			return;
		enemyCar.EnemyUseBooster(1.0f, false);
	}

	/// <summary>
	/// Applies a logged opponent action to the enemy car. A massive boost uses the action's
	/// modifier, or 1 without one. Unknown actions are ignored.
	/// </summary>
	public void OnEnemyRaceAction(RaceAction action)
	{
		switch (action.Action)
		{
			case (int)ACTION_ENUM.START_BOOST:
				{
					enemyCar.OnStartEffect();
					enemyCar.UseStartBooster();
					break;
				}
			case (int)ACTION_ENUM.MASSIVE_BOOST:
				{
					enemyCar.EnemyUseBooster(action.HasModifier ? action.Modifier : 1.0f, false);
					break;
				}
			case (int)ACTION_ENUM.MISS:
				{
					BattleHelper.SetDriftActionBooster(enemyCar, GRADE_TYPE.MISS);
					break;
				}
			case (int)ACTION_ENUM.BAD:
				{
					BattleHelper.SetDriftActionBooster(enemyCar, GRADE_TYPE.BAD);
					break;
				}
			case (int)ACTION_ENUM.GOOD:
				{
					BattleHelper.SetDriftActionBooster(enemyCar, GRADE_TYPE.GOOD);
					break;
				}
			case (int)ACTION_ENUM.GREAT:
				{
					BattleHelper.SetDriftActionBooster(enemyCar, GRADE_TYPE.GREAT);
					break;
				}
			case (int)ACTION_ENUM.PERFECT:
				{
					BattleHelper.SetDriftActionBooster(enemyCar, GRADE_TYPE.PERFECT);
					break;
				}
		}
	}
	
	private void OnApplicationPause(bool paused)
	{
		// On pause, the time scale is saved and set to 0. In race type 4, pausing also sends a
		// withdraw result and leaves for the start scene. On resume, the saved scale returns.
		if (paused)
		{
			lastTimeScale = Time.timeScale;
            Time.timeScale = 0;
			if (GameData.Instance.battleStart != null && GameData.Instance.battleStart.RaceType == 4)
			{
				Session.Instance.Send(
					GameData.Instance.CreateBattleResultReq()
					.SetWithdraw(true)
					.Build()
				);
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
				{
					GameData.Instance.NetworkTimeout(false);
				}, null);
				SceneLoader.Instance.LoadDummyScene("BeginScene");
			}
		}
		else// resume
		{
			Time.timeScale = lastTimeScale;
		}
	}
	public void SetCameraDramaticExceptionRange( TrackRange range ) {
	    followCamDramaticExceptionRange = range;
	}

	public void SetMain3DCameraOn(bool cameraOn)
	{
		// Enables or disables the first Camera on the follow camera object or its children.
		followCamera.GetComponentInChildren<Camera>().enabled = cameraOn;
	}
}
