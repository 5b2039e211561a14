/*
 * Runs a scripted tutorial race as a two-level state machine: a phase (currentTutorialPhase) and a
 * step number within it (stepIndex). NextStep raises stepIndex and runs the action for that phase
 * and step. Each action either chains straight on, or waits for something else to advance it: a
 * script-finished callback, a popup answer, a timed coroutine, or the per-frame polling in
 * UpdateTutorialSequance. That polling checks the player car's distance to the next drift action
 * point and the skip trigger. Pause and Resume freeze and release both cars around scripted
 * moments, and every analytics event name gets the current step and phase appended by
 * SetSeperator.
 */
using UnityEngine;
using System.Text;
using System.Collections;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Cached by the Instance getter and cleared in OnDestroy, so a later scene looks the object up
	/// again.
	/// </summary>
	static TutorialManager instance = null;

	public TUTORIAL_PHASE currentTutorialPhase;
	/// <summary>
	/// Step within the current phase. 0 means no step has run yet. NextStep pre-increments, so the
	/// first step of every phase is 1.
	/// </summary>
	public int stepIndex;

	/// <summary>
	/// Set on first entry to the END phase or by SkipTutorial. Once true, LOADING step 1 no longer
	/// replays the start script.
	/// </summary>
	private bool isFinish;

	private GameObject judgeBeam = null;

	private GameObject guideObject;
	private Animator[] guideAnimators;
	public Camera guideCamera;

	/// <summary>
	/// Set in Start from bit 10 of SystemOpenFlag. Only this flag decides whether the skip button
	/// is shown and hidden around popups.
	/// </summary>
	private bool isTutorialSkip = false;

	private SkipTrigger trigger = null;

	/// <summary>
	/// True while IDelayedGotoStep is waiting. NextStep returns immediately while it is set, so
	/// other advances during the delay are dropped.
	/// </summary>
	private bool duringDelayedGotoStep = false;

	private float accumTime = 0.0f;

	/// <summary>
	/// Armed in DRIFT2 step 1 and consumed once in UpdateTutorialSequance, so positions are
	/// recorded a single time per arming.
	/// </summary>
	private bool isRecordNeeded;
	/// <summary>
	/// Snapshots taken by RecordPosition and restored by RepositionToLastPoint when the player
	/// retries the drift.
	/// </summary>
	private TutorialPositionRecordData playerRecordData = null;
	private TutorialPositionRecordData enemyRecordData = null;

	/// <summary>
	/// Written by OnSuccessPerfectStart during the countdown. Read at START step 11 to choose
	/// between the success script and the retry popup.
	/// </summary>
	private bool isSuccessLastPerfectStart;

	/// <summary>
	/// Public value that starts at -3 and is changed to -15 at NITRO step 6.
	/// </summary>
	public float enemyAimingPos = -3.0f;

	/// <summary>
	/// Stays true until the first START script finishes.
	/// </summary>
	public bool isTutorialDuck = true;

	/// <summary>
	/// Starts at 999, above every threshold checked (the largest is 310), so no distance check
	/// passes before the first real calculation.
	/// </summary>
	private float distance2NextDriftActionPoint = 999.0f;

	/// <summary>
	/// Lazily finds the scene object named "TutorialManager" and caches its component. If none
	/// exists it returns null without caching, so later calls search again.
	/// </summary>
	public static TutorialManager Instance
	{
		get
		{
			if( instance == null )
			{
				if( GameObject.Find("TutorialManager") )
				{
					instance = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
				}
				else
				{
					return null;
				}
			}

			return instance;
		}
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Starts in the LOADING phase and builds the guide prefab. It caches the guide camera and the
	/// animators of children tuto01 to tuto03 as indices 0 to 2 for SetTutorialGuide. It reads
	/// BattleManager's cars, so those must already exist when Start runs.
	/// </summary>
	void Start()
	{
		currentTutorialPhase = TUTORIAL_PHASE.TUTORIAL_00_LOADING;
		guideObject = Instantiate( ResourceManager.Instance.Load( "Prefabs/Battle/TutorialGuide" ) ) as GameObject;
		guideCamera = guideObject.GetComponent<Camera>();
		guideAnimators = new Animator[3];
		guideAnimators[0] = ( guideObject.transform.Find("tuto01") as Transform ).GetComponent<Animator>();
		guideAnimators[1] = ( guideObject.transform.Find("tuto02") as Transform ).GetComponent<Animator>();
		guideAnimators[2] = ( guideObject.transform.Find("tuto03") as Transform ).GetComponent<Animator>();
		
		// Bit 10 of the user's system flags enables the skip button for the whole tutorial.
		if( ( GameData.Instance.user.UserInfo.SystemOpenFlag & ( 1 << 10 ) ) != 0 )
		{
			isTutorialSkip = true;
		}

		// The trigger is built only once. Voice language defaults to 0 when no preference is
		// stored.
		if( trigger == null )
		{
			SkipTrigger.MakeTriggerData();
			int langCode = 0;
			if( PlayerPrefs.HasKey("VOICE_COUNTRY_CODE") )
			{
				langCode = PlayerPrefs.GetInt("VOICE_COUNTRY_CODE");
			}
			trigger = new SkipTrigger( BattleManager.Instance.playerCar, BattleManager.Instance.enemyCar, langCode );
		}

		GameData.Instance.TraceMATEvent( "TRACE_TUTORIALRACE_INIT" );
	}

	void MakeSkipTriggerData()
	{
	}

	/// <summary>
	/// Creates the red beam as a child of the player car with identity local transform so it moves
	/// with the car. NITRO step 1 uses judgeBeam, so DRIFT1 step 2 must have run first.
	/// </summary>
	void SetJudgeBeam()
	{
		judgeBeam = Instantiate( ResourceManager.Instance.Load( "Prefabs/Battle/beam_red" ) ) as GameObject;
		judgeBeam.transform.parent = BattleManager.Instance.playerCar.transform;
		judgeBeam.transform.localPosition = Vector3.zero;
		judgeBeam.transform.localRotation = Quaternion.identity;
		judgeBeam.transform.localScale = Vector3.one;
		judgeBeam.GetComponent<Animator>().Play("beam_red");
	}

	/// <summary>
	/// Index 0 to 2 selects one of the guide animators from Start. Before Start has built the array
	/// this does nothing.
	/// </summary>
	void SetTutorialGuide( int tutorialGuideIndex, bool isShow )
	{
		if( guideAnimators == null )
		{
			return;
		}
		guideAnimators[tutorialGuideIndex].gameObject.SetActive( isShow );
	}

	public void DelayedGotoStep( int step, float delay = 0f )
	{
		StartCoroutine( IDelayedGotoStep(step, delay) );
	}

	/// <summary>
	/// After the delay it jumps only if stepIndex is not already the target, so a step reached in
	/// the meantime is not run twice.
	/// </summary>
	IEnumerator IDelayedGotoStep( int step, float delay )
	{
		duringDelayedGotoStep = true;
		yield return new WaitForSeconds( delay );
		duringDelayedGotoStep = false;

		if( stepIndex != step )
		{
			GotoStep( step );
		}
	}

	/// <summary>
	/// Sets stepIndex one below the target because NextStep pre-increments. For example,
	/// GotoStep(5) sets 4, then NextStep makes it 5 and runs step 5 of the current phase.
	/// </summary>
	public void GotoStep( int step )
	{
		stepIndex = step - 1;
		NextStep();
	}

	public void NextStep( bool isSuccess = true )
	{
		// Ignores all advances while a delayed GotoStep is pending.
		if( duringDelayedGotoStep )
		{
			return;
		}

		++stepIndex;

		switch( currentTutorialPhase )
		{
			// LOADING step 1 shows the skip button if allowed and plays the opening script. When
			// the script finishes it moves on to the next phase.
			case TUTORIAL_PHASE.TUTORIAL_00_LOADING:
			if( stepIndex == 1 )
			{
				if( !isFinish )
				{
					if( isTutorialSkip )
					{
						if( !BattleManager.Instance.tutorialEffectManager.skipObject.activeSelf )
						{
							BattleManager.Instance.tutorialEffectManager.skipObject.SetActive( true );
						}
					}

					BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
					(
						"Race_Tutorial_Start",
						1,
						delegate()
						{
							NextPhase();
						}
					);
				}
			}
			break;

			// START step 1 shows the HUD and guide 0 and plays the first script. Its callback
			// clears isTutorialDuck, hides the guide and advances.
			case TUTORIAL_PHASE.TUTORIAL_00_START:
			if( stepIndex == 1 )
			{
				BattleManager.Instance.tutorialEffectManager.OpenPopup( null, 3900 );
				BattleManager.Instance.tutorialEffectManager.SetActiveDimmed( false );
				BattleManager.Instance.tutorialEffectManager.SetTutorialDepth( 3999 );

				UIManager.GetInstance().ShowHUD();

				SetTutorialGuide( 0, true );

				BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
				(
					"Race_Tutorial_StartTutorial_1",
					1,
					delegate()
					{
						isTutorialDuck = false;
						SetTutorialGuide( 0, false );
						NextStep();
					}
				);
			}
			else if( stepIndex == 2 )
			{
				// Steps 2 to 9 only call NextStep, so step 1's callback falls through nested calls
				// straight to step 10.
				NextStep();
			}
			else if( stepIndex == 3 )
			{
				NextStep();
			}
			else if( stepIndex == 4 )
			{
				NextStep();
			}
			else if( stepIndex == 5 )
			{
				NextStep();
			}
			else if( stepIndex == 6 )
			{
				NextStep();
			}
			else if( stepIndex == 7 )
			{
				NextStep();
			}
			else if( stepIndex == 8 )
			{
				NextStep();
			}
			else if( stepIndex == 9 )
			{
				NextStep();
			}
			else if( stepIndex == 10 )
			{
				// Step 10 highlights the start button with finger and focus animations, puts both
				// cars back at the start, resumes them and starts the countdown.
				BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();

				BattleManager.Instance.tutorialEffectManager.OpenPopup( BattleManager.Instance.hud.startButton, 3900 );
				BattleManager.Instance.tutorialEffectManager.SetActiveDimmed(false);
				BattleManager.Instance.tutorialEffectManager.FingerAnimation
				(
					new AnimationData( AnimationPositionType.BattleAccel, new Vector3( 1.3f, 1.3f, 1.3f ), new Vector3( 1.0f, 1.0f, 1.0f ), 0.3f, iTween.EaseType.spring, "once", delegate() { return; } ), Vector3.zero
				);

				BattleManager.Instance.tutorialEffectManager.FocusAnimation
				(
					new AnimationData( AnimationPositionType.BattleGreen, new Vector3( 0.5f, 0.53f, 0.5f ), new Vector3( 0.3f, 0.3f, 0.3f ), 0.3f, iTween.EaseType.spring, "pingpong", delegate() { return; } ), Vector3.zero
				);

				// Makes the perfect-start range marker fully visible for this attempt.
				BattleManager.Instance.hud.perfectRangeMarker.alpha = 1.0f;
				BattleManager.Instance.OnResetToStart();
				this.Resume();
				ResetToStartZone();
				BattleManager.Instance.OnStartCount();


				// Step 11 follows after 5 seconds whether or not the player acted.
				DelayedNextStep( 5.0f );
			}
			else if( stepIndex == 11 )
			{
				BattleManager.Instance.tutorialEffectManager.FocusDestroy();

				// Step 11 either plays the success script and moves on, or pauses and opens the
				// retry popup at step 12.
				if( isSuccessLastPerfectStart )
				{
					GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_SUCCESS_START" ) );

					BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();
					BattleManager.Instance.tutorialEffectManager.OpenPopup( null, 3900 );
					BattleManager.Instance.tutorialEffectManager.SetActiveDimmed( false );
					BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
					(
						"Race_Tutorial_StartTutorial_4",
						1,
						delegate()
						{
							Resume();
							NextPhase();
						}
					);
				}
				else
				{
					// The cars stay paused until the player answers the popup.
					Pause();
					NextStep();
				}
			}
			else if( stepIndex == 12 )
			{
				GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_STARTPOPUP_OPEN" ) );
				// The skip button is hidden while the popup is open and shown again in its
				// callback.
				if( isTutorialSkip )
				{
					BattleManager.Instance.tutorialEffectManager.skipObject.SetActive( false );
				}

				PopupManager.GetInstance().AddCommonPopup
				(
					string.Empty,
					CommonPopup.ICONTYPE.ALERT,
					GameData.Instance.GetGameText( "tutorial_popup_context_1" ),
					GameData.Instance.GetGameText( "tutorial_popup_ok" ),
					GameData.Instance.GetGameText( "tutorial_popup_no" ),
					delegate ( bool b )
					{
						if( isTutorialSkip )
						{
							BattleManager.Instance.tutorialEffectManager.skipObject.SetActive( true );
						}

						// Retry stops the car sound and restarts at step 1, which chains back to
						// step 10. There the cars are reset and resumed.
						if (b)
						{
							GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_STARTPOPUP_RETRY" ) );
							SoundStop();
							GotoStep( 1 );
						}
						else
						{
							// Declining resumes the cars and moves to the next phase after the
							// follow-up script.
							Resume();
							GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_STARTPOPUP_NEXT" ) );
									
							BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();
							BattleManager.Instance.tutorialEffectManager.OpenPopup( null, 3900 );
							BattleManager.Instance.tutorialEffectManager.SetActiveDimmed( false );
							BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
							(
								"Race_Tutorial_StartTutorial_4",
								1,
								delegate()
								{
									NextPhase();
								}
							);
						}
					}
				);  
			}
			break;

			case TUTORIAL_PHASE.TUTORIAL_01_DRIFT1:
			// DRIFT1 step 1 turns the trigger off. UpdateTutorialSequance then fires triggers and
			// advances once the car is within 50 units of the next drift point.
			if( stepIndex == 1 )
			{
				trigger.OffTrigger();
			}
			else if( stepIndex == 2 )
			{
				// Step 2 freezes the cars, shows guide 1 and attaches the judge beam before the
				// drift explanation script. The script's callback advances to step 3.
				Pause();
				SetTutorialGuide( 1, true );
				SetJudgeBeam();

				BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
				(
					"Race_Tutorial_StartTutorial_5",
					1,
					delegate()
					{
						SetTutorialGuide( 1, false );
						NextStep();
					}
				);
			}
			else if( stepIndex == 3 )
			{
				// Releases the cars and moves to the next phase.
				Resume();
				NextPhase();
			}
			else if( stepIndex == 4 )
			{
				// Step 4 shows a finger on the right drift button and pulses a focus ring. The
				// focus first zooms in once, then its callback starts an endless pingpong pulse.
				BattleManager.Instance.tutorialEffectManager.FingerAnimation
				(
					new AnimationData( AnimationPositionType.BattlDriftRight, new Vector3( 1.3f, 1.3f, 1.3f ), new Vector3( 1.3f, 1.3f, 1.3f ), 0.3f, iTween.EaseType.spring, "once", delegate() { return; } ), Vector3.zero
				);

				BattleManager.Instance.tutorialEffectManager.FocusAnimation
				(
					new AnimationData( AnimationPositionType.BattlDriftRight, new Vector3( 5.0f, 5.0f, 5.0f ), new Vector3( 1.0f, 1.0f, 1.0f ), 0.3f, iTween.EaseType.spring, "once", delegate()
					{
						BattleManager.Instance.tutorialEffectManager.FocusAnimation( new AnimationData( AnimationPositionType.BattlDriftRight, new Vector3( 1.0f, 1.0f, 1.0f ), new Vector3( 1.3f, 1.3f, 1.3f ), 0.5f, iTween.EaseType.easeInOutQuad, "pingpong", null ), Vector3.zero );
					} ), Vector3.zero
				);
				// Step 5 follows after 0.3 seconds, and step 6 follows step 5 after 0.1 seconds.
				DelayedNextStep( 0.3f );
			}
			else if( stepIndex == 5 )
			{
				BattleManager.Instance.tutorialEffectManager.FingerAnimation
				(
					new AnimationData( AnimationPositionType.BattlDriftRight, new Vector3( 1.3f, 1.3f, 1.3f ), new Vector3( 1.0f, 1.0f, 1.0f ), 0.3f, iTween.EaseType.spring, "once", delegate() { return; } ), Vector3.zero
				);
				DelayedNextStep( 0.1f );
			}
			else if( stepIndex == 6 )
			{
				// Step 6 performs the drift for the player: a PERFECT drift effect on the car and
				// a GREAT result in the HUD.
				BattleManager.Instance.playerCar.StartDriftEffect( GRADE_TYPE.PERFECT, true );
				ShowGreatDriftResult();

				// Marks the current drift point as entered and moves the index on, so distance
				// checks now target the following point.
				BattleManager.Instance.playerCar.driftActionEntered[BattleManager.Instance.currentDriftActionPointIndex] = true;
				++BattleManager.Instance.currentDriftActionPointIndex;
				NextStep();
			}
			else if( stepIndex == 7 )
			{

			}
			else if( stepIndex == 8 )
			{
				// Step 8 runs after UpdateTutorialSequance sees the car within 2 units at step 7.
				// It repeats the scripted drift for the next point and waits 1 second before step
				// 9.
				BattleManager.Instance.tutorialEffectManager.FocusDestroy();

				BattleManager.Instance.tutorialEffectManager.FingerAnimation
				(
					new AnimationData( AnimationPositionType.BattleAccel, new Vector3( 1.0f, 1.0f, 1.0f ), new Vector3( 1.3f, 1.3f, 1.3f ), 0.2f, iTween.EaseType.spring, "once", delegate()  { return; }  ), Vector3.zero
				);
				ShowGreatDriftResult();

				BattleManager.Instance.playerCar.driftActionEntered[BattleManager.Instance.currentDriftActionPointIndex] = true;
				++BattleManager.Instance.currentDriftActionPointIndex;

				DelayedNextStep( 1.0f );
			}
			else if( stepIndex == 9 )
			{
				// Step 9 pauses the cars, removes the finger and plays the closing script. Its
				// callback resumes the cars and moves to the next phase.
				Pause();
				BattleManager.Instance.tutorialEffectManager.FingerDestroy();

				BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
				(
					"Race_Tutorial_StartTutorial_6",
					1,
					delegate()
					{
						Resume();
						NextPhase();
					}
				);
			}
			break;

			case TUTORIAL_PHASE.TUTORIAL_02_DRIFT2:
			// DRIFT2 step 1 highlights the right drift button and arms position recording.
			// UpdateTutorialSequance records positions within 80 units and advances.
			if( stepIndex == 1 )
			{
				BattleManager.Instance.tutorialEffectManager.OpenPopup( BattleManager.Instance.hud.driftRightButton, 3900 );
				BattleManager.Instance.tutorialEffectManager.SetActiveDimmed( false );
				isRecordNeeded = true;
			}
			else if( stepIndex == 2 )
			{
				// Step 2 chains straight on to step 3.
				NextStep();
			}
			else if( stepIndex == 3 )
			{
				// Step 3 starts the zoom-then-pulse focus on the right drift button and chains to
				// step 4. Step 4 does nothing itself.
				BattleManager.Instance.tutorialEffectManager.FocusAnimation
				(
					new AnimationData( AnimationPositionType.BattlDriftRight, new Vector3( 5.0f, 5.0f, 5.0f ), new Vector3( 1.0f, 1.0f, 1.0f ), 0.3f, iTween.EaseType.spring, "once", delegate()
					{
						BattleManager.Instance.tutorialEffectManager.FocusAnimation( new AnimationData( AnimationPositionType.BattlDriftRight, new Vector3( 1.0f, 1.0f, 1.0f ), new Vector3( 1.3f, 1.3f, 1.3f ), 0.5f, iTween.EaseType.easeInOutQuad, "pingpong", null ), Vector3.zero );
					} ), Vector3.zero
				);
				NextStep();
			}
			else if( stepIndex == 4 )
			{

			}
			else if( stepIndex == 5 )
			{
				// Step 5 pauses the cars, re-shows the focus pulse and plays a script whose
				// callback does not advance.
				Pause();
				BattleManager.Instance.tutorialEffectManager.FocusAnimation
				(
					new AnimationData( AnimationPositionType.BattlDriftRight, new Vector3( 5.0f, 5.0f, 5.0f ), new Vector3( 1.0f, 1.0f, 1.0f ), 0.3f, iTween.EaseType.spring, "once", delegate()
					{
						BattleManager.Instance.tutorialEffectManager.FocusAnimation( new AnimationData( AnimationPositionType.BattlDriftRight, new Vector3( 1.0f, 1.0f, 1.0f ), new Vector3( 1.3f, 1.3f, 1.3f ), 0.5f, iTween.EaseType.easeInOutQuad, "pingpong", null ), Vector3.zero );
					} ), Vector3.zero
				);

				BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
				(
					"Race_Tutorial_StartTutorial_8",
					1,
					delegate()
					{
					}
				);
			}
			else if( stepIndex == 6 )
			{
				// Step 6 only releases the cars.
				Resume();
			}
			else if( stepIndex == 7 )
			{
				// Step 7 pauses the cars, clears the focus and guide 2, and asks whether to retry
				// the drift.
				GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_FAIL_DRIFT" ) );
				if( isTutorialSkip )
				{
					BattleManager.Instance.tutorialEffectManager.skipObject.SetActive( false );
				}

				Pause();
				BattleManager.Instance.tutorialEffectManager.FocusDestroy();

				SetTutorialGuide( 2, false );

				GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_DRIFTPOPUP_OPENDRIFT" ) );
						
				PopupManager.GetInstance().AddCommonPopup
				(
					string.Empty,
					CommonPopup.ICONTYPE.ALERT,
					GameData.Instance.GetGameText( "tutorial_popup_context_2" ),
					GameData.Instance.GetGameText( "tutorial_popup_ok" ),
					GameData.Instance.GetGameText( "tutorial_popup_no" ),
					delegate ( bool b )
					{
						if( isTutorialSkip )
						{
							BattleManager.Instance.tutorialEffectManager.skipObject.SetActive( true );
						}

						if (b)
						{
							// Retry rewinds the drift point index to 0 and restores the positions
							// recorded in step 1. It then restarts this phase at step 1, which
							// re-arms recording.
							Resume();
							BattleManager.Instance.currentDriftActionPointIndex = 0;
							RepositionToLastPoint();
							GotoStep( 1 );
							GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_DRIFTPOPUP_RETRY_DRIFT" ) );
						}
						else
						{
							// Declining continues to step 8, the success script, which leads to
							// the next phase.
							Resume();
							NextStep();
							GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_DRIFTPOPUP_GO_NEXT" ) );
						}
					}
				);  
		
			}
			else if( stepIndex == 8 )
			{
				GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_SUCCESS_DRIFT" ) );

				BattleManager.Instance.tutorialEffectManager.FocusDestroy();
				BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
				(
					"Race_Tutorial_StartTutorial_10",
					1,
					delegate()
					{
						SetTutorialGuide( 2, false );
						Resume();
						NextPhase();
					}
				);
			}
			break;

			case TUTORIAL_PHASE.TUTORIAL_03_DRIFT3:
			// DRIFT3 step 1 turns the trigger off. UpdateTutorialSequance then fires triggers and
			// leaves the phase once the drift point index passes 3.
			if( stepIndex == 1 )
			{
				trigger.OffTrigger();
			}
			break;
			
			case TUTORIAL_PHASE.TUTORIAL_05_DRIFT4:
			// DRIFT4 step 1 waits for UpdateTutorialSequance to see the car within 310 units of
			// the next drift point.
			if( stepIndex == 1 )
			{
				
			}
			else if( stepIndex == 2 )
			{
				// Step 2 highlights the left drift button and plays the explanation. Its callback
				// starts the focus pulse, resumes the cars and schedules step 3 after 2 seconds.
				BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();

				BattleManager.Instance.tutorialEffectManager.OpenPopup( BattleManager.Instance.hud.driftLeftButton, 3900 );
				BattleManager.Instance.tutorialEffectManager.SetActiveDimmed( false );

				BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
				(
					"Race_Tutorial_StartTutorial_11",
					1,
					delegate()
					{
						BattleManager.Instance.tutorialEffectManager.FocusAnimation
						(
						new AnimationData( AnimationPositionType.BattlDriftLeft, new Vector3( 5.0f, 5.0f, 5.0f ), new Vector3( 1.0f, 1.0f, 1.0f ), 0.3f, iTween.EaseType.spring, "once", delegate()
						{
							BattleManager.Instance.tutorialEffectManager.FocusAnimation( new AnimationData( AnimationPositionType.BattlDriftLeft, new Vector3( 1.0f, 1.0f, 1.0f ), new Vector3( 1.3f, 1.3f, 1.3f ), 0.5f, iTween.EaseType.easeInOutQuad, "pingpong", null ), Vector3.zero );
						} ), Vector3.zero
						);
						Resume();
						DelayedNextStep( 2.0f );
					}
				);
			}
			else if( stepIndex == 3 )
			{
				// Step 3 removes the focus. UpdateTutorialSequance leaves the phase once the drift
				// point index passes 5.
				BattleManager.Instance.tutorialEffectManager.FocusDestroy();
			}
			break;

			case TUTORIAL_PHASE.TUTORIAL_04_NITRO:
			if( stepIndex == 1 )
			{
				// NITRO step 1 plays the beam's "start" state at speed -1 and then "beam_red".
				// After 2 seconds it moves to step 2.
				judgeBeam.GetComponent<Animator>().Play("start");
				judgeBeam.GetComponent<Animator>().speed = -1.0f;
				judgeBeam.GetComponent<Animator>().Play("beam_red");

				DelayedNextStep( 2.0f );
			}
			else if( stepIndex == 2 )
			{
				// Step 2 turns the trigger off and chains into step 3's script.
				// UpdateTutorialSequance then waits there until no trigger and no script remain.
				trigger.OffTrigger();
				NextStep();
			}
			else if( stepIndex == 3 )
			{
				BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();

				BattleManager.Instance.tutorialEffectManager.OpenPopup( null, 3900 );
				BattleManager.Instance.tutorialEffectManager.SetActiveDimmed( false );

				BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
				(
					"Race_Tutorial_StartTutorial_12",
					1,
					delegate()
					{
					}
				);
			}
			else if( stepIndex == 4 )
			{

			}
			else if( stepIndex == 5 )
			{
				// Step 5 grants the tutorial booster, highlights the booster button and pulses a
				// focus ring on it.
				BattleManager.Instance.AddTutorialBooster();

				BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();

				BattleManager.Instance.tutorialEffectManager.OpenPopup( BattleManager.Instance.hud.boosterButton, 3900 );
				BattleManager.Instance.tutorialEffectManager.SetActiveDimmed( false );

				BattleManager.Instance.tutorialEffectManager.FocusAnimation
				(
					new AnimationData( AnimationPositionType.BattleNitro, new Vector3( 5.0f, 5.0f, 5.0f ), new Vector3( 1.0f, 1.0f, 1.0f ), 0.3f, iTween.EaseType.spring, "once", delegate()
					{
						BattleManager.Instance.tutorialEffectManager.FocusAnimation( new AnimationData( AnimationPositionType.BattleNitro, new Vector3( 1.0f, 1.0f, 1.0f ), new Vector3( 1.3f, 1.3f, 1.3f ), 0.5f, iTween.EaseType.easeInOutQuad, "pingpong", null ), Vector3.zero );
					} ), Vector3.zero
				);
			}
			else if( stepIndex == 6 )
			{
				// Step 6 clears the highlight, resumes the cars and sets enemyAimingPos to -15.
				// After 2 seconds step 7 moves to the next phase.
				BattleManager.Instance.tutorialEffectManager.FocusDestroy();

				BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();
				BattleManager.Instance.tutorialEffectManager.OpenPopup( null, 3900 );
				BattleManager.Instance.tutorialEffectManager.SetActiveDimmed( false );

				Resume();
				enemyAimingPos = -15.0f;

				DelayedNextStep( 2.0f );
			}
			else if( stepIndex == 7 )
			{
				NextPhase();
			}
			break;

			case TUTORIAL_PHASE.TUTORIAL_06_GOAL:
			if( stepIndex == 1 )
			{
				
			}
			break;

			case TUTORIAL_PHASE.TUTORIAL_07_END:
			// Runs for every step of END, but only the first entry releases the popup and hides
			// the skip button.
			if( !isFinish )
			{
				isFinish = true;

				BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();
				if( isTutorialSkip )
				{
					BattleManager.Instance.tutorialEffectManager.skipObject.SetActive( false );
				}
			}
			if( stepIndex == 1 )
			{
				// Step 1 plays the ending script, records the end event and reports tutorial
				// completion. Step 2 releases the popup and destroys the trigger.
				BattleManager.Instance.tutorialEffectManager.TutorialScriptPlay
				(
					"Race_Tutorial_End",
					1,
					delegate()
					{
					}
				);

				GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_END" ) );
				ConversionTracker.Instance.TutorialCompletion();
			}
			else if( stepIndex == 2 )
			{
				BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();
				trigger.Destroy();
			}
			break;
		}
	}

	/// <summary>
	/// Advances to the phase with the next enum value and runs its step 1. The trace is sent
	/// afterwards, so its suffix shows the stepIndex reached by step 1 and any steps it chained
	/// through.
	/// </summary>
	public void NextPhase( bool isSuccess = true )
	{
		currentTutorialPhase += 1;
		stepIndex = 0;
		NextStep();

		GameData.Instance.TraceMATEvent( SetSeperator( "TRACE_TUTORIALRACE_PHASE_" + currentTutorialPhase.ToString() ) );
	}

	
	/// <summary>
	/// Jumps to any phase and step using the same one-below trick as GotoStep.
	/// </summary>
	public void GoToPhase( TUTORIAL_PHASE phase, int _stepIndex )
	{
		currentTutorialPhase = phase;
		stepIndex = _stepIndex - 1;
		NextStep();
	}
	

	/// <summary>
	/// Unlike DelayedGotoStep, this neither blocks other advances nor checks the step. It calls
	/// NextStep after the delay, whatever step is current by then.
	/// </summary>
	void DelayedNextStep( float delay )
	{
		StartCoroutine( IDelayedNextStep(delay) );
	}

	IEnumerator IDelayedNextStep( float delay )
	{
		yield return new WaitForSeconds( delay );
		NextStep();
	}

	void Update()
	{
		UpdateTutorialSequance();
	}

	/// <summary>
	/// Per-frame polling for steps that wait on the car's position or on the trigger. Phases and
	/// steps not listed here wait on callbacks instead.
	/// </summary>
	void UpdateTutorialSequance()
	{
		switch( currentTutorialPhase )
		{
		case TUTORIAL_PHASE.TUTORIAL_00_START:
			break;

		case TUTORIAL_PHASE.TUTORIAL_01_DRIFT1:
			if( stepIndex == 1 )
			{

				BattleCar car = BattleManager.Instance.playerCar;

				// Trigger callouts fire only while no script is running, so they never overlap a
				// tutorial script.
				if( trigger.TriggerChecker() )
				{
					if( !ScriptManager.Instance.IsProcessing )
					{
						trigger.OnTrigger();
					}
				}

				CalculateDistance2NextDriftAction();
				if( distance2NextDriftActionPoint < 50.0f )
				{
					NextStep();
				}
			}
			else if( stepIndex == 3 )
			{
				CalculateDistance2NextDriftAction();
				if( distance2NextDriftActionPoint < 10.0f )
				{
					NextStep();
				}
			}
			else if( stepIndex == 7 )
			{
				CalculateDistance2NextDriftAction();
				if( distance2NextDriftActionPoint < 2.0f )
				{
					NextStep();
				}
			}
			break;

		case TUTORIAL_PHASE.TUTORIAL_02_DRIFT2:
			if( stepIndex == 1 )
			{
				CalculateDistance2NextDriftAction();

				// Taking the snapshot once at 80 units gives the drift retry a start point before
				// the drift point.
				if( isRecordNeeded && distance2NextDriftActionPoint < 80.0f )
				{
					isRecordNeeded = false;
					RecordPosition();
					NextStep();
				}
			}
			else if( stepIndex == 2 )
			{
				CalculateDistance2NextDriftAction();
				if( distance2NextDriftActionPoint < 5.0f )
				{
					NextStep();
				}
			}
			break;

		case TUTORIAL_PHASE.TUTORIAL_03_DRIFT3:
			if( stepIndex == 1 )
			{
				if( trigger.TriggerChecker() )
				{
					if( !ScriptManager.Instance.IsProcessing )
					{
						trigger.OnTrigger();
					}
				}

				// The phase ends when the index reaches 4.
				if( BattleManager.Instance.currentDriftActionPointIndex > 3 )
				{
					NextPhase();
				}
			}
			break;

		case TUTORIAL_PHASE.TUTORIAL_05_DRIFT4:
			if( stepIndex == 1 )
			{

				CalculateDistance2NextDriftAction();
				if( distance2NextDriftActionPoint < 310.0f )
				{
					NextStep();
				}
			}
			else if( stepIndex == 3 )
			{
				if( BattleManager.Instance.currentDriftActionPointIndex > 5 )
				{
					NextPhase();
				}
			}
			break;

		case TUTORIAL_PHASE.TUTORIAL_04_NITRO:
			if( stepIndex == 3 )
			{
				// While triggers keep firing they are played. Once none is pending and no script
				// is running, the tutorial jumps to step 5.
				if( trigger.TriggerChecker() )
				{
					if( !ScriptManager.Instance.IsProcessing )
					{
						trigger.OnTrigger();
					}
				}
				else if( !ScriptManager.Instance.IsProcessing )
				{
					GotoStep( 5 );
				}
			}
			break;

		case TUTORIAL_PHASE.TUTORIAL_06_GOAL:
			break;

		case TUTORIAL_PHASE.TUTORIAL_07_END:
			break;
		}
	}

	/// <summary>
	/// Forces the END phase with stepIndex 3, past END's steps 1 and 2, so the ending script and
	/// trigger destruction in NextStep are not run from here. It also ends the race.
	/// </summary>
	public void SkipTutorial()
	{
		isFinish = true;
		currentTutorialPhase = TUTORIAL_PHASE.TUTORIAL_07_END;
		stepIndex = 3;

		BattleManager.Instance.FinishRace( true );

		BattleManager.Instance.tutorialEffectManager.TutorialPopupRelease();
		if( isTutorialSkip )
		{
			BattleManager.Instance.tutorialEffectManager.skipObject.SetActive( false );
		}
	}

	public void SoundStop()
	{
		BattleManager.Instance.playerCar.carSound.OnTutorialStop();
	}

	/// <summary>
	/// Freezes both cars and pauses the player car's sound. Resume undoes exactly these three
	/// changes.
	/// </summary>
	public void Pause()
	{
		BattleManager.Instance.playerCar.IsStuck = true;
		BattleManager.Instance.enemyCar.IsStuck = true;
		BattleManager.Instance.playerCar.carSound.OnTutorialPause();
	}

	public void Resume()
	{
		BattleManager.Instance.playerCar.IsStuck = false;
		BattleManager.Instance.enemyCar.IsStuck = false;
		BattleManager.Instance.playerCar.carSound.OnTutorialResume();
	}

	public void ResetToStartZone()
	{
		BattleManager.Instance.playerCar.ResetToStartPos();
		BattleManager.Instance.enemyCar.ResetToStartPos();
	}

	public void RecordPosition()
	{
		playerRecordData = new TutorialPositionRecordData( BattleManager.Instance.playerCar );
		enemyRecordData  = new TutorialPositionRecordData( BattleManager.Instance.enemyCar );
	}

	/// <summary>
	/// Restores only the snapshots that exist, so a retry before RecordPosition has run leaves the
	/// cars where they are.
	/// </summary>
	public void RepositionToLastPoint()
	{
		if( playerRecordData != null )
		{
			playerRecordData.Reset();
		}
		if( enemyRecordData != null )
		{
			enemyRecordData.Reset();
		}
	}

	public void OnSuccessPerfectStart( bool isSuccess )
	{
		isSuccessLastPerfectStart = isSuccess;
	}

	/// <summary>
	/// Measures the distance on the horizontal plane by zeroing Y on both points. For example, a
	/// car at (3,7,4) and a point at (0,0,0) give 5. currentDriftActionPointIndex must lie within
	/// driftActionPoints.
	/// </summary>
	private void CalculateDistance2NextDriftAction()
	{
		float end = BattleManager.Instance.track.trackData.EndDistance;

		Vector3 carPos = new Vector3( BattleManager.Instance.playerCar.transform.position.x, 0.0f, BattleManager.Instance.playerCar.transform.position.z );
		Vector3 driftActionPos = new Vector3( BattleManager.Instance.driftActionPoints[BattleManager.Instance.currentDriftActionPointIndex].x, 0.0f, BattleManager.Instance.driftActionPoints[BattleManager.Instance.currentDriftActionPointIndex].z );

		distance2NextDriftActionPoint = Vector3.Distance( carPos, driftActionPos );
	}

	/// <summary>
	/// Shows a GREAT drift grade with zero differences, used for the drifts the tutorial performs
	/// itself.
	/// </summary>
	private void ShowGreatDriftResult()
	{
		HUD.DriftUIEffectParameters param = new HUD.DriftUIEffectParameters();
		param.grade = GRADE_TYPE.GREAT;
		param.isWrongButtonPressed = false;
		param.diff2Opponent = 0.0f;
		param.diffDistance = 0.0f;
		BattleManager.Instance.hud.StartDriftUIEffect( param );
	}

	/// <summary>
	/// Appends "_step_phase" with the phase value offset by 100. For example,
	/// "TRACE_TUTORIALRACE_END" at step 1 in a phase whose value is 8 becomes
	/// "TRACE_TUTORIALRACE_END_1_108".
	/// </summary>
	private string SetSeperator( string param )
	{
		StringBuilder sb2 = new StringBuilder( param );
		sb2.AppendFormat( "_{0}_{1}", stepIndex, (int)currentTutorialPhase + 100 );

		return sb2.ToString();
	}
}
