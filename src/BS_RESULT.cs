/*
 * Shows the battle result screen as a sub-scene. Enter resets lighting and caches, then SetData
 * loads the race background, picks the title sprite and win effect, builds the heroine and her
 * speech bubble, fills the result tab and chooses which buttons appear. Nearly every method reads
 * the shared GameData.Instance.battleResult, and some also read battleStart or
 * BattleManager.Instance stats, so those must be filled before Enter runs. OnFinishSceneTransition
 * raises bSceneTransDone, which releases the record animation, and plays the sound of the script
 * SetGirls stored. The OK and bonus buttons lead through RewardProcess to IRunBattleEndEvent,
 * which leaves the scene, while retry checks tickets and fuel before sending a new battle start
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

/// <summary>
/// Result sub-scene driven by SubScene's Enter, OnFinishSceneTransition and Exit hooks. Most fields
/// below are inspector-wired NGUI widgets, grouped by the panel they belong to: drift result,
/// rewards, buttons, player and opponent car cells, and one stats block per race kind.
/// </summary>
public class BS_RESULT : SubScene
{
	/// <summary>
	/// Local positions set in the inspector. The drift result block is moved to the up position
	/// whenever a stats block with combo counts is shown, and to the down position otherwise.
	/// </summary>
	[SerializeField]	private Vector3 driftResultUpPos;
	[SerializeField]	private Vector3 driftResultDownPos;
	/// <summary>
	/// The center position is used when the opponent cell is hidden (Weekly races and Time mode);
	/// the left position is used for every versus layout.
	/// </summary>
	[SerializeField]	private Vector3 playerCarCenterPos;
	[SerializeField]	private Vector3 playerCarLeftPos;
	/// <summary>
	/// Reward item positions. The normalRace set lays out exp, nitro and coin side by side for
	/// drift-style modes; the modeRace set lays out exp and coin only, for every other mode.
	/// </summary>
	[SerializeField]	private Vector3 normalRaceExpPos;
	[SerializeField]	private Vector3 normalRaceNitroPos;
	[SerializeField]	private Vector3 normalRaceCoinPos;
	[SerializeField]	private Vector3 modeRaceRaceExpPos;
	[SerializeField]	private Vector3 modeRaceRaceCoinPos;
	[SerializeField]	private Vector3 normalRaceGradePos;
	[SerializeField]	private Vector3 worldRaceGradePos;
	/// <summary>
	/// Parent for the background object that ISetBackgroundImage loads.
	/// </summary>
	[SerializeField]	private UIPanel backgroundPanel;
	[SerializeField]	private UISprite titleSprite;
	[SerializeField]	private UILabel titleLabel;
	/// <summary>
	/// Enabled only on a win, and never for Weekly or Sponsor races; RotateEffectSprite spins it
	/// without end.
	/// </summary>
	[SerializeField]	private UITexture winEffectTexture;
	/// <summary>
	/// Shown only when the passenger's bad result reason is 1.
	/// </summary>
	[SerializeField]	private GameObject passengerNotice;
	[SerializeField]	private UILabel passengerNoticeLabel;
	[SerializeField]	private GameObject speechBubbleObject;
	[SerializeField]	private UILabel nameLabel;
	[SerializeField]	private UILabel textLabel;
	[SerializeField]	private GameObject resultBonusObject;
	[SerializeField]	private GameObject resultBonusGradeObject;
	/// <summary>
	/// Turned on by IRaceRecordAnimation when at least one best-record flag was animated.
	/// </summary>
	[SerializeField]	private UISprite newRecordSprite;
	[SerializeField]	private UISprite resultGradeSprite;
	/// <summary>
	/// Check marks for the three bonus rows. SetResultBonusObject hides all three so that
	/// IRaceRecordAnimation can reveal them one at a time from the clear flags.
	/// </summary>
	[SerializeField]	private UISprite bonusBCheckSprite;
	[SerializeField]	private UISprite bonusACheckSprite;
	[SerializeField]	private UISprite bonusSCheckSprite;
	[SerializeField]	private UILabel noBonusLabel;
	[SerializeField]	private GameObject rewardObject;
	[SerializeField]	private UILabel rewardTagLabel;
	[SerializeField]	private GameObject rewardExpNitroCoinBGObject;
	[SerializeField]	private GameObject rewardExpCoinBGObject;
	[SerializeField]	private GameObject rewardExpObject;
	[SerializeField]	private UILabel rewardExpLevelLabel;
	[SerializeField]	private UILabel rewardExpPercentLabel;
	[SerializeField]	private UILabel rewardExpDeltaLabel;
	[SerializeField]	private UISprite rewardExpGaugeSprite;
	[SerializeField]	private GameObject rewardNitroObject;
	[SerializeField]	private UILabel rewardNitroLabel;
	[SerializeField]	private UILabel rewardNitroCoinLabel;
	[SerializeField]	private GameObject rewardCoinObject;
	[SerializeField]	private UILabel rewardCoinLabel;
	[SerializeField]	private GameObject rewardSponsorObject;
	[SerializeField]	private UILabel rewardSponsorTagLabel;
	[SerializeField]	private UILabel rewardSponsorCoinLabel;
	[SerializeField]	private UILabel rewardSponsorLabel;
	[SerializeField]	private GameObject eventRaceRewardObject;
	/// <summary>
	/// SetButtons hides all four of these buttons first, then decides which ones become active.
	/// </summary>
	[SerializeField]	private GameObject okButton;
	[SerializeField]	private GameObject getBonusButton;
	[SerializeField]	private GameObject retryButton;
	[SerializeField]	private UILabel retryFuelLabel;
	[SerializeField]	private GameObject eventRaceRetryButton;
	[SerializeField]	private UILabel eventRaceRetryTicketLabel;
	[SerializeField]	private UILabel eventRaceRetryFuelLabel;
	[SerializeField]	private UISprite vsSprite;
	[SerializeField]	private GameObject driftResultObject;
	/// <summary>
	/// Per-judgement drift counts written by SetComboInfo. badLabel receives the count of the OK
	/// action, and perfaceLabel the PERFECT count.
	/// </summary>
	[SerializeField]	private UILabel missLabel;
	[SerializeField]	private UILabel badLabel;
	[SerializeField]	private UILabel goodLabel;
	[SerializeField]	private UILabel greatLabel;
	[SerializeField]	private UILabel perfaceLabel;
	[SerializeField]	private GameObject maxComboObject;
	[SerializeField]	private UILabel maxComboLabel;
	/// <summary>
	/// Player car cell filled by SetCarCell. Its mastery gauge object is hidden for event race
	/// zones by UpdateEventRaceRewardObject.
	/// </summary>
	[SerializeField]	private GameObject playerCarCell;
	[SerializeField]	private UILabel playerNameLabel;
	[SerializeField]	private UITexture playerCarTexture;
	[SerializeField]	private StarBar playerCarStarBar;
	[SerializeField]	private UILabel playerCarLevelLabel;
	[SerializeField]	private UILabel playerCarPerformanceLabel;
	[SerializeField]	private UISprite playerCarWinSprite;
	[SerializeField]	private UISprite playerCarLoseSprite;
	[SerializeField]	private GameObject playerMasteryObject;
	[SerializeField]	private UISprite playerMasteryGaugeSprite;
	[SerializeField]	private UILabel playerMasteryPercentLabel;
	[SerializeField]	private UILabel playerMasteryDeltaLabel;
	[SerializeField]	private GameObject opponentCarCell;
	[SerializeField]	private UILabel opponentNameLabel;
	[SerializeField]	private UITexture opponentCarTexture;
	[SerializeField]	private StarBar opponentCarStarBar;
	[SerializeField]	private UILabel opponentCarLevelLabel;
	[SerializeField]	private UILabel opponentCarPerformanceLabel;
	[SerializeField]	private UISprite opponentCarWinSprite;
	[SerializeField]	private UISprite opponentCarLoseSprite;
	/// <summary>
	/// One stats block per race kind. The main window setup hides all five blocks, then shows at
	/// most one.
	/// </summary>
	[SerializeField]	private GameObject normalRaceObject;
	[SerializeField]	private UILabel normalTimeGapLabel;
	[SerializeField]	private UILabel normalUserTimeLabel;
	[SerializeField]	private UILabel normalUserBestStraightSpeedLabel;
	[SerializeField]	private UILabel normalUserBestDriftSpeedLabel;
	[SerializeField]	private UILabel normalOpponentTimeLabel;
	[SerializeField]	private UILabel normalOpponentBestStraightSpeedLabel;
	[SerializeField]	private UILabel normalOpponentBestDriftSpeedLabel;
	[SerializeField]	private GameObject nitroRaceObject;
	[SerializeField]	private UILabel nitroTimeGapLabel;
	[SerializeField]	private UILabel nitroUserUsedNitroLabel;
	[SerializeField]	private UILabel nitroUserRemainNitroLabel;
	[SerializeField]	private UILabel nitroUserTimeLabel;
	[SerializeField]	private UILabel nitroUserBestSpeedLabel;
	[SerializeField]	private UILabel nitroOpponentUsedNitroLabel;
	[SerializeField]	private UILabel nitroOpponentRemainNitroLabel;
	[SerializeField]	private UILabel nitroOpponentTimeLabel;
	[SerializeField]	private UILabel nitroOpponentBestSpeedLabel;
	[SerializeField]	private GameObject chaseRaceObject;
	[SerializeField]	private UILabel chaseTimeGapLabel;
	[SerializeField]	private UILabel chaseUserRemainDistanceLabel;
	[SerializeField]	private UILabel chaseUserTimeLabel;
	[SerializeField]	private UILabel chaseUserBestStraightSpeedLabel;
	[SerializeField]	private UILabel chaseUserBestDriftSpeedLabel;
	[SerializeField]	private UILabel chaseOpponentRemainDistanceLabel;
	[SerializeField]	private UILabel chaseOpponentTimeLabel;
	[SerializeField]	private UILabel chaseOpponentBestStraightSpeedLabel;
	[SerializeField]	private UILabel chaseOpponentBestDriftSpeedLabel;
	[SerializeField]	private GameObject timeAttackRaceObject;
	[SerializeField]	private UILabel timeUserRemainTimeLabel;
	[SerializeField]	private UILabel timeUserRunTimeLabel;
	[SerializeField]	private UILabel timeUserBestStraightSpeedLabel;
	[SerializeField]	private UILabel timeUserBestDriftSpeedLabel;
	[SerializeField]	private GameObject weeklyRaceObject;
	[SerializeField]	private UILabel weeklyRunTimeLabel;
	[SerializeField]	private UILabel weeklyBestStraightSpeedLabel;
	[SerializeField]	private UILabel weeklyBestDriftSpeedLabel;

	/// <summary>
	/// Heroine model created by SetGirls through a callback. An earlier model is destroyed before a
	/// new one is made, and OnFinishSceneTransition passes this one to PlayVoice.
	/// </summary>
	private UIGirl uiGirl;
	/// <summary>
	/// Script that SetGirls loads for the chosen heroine. It is read again when the scene
	/// transition finishes, to play the script's sound.
	/// </summary>
	private S_Script script;
	/// <summary>
	/// Background instance owned by this scene. ISetBackgroundImage destroys any previous instance
	/// before loading the next one.
	/// </summary>
	private GameObject bgImageObject;
	/// <summary>
	/// Stays false until OnFinishSceneTransition runs. IRaceRecordAnimation polls it each frame, so
	/// its tweens do not play behind the transition.
	/// </summary>
	public bool bSceneTransDone;

	/// <summary>
	/// SetData calls its SetResultTab at the end, after the heroine is built.
	/// </summary>
	[SerializeField]	private ResultTab resultTab;
	

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		// Enter sets white ambient light and turns on ignoreCustomDirectionalLighting;
		// IRunBattleEndEvent clears that flag again when the scene is left.
		RenderSettings.ambientLight = Color.white;
		GameData.Instance.ignoreCustomDirectionalLighting = true;
		
		// Guarded because BattleManager.Instance may be null. OnClickRetry turns the camera back
		// on.
		if(BattleManager.Instance != null)
		{
			BattleManager.Instance.SetMain3DCameraOn(false);
		}

		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.ALL);
		// Scene type 2 hides the HUD and the fuel/credit/gold panel while the result is shown.
		if(sceneType == 2)
		{
			UIManager.GetInstance().HideHUD();
			UIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
		}

		//초기화
		speechBubbleObject.SetActive(false);

		//직접 파괴 부분 임시 조치
		GameObject trackGO = GameObject.Find("BT_Track_01_01");
		Destroy(trackGO);

		// These steps run in a fixed order: cache cleanup, one frame's wait, then
		// UnloadUnusedAssets. Unity's Destroy takes effect only at the end of the frame, so
		// without the yield the track object would still be alive when the unload scans for
		// unreferenced assets.
		ResourceManager.Instance.CleanupCache();
		yield return null;
		Resources.UnloadUnusedAssets();

		// SetData runs on GameData.Instance's coroutine runner and Enter waits for it, so the
		// transition starts only after the background, heroine and buttons are set. SetData still
		// starts nested coroutines on this object, so this object must stay active.
		yield return GameData.Instance.StartCoroutine(SetData());
		yield return null;
	}

	public override IEnumerator OnFinishSceneTransition()
	{
		// Releases IRaceRecordAnimation, which is waiting on this flag.
		bSceneTransDone = true;
		MsgBattleResultAns result = GameData.Instance.battleResult;

		// Sound plays only for a passenger whose script and heroine were both built by SetGirls. A
		// result with only a new girl has no passenger and stays silent.
		if(result.HasPassenger && script != null && uiGirl != null)
		{
			int girlID = result.Passenger.GirlInfo.Girlid;
			if(script.HasSound && !string.IsNullOrEmpty(script.Sound.Trim()) && uiGirl != null)
			{
				// Names that start with "vo" in any letter case, such as "VO_x" or "vo_x", go to
				// PlayVoice together with the heroine. Any other non-blank name goes to PlaySfx.
				// The length check keeps Substring from throwing on a one-character name.
				if(script.Sound.Length >= 2 && script.Sound.Substring(0, 2).ToLower().Equals("vo"))
				{
					SoundManager.Instance.PlayVoice(script.Sound, uiGirl);
				}
				else
				{
					SoundManager.Instance.PlaySfx(script.Sound);
				}
			}
		}

		yield return null;
	}

	public override void Exit()
	{
		// Puts the announce filter back to ALL, the same value Enter set.
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.ALL);
		// StopCoroutine with a string stops only coroutines that were started by that same name on
		// this object.
		StopCoroutine("IRaceRecordAnimation");
	}

	/// <summary>
	/// Reveals the clear record after the transition: first the grade stamp, then one bonus row
	/// each for time, damage and accident. A row with a new best gets a pop-in (scale from 2 down
	/// to 0.8 with a bounce over 0.6 s, and a fade-in over 0.3 s) and sets the new-record badge. A
	/// plain achievement just appears.
	/// </summary>
	private IEnumerator IRaceRecordAnimation()
	{
		while(!bSceneTransDone)
			yield return null;

		MsgBattleResultAns result = GameData.Instance.battleResult;
		if(result.HasClearRec)
		{
			bool isNewRecord = false;
			// SetResultBonusObject set the grade sprite's alpha to 0, so these tweens fade and
			// scale it in. A 0.3 s pause then comes before the first check mark.
			if(result.ClearRec.HasGrade)
			{
				resultGradeSprite.GetComponent<TweenAlpha>().PlayCustom(true);
				resultGradeSprite.GetComponent<TweenScale>().PlayCustom(true);
				yield return new WaitForSeconds(0.3f);
			}
			//BEST_TIME
			if((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.BestTime) != 0)
			{
				// The best-time bit is tested before the time-limit bit, so when both bits are set
				// the row animates and counts as a new record.
				isNewRecord = true;
				bonusBCheckSprite.enabled = true;
				bonusBCheckSprite.transform.localScale = new Vector3(2f, 2f, 1f);
				bonusBCheckSprite.alpha = 0f;
				iTween.ScaleTo(bonusBCheckSprite.gameObject, iTween.Hash("x", 0.8f, "y", 0.8f, "easeType", iTween.EaseType.easeInOutBounce, "time", 0.6f));
				TweenAlpha.Begin(bonusBCheckSprite.gameObject, 0.3f, 1f);
				yield return new WaitForSeconds(0.3f);
			}
			else if((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.TimeLimit) != 0)
			{
				// The time limit was met without a new best, so the check mark shows at once, with
				// no animation or wait.
				bonusBCheckSprite.enabled = true;
			}
			//NO_DAMAGE
			if((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.NoDamage) != 0)
			{
				// Here the plain bit is tested first. When both NoDamage and BestDamage are set,
				// the mark appears without animation and this row adds no new record. The accident
				// row below uses the same order.
				bonusACheckSprite.enabled = true;
			}
			else if((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.BestDamage) != 0)
			{
				isNewRecord = true;
				bonusACheckSprite.enabled = true;
				bonusACheckSprite.transform.localScale = new Vector3(2f, 2f, 1f);
				bonusACheckSprite.alpha = 0f;
				iTween.ScaleTo(bonusACheckSprite.gameObject, iTween.Hash("x", 0.8f, "y", 0.8f, "easeType", iTween.EaseType.easeInOutBounce, "time", 0.6f));
				TweenAlpha.Begin(bonusACheckSprite.gameObject, 0.3f, 1f);
				yield return new WaitForSeconds(0.3f);
			}
			//NO_ACCCIDENT
			if((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.NoAccident) != 0)
				bonusSCheckSprite.enabled = true;
			else if((result.ClearRec.Flag & (int)GameDefine.RACE_CLEAR_FLAG.BestAccident) != 0)
			{
				// This is the last row, so no wait follows its pop-in. Example: a Flag with the
				// BestTime and NoAccident bits animates the time check, shows the accident check
				// plainly, leaves the damage check hidden, and shows the new-record badge.
				isNewRecord = true;
				bonusSCheckSprite.enabled = true;
				bonusSCheckSprite.transform.localScale = new Vector3(2f, 2f, 1f);
				bonusSCheckSprite.alpha = 0f;
				iTween.ScaleTo(bonusSCheckSprite.gameObject, iTween.Hash("x", 0.8f, "y", 0.8f, "easeType", iTween.EaseType.easeInOutBounce, "time", 0.6f));
				TweenAlpha.Begin(bonusSCheckSprite.gameObject, 0.3f, 1f);
			}

			// The badge is updated only when the result has a clear record; otherwise it keeps the
			// state it already had.
			newRecordSprite.gameObject.SetActive(isNewRecord);
		}
	}

	//BS_RESULT.Enter()에서 호출하여 리절트에 뛰어난 정보 셋팅.
	private IEnumerator SetData()
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		MsgBattleResultAns result = GameData.Instance.battleResult;

		// The background is loaded and parented before any title or heroine work starts.
		yield return StartCoroutine(ISetBackgroundImage());

		//이펙트버퍼 띄우기
		if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.EventPerfect)
		{
			// The EventPerfect type, instant races, TimeAttack and all remaining types use the
			// title sprite and show the spinning win effect on a win. HasInstantRace is tested
			// before the Weekly and Sponsor checks, so an instant race of either of those types
			// also takes this path.
			titleSprite.enabled = true;
			titleLabel.enabled = false;
			winEffectTexture.enabled = result.IsPlayerWin;
			if(result.IsPlayerWin)
			{
				winEffectTexture.GetComponent<TweenAlpha>().PlayCustom(true);
				// Started by name so that it can be stopped by name; it never ends on its own.
				StartCoroutine("RotateEffectSprite");
			}
		}
		else if(result.Race.HasInstantRace)
		{
			titleSprite.enabled = true;
			titleLabel.enabled = false;
			winEffectTexture.enabled = result.IsPlayerWin;
			if(result.IsPlayerWin)
			{
				winEffectTexture.GetComponent<TweenAlpha>().PlayCustom(true);
				StartCoroutine("RotateEffectSprite");
			}
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Weekly)
		{
			// Weekly races show the text title and never show the win effect.
			titleSprite.enabled = false;
			titleLabel.enabled = true;
			winEffectTexture.enabled = false;
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Sponsor)
		{
			titleSprite.enabled = true;
			titleLabel.enabled = false;
			winEffectTexture.enabled = false;
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.TimeAttack)
		{
			titleSprite.enabled = true;
			titleLabel.enabled = false;
			winEffectTexture.enabled = result.IsPlayerWin;
			if(result.IsPlayerWin)
			{
				winEffectTexture.GetComponent<TweenAlpha>().PlayCustom(true);
				StartCoroutine("RotateEffectSprite");
			}
		}
		else
		{
			titleSprite.enabled = true;
			titleLabel.enabled = false;
			winEffectTexture.enabled = result.IsPlayerWin;
			if(result.IsPlayerWin)
			{
				winEffectTexture.GetComponent<TweenAlpha>().PlayCustom(true);
				StartCoroutine("RotateEffectSprite");
			}
		}

		// 승패 셋팅.
		switch((RaceInfo.Types.EnumRaceMode)result.Race.RaceMode)
		{
			// Normal mode and any unlisted mode use win/lose titles; Chase, Nitro, Time and
			// EventPerfect use success/fail.
			case RaceInfo.Types.EnumRaceMode.Normal: titleSprite.spriteName = result.IsPlayerWin ? "title_win" : "title_lose"; break;
			case RaceInfo.Types.EnumRaceMode.Chase: titleSprite.spriteName = result.IsPlayerWin ? "title_success" : "title_fail"; break;
			case RaceInfo.Types.EnumRaceMode.Nitro: titleSprite.spriteName = result.IsPlayerWin ? "title_success" : "title_fail"; break;
			case RaceInfo.Types.EnumRaceMode.Time: titleSprite.spriteName = result.IsPlayerWin ? "title_success" : "title_fail"; break;
			case RaceInfo.Types.EnumRaceMode.EventPerfect: titleSprite.spriteName = result.IsPlayerWin ? "title_success" : "title_fail"; break;
			default: titleSprite.spriteName = result.IsPlayerWin ? "title_win" : "title_lose"; break;
		}

		// 배틀 리트라이 배경 처리.
		if(!result.IsPlayerWin)
		{
			// Set only on a loss here. OnClickRetry sets it back to false before restarting.
			GameData.Instance.isLoseBattle = true;
		}

		// Resizes the title sprite to the native size of the sprite name just chosen.
		titleSprite.MakePixelPerfect();

		// 히로인 셋팅.
		yield return StartCoroutine(SetGirls());
		// Runs only after SetGirls has finished, because the heroine coroutine is awaited first.
		resultTab.SetResultTab();
		// 버튼 셋팅.
		SetButtons();
	}

	/// <summary>
	/// Fills the drift judgement counts from result.RaceAction. TimeAttack races skip this and hide
	/// their bonus panel instead.
	/// </summary>
	private void SetComboInfo()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;
		if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.TimeAttack)
		{
			resultBonusObject.SetActive(false);
		}
		else if(result.HasRaceAction)
		{
			// Each action entry overwrites its label. A repeated action type keeps the last count,
			// and labels for action types missing from the list keep their prefab text. Example:
			// entries PERFECT 5 and MISS 2 set only perfaceLabel to "5" and missLabel to "2".
			for(int i = 0; i < result.RaceAction.ActionCount; i++)
			{
				RaceAction action = result.RaceAction.GetAction(i);
				if(action.Action == (int)RACE_ACTION.PERFECT) { perfaceLabel.text = action.Count.ToString(); }
				else if(action.Action == (int)RACE_ACTION.GREAT) { greatLabel.text = action.Count.ToString(); }
				else if(action.Action == (int)RACE_ACTION.GOOD) { goodLabel.text = action.Count.ToString(); }
				else if(action.Action == (int)RACE_ACTION.OK) { badLabel.text = action.Count.ToString(); }
				else if(action.Action == (int)RACE_ACTION.MISS) { missLabel.text = action.Count.ToString(); }
			}

			// The max combo is written only when the result has race actions.
			maxComboLabel.text = result.RaceAction.ComboCount.ToString();
		}
	}

	/// <summary>
	/// Puts the grade and bonus rows into the hidden start state that IRaceRecordAnimation animates
	/// from.
	/// </summary>
	private void SetResultBonusObject()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;
		// Sponsor races hide the grade row.
		resultBonusGradeObject.SetActive(result.RaceType != (int)RaceInfo.Types.EnumRaceType.Sponsor);

		if(result.ClearRec.HasGrade)
		{
			// The sprite names are one letter lower than the grade: SSS shows rating_s, SS
			// rating_a, S rating_b, A rating_c and B rating_d. Any other grade keeps the previous
			// sprite name.
			switch((ClearInfo.Types.EnumClearGrade)result.ClearRec.Grade)
			{
				case ClearInfo.Types.EnumClearGrade.SSS: resultGradeSprite.spriteName = "rating_s"; break;
				case ClearInfo.Types.EnumClearGrade.SS: resultGradeSprite.spriteName = "rating_a"; break;
				case ClearInfo.Types.EnumClearGrade.S: resultGradeSprite.spriteName = "rating_b"; break;
				case ClearInfo.Types.EnumClearGrade.A: resultGradeSprite.spriteName = "rating_c"; break;
				case ClearInfo.Types.EnumClearGrade.B: resultGradeSprite.spriteName = "rating_d"; break;
			}
			resultGradeSprite.MakePixelPerfect();
			// Starts invisible; IRaceRecordAnimation tweens it in.
			resultGradeSprite.alpha = 0;
		}
		bonusBCheckSprite.enabled = false;
		bonusACheckSprite.enabled = false;
		bonusSCheckSprite.enabled = false;
		// On a loss the grade is hidden and the no-bonus label is shown in its place.
		resultGradeSprite.enabled = result.IsPlayerWin;
		noBonusLabel.enabled = !result.IsPlayerWin;
	}

	/// <summary>
	/// 보상 오브젝트에 보상 정보를 셋팅한다.
	/// </summary>
	private void SetRewardObject()
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		MsgBattleResultAns result = GameData.Instance.battleResult;

		// Weekly and TimeAttack hide the whole reward block but leave the tag label enabled.
		if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Weekly || result.RaceType == (int)RaceInfo.Types.EnumRaceType.TimeAttack)
		{
			rewardObject.SetActive(false);
			rewardTagLabel.enabled = true;
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Sponsor)
		{
			// Sponsor races show only the sponsor sub-block; the exp, nitro and coin items and
			// their backgrounds are hidden.
			rewardObject.SetActive(true);
			rewardSponsorObject.SetActive(true);

			rewardExpNitroCoinBGObject.SetActive(false);
			rewardExpCoinBGObject.SetActive(false);
			rewardExpObject.SetActive(false);
			rewardNitroObject.SetActive(false);
			rewardCoinObject.SetActive(false);

			rewardTagLabel.enabled = false;
			rewardSponsorTagLabel.text = GameData.Instance.GetGameText((result.IsPlayerWin ? "battle_result_sponsor_win" : "battle_result_sponsor_false"));
			// N0 formats with group separators and no decimals. For example, 12345 shows as 12,345
			// under a culture that groups with commas.
			rewardSponsorCoinLabel.text = result.DeltaInfo.Coin.ToString("N0");
			rewardSponsorLabel.text = result.DeltaInfo.SponsorBonus.ToString("N0");
			// The same pair of colors tints both the tag label and the bottom of the sponsor bonus
			// gradient: (255,242,141) out of 255 on a win, and (255,98,98) on a loss.
			Color useColor = new Color(255f / 255f, 242f / 255f, 141f / 255f, 255f / 255f);
			Color notuseColor = new Color(255f / 255f, 98f / 255f, 98f / 255f, 255f / 255f);
			rewardSponsorTagLabel.color = (result.IsPlayerWin ? useColor : notuseColor);
			rewardSponsorLabel.gradientBottom = (result.IsPlayerWin ? useColor : notuseColor);
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Normal || result.RaceType == (int)RaceInfo.Types.EnumRaceType.Time)
		{
			rewardObject.SetActive(true);
			rewardSponsorObject.SetActive(false);
			rewardTagLabel.enabled = true;
			// The gauge ratio is the current character exp divided by the Exp the level table
			// gives for the current level. Example: 450 of 1000 gives a ratio of 0.45, "45%" and a
			// 0.45 fill. The percent is truncated, so 0.459 still reads 45%.
			float userChaExp = GameData.Instance.user.UserInfo.Charexp;
			float userChaNextLevelExp = GameData.Instance.playerLevelTable.GetLevel(GameData.Instance.user.UserInfo.Charlevel).Exp;
			float ratio = (1.0f * userChaExp) / userChaNextLevelExp;
			int percent = (int)((ratio) * 100);

			rewardExpLevelLabel.text = "Lv." + GameData.Instance.user.UserInfo.Charlevel.ToString();
			rewardExpPercentLabel.text = percent.ToString() + "%";
			rewardExpGaugeSprite.fillAmount = ratio;

			// The format "+#;-#;+0" prints 25 as "+25", -5 as "-5" and 0 as "+0".
			rewardExpDeltaLabel.text = result.DeltaInfo.Charexp.ToString("+#;-#;+0");
			rewardCoinLabel.text = result.DeltaInfo.Coin.ToString("N0");

			// Drift-style modes (Normal and EventPerfect) show exp, leftover nitro and coin in
			// three slots. The remaining boost count and its coin compensation fill the nitro
			// item.
			if(result.Race.RaceMode == (int)RaceInfo.Types.EnumRaceMode.Normal || result.Race.RaceMode == (int)RaceInfo.Types.EnumRaceMode.EventPerfect) // 드리프트 모드 눈속임
			{
				rewardExpNitroCoinBGObject.SetActive(true);
				rewardExpCoinBGObject.SetActive(false);
				rewardExpObject.SetActive(true);
				rewardNitroObject.SetActive(true);
				rewardCoinObject.SetActive(true);
				rewardExpObject.transform.localPosition = normalRaceExpPos;
				rewardNitroObject.transform.localPosition = normalRaceNitroPos;
				rewardCoinObject.transform.localPosition = normalRaceCoinPos;

				rewardNitroLabel.text = result.LeftBoost.ToString();
				rewardNitroCoinLabel.text = result.BoostCompensation.ToString("N0");
			}
			else
			{
				// Every other mode shows exp and coin only, at the alternate positions, over the
				// two-item background.
				rewardExpNitroCoinBGObject.SetActive(false);
				rewardExpCoinBGObject.SetActive(true);
				rewardExpObject.SetActive(true);
				rewardNitroObject.SetActive(false);
				rewardExpObject.transform.localPosition = modeRaceRaceExpPos;
				rewardCoinObject.SetActive(true);
				rewardCoinObject.transform.localPosition = modeRaceRaceCoinPos;
			}
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.EventPerfect)
		{
			// Event races switch to a separate reward object, whose values
			// UpdateEventRaceRewardObject writes.
			rewardObject.SetActive(false);
			eventRaceRewardObject.SetActive(true);
		}
    }

	private IEnumerator ISetBackgroundImage()
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		MsgBattleResultAns result = GameData.Instance.battleResult;

		// Destroys the previous background so that repeated calls do not stack backgrounds.
		if(bgImageObject != null)
		{
			Destroy(bgImageObject);
			bgImageObject = null;
		}

		// Theme 0 is used when the result has no track or the track has no theme.
		int thema = 0;
		if(result.HasTrack && result.Track.HasThema)
		{
			thema = result.Track.Thema;
		}

		// The load runs on GameData.Instance, and its callback stores the object. The field stays
		// null if the callback passes null.
		yield return GameData.Instance.StartCoroutine(GameData.Instance.IGetRaceBGObject(thema, (GameObject _bgImageObject) =>
		{
			bgImageObject = _bgImageObject;
		}));

		if(bgImageObject != null)
		{
			// Assigning transform.parent keeps the world transform, so the local scale and
			// position are reset afterwards to place the object at the panel's origin at unit
			// scale.
			bgImageObject.transform.parent = backgroundPanel.transform;
			bgImageObject.transform.localScale = Vector3.one;
			bgImageObject.transform.localPosition = Vector3.zero;
		}
	}

	private void SetButtons()
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		MsgBattleResultAns result = GameData.Instance.battleResult;

		// All four buttons start hidden; each branch below enables only the buttons it needs.
		okButton.SetActive(false);
		getBonusButton.SetActive(false);
		retryButton.SetActive(false);
		eventRaceRetryButton.SetActive(false);

		if(result.IsPlayerWin)
		{
			// A win with reward info shows the bonus button. Its collider is re-enabled because
			// OnClickGetBonus disables it.
			if(result.HasRewardInfo)
			{
				getBonusButton.SetActive(true);
				getBonusButton.GetComponent<BoxCollider>().enabled = true;
			}
			else
			{
				// A win without reward info shows only OK.
				okButton.SetActive(true);
			}
		}
		else
		{
			//게임시간 제한
			bool isGameLimitRaceOver = true;
			RaceInfo raceInfo = result.Race;
			if(raceInfo != null)
			{
				if(raceInfo.RaceLifeType == (int)RaceInfo.Types.EnumRaceLifeType.GameLimit)
				{
					//게임시간 제한이면
					double restSeconds = raceInfo.ExpireTime - Session.Instance.GetServerTime();
					if(restSeconds <= 0)
					{
						isGameLimitRaceOver = false;
					}
				}
			}

			// A loss always offers OK; whether retry appears depends on the race.
			okButton.SetActive(true);

			if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.EventPerfect)
			{
				// The ticket cost comes from the event battle area for this zone. The fuel label
				// shows the current car's FuelConsume, the same amount OnClickRetry checks for
				// event races.
				eventRaceRetryTicketLabel.text = SSEventRace.GetEventBattleArea(raceInfo.ZoneId).NeedTicket.ToString();

				//재시도 연료
				CarInfo myCarInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
				eventRaceRetryFuelLabel.text = myCarInfo.FuelConsume.ToString();
				// An expired event sends a refresh request and shows a network loading dialog with
				// a 10 s limit that calls NetworkTimeout. Retry stays hidden in that case, and
				// also while IsReadyEventRace is true.
				if(SSEventRace.IsExpiredEventRace(raceInfo.ZoneId))
				{
					Session.Instance._.Send(MsgRefreshEventRaceReq.CreateBuilder().Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
					{
						GameData.Instance.NetworkTimeout();
					});
					eventRaceRetryButton.SetActive(false);
				}
				else if(SSEventRace.IsReadyEventRace(raceInfo.ZoneId))
				{
					eventRaceRetryButton.SetActive(false);
				}
				else
				{
					eventRaceRetryButton.SetActive(true);
				}
			}
			else
			{
				// Outside event races, TutorialData decides from the zone and race index whether
				// retry appears. The fuel label is filled from the current car either way.
				if(TutorialData.GetRaceRetryable(result.Race.ZoneId, result.Race.RaceIndex))
				{
					retryButton.SetActive(true);
				}

				//재시도 연료
				CarInfo myCarInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
				retryFuelLabel.text = myCarInfo.FuelConsume.ToString();
			}
		}

        // Final gate: a race type other than Normal or EventPerfect, or a mode other than Normal,
        // hides both retry buttons even if a branch above showed them. Example: a Normal-type race
        // in Chase mode ends with no retry button.
        if ((result.RaceType != (int)RaceInfo.Types.EnumRaceType.Normal && result.RaceType != (int)RaceInfo.Types.EnumRaceType.EventPerfect) 
            || result.Race.RaceMode != (int)RaceInfo.Types.EnumRaceMode.Normal)
        {
            retryButton.SetActive(false);
            eventRaceRetryButton.SetActive(false);
        } 
	}

	/// <summary>
	/// 보상 캐릭터의 UIGirl을 생성하고 애니메이션, 예외처리를 셋팅한다.
	/// </summary>
	private IEnumerator SetGirls()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;

        // 패신저 셋팅.
        passengerNotice.SetActive(false);

		// The heroine is built only when the result names a new girl or a passenger. Otherwise
		// uiGirl, script and the speech bubble are left as they are.
		if(result.HasNewGirl || result.HasPassenger)
		{
			if(uiGirl != null)
			{
				// Any heroine left from an earlier call is destroyed first, so only one model
				// exists.
				Destroy(uiGirl.gameObject);
				uiGirl = null;
			}

			// The passenger takes priority over a new girl when both are present. The check above
			// guarantees that at least one of them sets the id.
			int girlID = -1;
			if(result.HasPassenger)
			{
				girlID = result.Passenger.GirlInfo.Girlid;
            }
            else if (result.HasNewGirl)
            {
                girlID = result.NewGirl;
            }

            // Built on ResourceManager's coroutine runner under this transform. The callback
            // stores its argument in the field even when that argument is null.
            yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlID,  GameData.Instance.GetMyGirlInfo(girlID),
				null, transform, false, false, (UIGirl uiGirl) =>
				{
					this.uiGirl = uiGirl;
					if(uiGirl)
					{
						uiGirl.SetTransformScriptInL(true);
						Vector3 pos = uiGirl.transform.localPosition;
						// Moves the heroine 120 units left of the position it was placed at.
						pos.x += -120;
						uiGirl.transform.localPosition = pos;
						uiGirl.Focus();
						// Set one below this panel's depth, so the result panel's widgets draw
						// over the heroine.
						uiGirl.SetDepth(GetComponent<UIPanel>().depth - 1);
					}
				}));

			if(result.Passenger.HasBadResultReason)
			{
				// Only reason 1 shows the notice, with the peevish text; other reasons leave it
				// hidden.
				if(result.Passenger.BadResultReason == 1)// 투정
				{
					passengerNotice.SetActive(true);
					passengerNoticeLabel.text = GameData.Instance.GetGameText("peevish_in_battle_result");
				}
			}
			else
			{
				passengerNotice.SetActive(false);
			}

			// GetScriptName builds the script name from the win or loss, the heroine's emotion,
			// the scene type and the difficulty. The loaded script stays in the field so its sound
			// can play after the transition.
			script = ScriptManager.Instance.LoadSingleTextScript(girlID, GetScriptName(girlID), true);

			if(script != null && uiGirl != null)
			{
				//스크립트 설정.
				if(script.HasParameter1)
				{
					//표정 설정
					uiGirl.SetFace(script.Parameter1);
				}
				// Parameter1 sets the face. Parameter2 sets a dress, and the dress coroutine is
				// awaited before accessories are applied.
				if(script.HasParameter2)
				{
					//의상 설정
					yield return ResourceManager.Instance.StartCoroutine(ScriptManager.Instance.ISetGirlDress(uiGirl, script.Parameter2));
				}
				uiGirl.SetAccessaryByGirlInfo();
				speechBubbleObject.SetActive(true);
				// The name stays "???" unless the player already owns this heroine, in which case
				// the static girl table's name text is shown.
				string girlName = "???";
				if(GameData.Instance.IsMyGirlInfo(girlID))
				{
					S_GirlInfo gStaticInfo = GameData.Instance.GetSGirlInfo(girlID);
					girlName = GameData.Instance.GetContentText(gStaticInfo.Name);
				}
				nameLabel.text = girlName;

				// The text is set only when the script has text or a text tag; otherwise the label
				// keeps its previous text.
				if(script.HasText || script.HasTextTag)
				{
					textLabel.text = GameData.Instance.GetScriptText(script);
				}
			}
		}

		yield return null;
	}

	/// <summary>
	/// Fills the normal stats block from values stored in the result message rather than from
	/// BattleManager, then starts SetCarCell without waiting for it.
	/// </summary>
	private void SetMainWindowWithSub()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;

		bool bIsPlayerWin = result.IsPlayerWin;
		// Fixed at false here, so the time gap and the opponent time are always formatted from the
		// two records.
		bool bIsOpponentRetired = false;
		double opponentTime = result.OpponentTimeRecord;

		string timeGapString = string.Empty;
		if(!bIsOpponentRetired)
		{
			double timeGap = result.MyTimeRecord - opponentTime;
			// The gap is my time minus the opponent's, shown as a sign plus seconds without
			// minutes. Example: 62.5 against 60.0 gives "(+2.500)", and 58.25 against 60.0 gives
			// "(-1.750)".
			timeGapString = "(" + (timeGap < 0 ? "-" : "+") + MakeTimeString(Mathf.Abs((float)timeGap), true) + ")";
		}
		else
		{
			timeGapString = "-";
		}

		string userTime = MakeTimeString((float)result.MyTimeRecord);
		// Player speeds from the result are formatted as stored, while opponent speeds are
		// multiplied by 3.6, which converts metres per second to km/h. F1 keeps one decimal.
		string userBestStraightSpeed = (result.MyMaxSpeed).ToString("F1") + " km/h";
		string userBestDriftSpeed = (result.MyMaxDriftSpeed).ToString("F1") + " km/h";
		string opponentTimeString = !bIsOpponentRetired ? MakeTimeString((float)opponentTime) : "-";
		string opponentBestStraightSpeed = (result.OppMaxSpeed * 3.6f).ToString("F1") + " km/h";
		string opponentBestDriftSpeed = (result.OppMaxDriftSpeed * 3.6f).ToString("F1") + " km/h";

		// Every stats block is hidden and the versus layout is restored first, so only the branch
		// below changes the layout.
		normalRaceObject.SetActive(false);
		nitroRaceObject.SetActive(false);
		chaseRaceObject.SetActive(false);
		timeAttackRaceObject.SetActive(false);
		weeklyRaceObject.SetActive(false);

		driftResultObject.transform.localPosition = driftResultDownPos;
		playerCarCell.transform.localPosition = playerCarLeftPos;
		maxComboObject.SetActive(false);
		vsSprite.enabled = true;
		opponentCarCell.SetActive(true);

		//일반 경주, 예선 경주, 시간 경쟁 경주
		if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Normal || result.RaceType == (int)RaceInfo.Types.EnumRaceType.EventPerfect || result.RaceType == (int)RaceInfo.Types.EnumRaceType.TimeAttack)
		{
			// Only drift-style modes of these race types show the normal block. Any other
			// combination leaves every stats block hidden.
			if(result.Race.RaceMode == (int)RaceInfo.Types.EnumRaceMode.Normal || result.Race.RaceMode == (int)RaceInfo.Types.EnumRaceMode.EventPerfect) // 드리프트 모드 눈속임
			{
				driftResultObject.transform.localPosition = driftResultUpPos;
				maxComboObject.SetActive(true);
				normalRaceObject.SetActive(true);
				normalTimeGapLabel.text = timeGapString;
				normalUserTimeLabel.text = userTime;
				normalUserBestStraightSpeedLabel.text = userBestStraightSpeed;
				normalUserBestDriftSpeedLabel.text = userBestDriftSpeed;
				normalOpponentTimeLabel.text = opponentTimeString;
				normalOpponentBestStraightSpeedLabel.text = opponentBestStraightSpeed;
				normalOpponentBestDriftSpeedLabel.text = opponentBestDriftSpeed;
			}
		}

		// Not awaited, so the car cells fill in over the following frames.
		StartCoroutine(SetCarCell());
	}

	/// <summary>
	/// Same layout as SetMainWindowWithSub, but driven by the end-of-race stats on
	/// BattleManager.Instance, which must therefore exist. It picks one stats block by race type
	/// and then by mode.
	/// </summary>
	private void SetMainWindow()
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		MsgBattleResultAns result = GameData.Instance.battleResult;

		bool isPlayerWin = result.IsPlayerWin;
		bool bIsOpponentRetired = BattleManager.Instance.battleResultIsOpponentRetired;

		// The opponent time comes from the result when present, otherwise from BattleManager.
		double opponentTime = result.HasOpponentTimeRecord ? result.OpponentTimeRecord : BattleManager.Instance.battleResultOpponentTime;

		string timeGapString = string.Empty;

		// A retired opponent shows "-" for both the gap and the time instead of computed values.
		if(!bIsOpponentRetired)
		{
			double timeGap = result.MyTimeRecord - opponentTime;
			timeGapString = "(" + (timeGap < 0 ? "-" : "+") + MakeTimeString(Mathf.Abs((float)timeGap), true) + ")";
		}
		else
		{
			timeGapString = "-";
		}

		string userTime = MakeTimeString((float)result.MyTimeRecord);
		// All speeds read from BattleManager are multiplied by 3.6 before display with one
		// decimal; for example, 25.0 becomes "90.0 km/h".
		string userBestStraightSpeed = (BattleManager.Instance.battleResultUserStraightBestSpeed * 3.6f).ToString("F1") + " km/h";
		string userBestDriftSpeed = (BattleManager.Instance.battleResultUserDriftBestSpeed * 3.6f).ToString("F1") + " km/h";
		string opponentTimeString = !bIsOpponentRetired ? MakeTimeString((float)opponentTime) : "-";
		string opponentBestStraightSpeed = (BattleManager.Instance.battleResultOpponentStraightBestSpeed * 3.6f).ToString("F1") + " km/h";
		string opponentBestDriftSpeed = (BattleManager.Instance.battleResultOpponentDriftBestSpeed * 3.6f).ToString("F1") + " km/h";

		normalRaceObject.SetActive(false);
		nitroRaceObject.SetActive(false);
		chaseRaceObject.SetActive(false);
		timeAttackRaceObject.SetActive(false);
		weeklyRaceObject.SetActive(false);

		driftResultObject.transform.localPosition = driftResultDownPos;
		playerCarCell.transform.localPosition = playerCarLeftPos;
		maxComboObject.SetActive(false);
		vsSprite.enabled = true;
		opponentCarCell.SetActive(true);

		// The Time race type uses the normal block and shows the combo.
		if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Time)
		{
			driftResultObject.transform.localPosition = driftResultUpPos;
			maxComboObject.SetActive(true);
			normalRaceObject.SetActive(true);
			normalTimeGapLabel.text = timeGapString;
			normalUserTimeLabel.text = userTime;
			normalUserBestStraightSpeedLabel.text = userBestStraightSpeed;
			normalUserBestDriftSpeedLabel.text = userBestDriftSpeed;
			normalOpponentTimeLabel.text = opponentTimeString;
			normalOpponentBestStraightSpeedLabel.text = opponentBestStraightSpeed;
			normalOpponentBestDriftSpeedLabel.text = opponentBestDriftSpeed;
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Weekly)
		{
			// Weekly races are solo: the player cell is centered, the versus sign and opponent
			// cell are hidden, and the weekly block shows run time and speeds.
			playerCarCell.transform.localPosition = playerCarCenterPos;
			vsSprite.enabled = false;
			opponentCarCell.SetActive(false);
			weeklyRaceObject.SetActive(true);
			weeklyRunTimeLabel.text = userTime;
			weeklyBestStraightSpeedLabel.text = userBestStraightSpeed;
			weeklyBestDriftSpeedLabel.text = userBestDriftSpeed;
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Sponsor)
		{
			driftResultObject.transform.localPosition = driftResultUpPos;
			maxComboObject.SetActive(false);
			// Sponsor races use the normal block without the combo, and this method also hides the
			// reward object.
			rewardObject.SetActive(false);
			normalRaceObject.SetActive(true);
			normalTimeGapLabel.text = timeGapString;
			normalUserTimeLabel.text = userTime;
			normalUserBestStraightSpeedLabel.text = userBestStraightSpeed;
			normalUserBestDriftSpeedLabel.text = userBestDriftSpeed;
			normalOpponentTimeLabel.text = opponentTimeString;
			normalOpponentBestStraightSpeedLabel.text = opponentBestStraightSpeed;
			normalOpponentBestDriftSpeedLabel.text = opponentBestDriftSpeed;
		}
		else if(result.RaceType == (int)RaceInfo.Types.EnumRaceType.Normal || result.RaceType == (int)RaceInfo.Types.EnumRaceType.EventPerfect || result.RaceType == (int)RaceInfo.Types.EnumRaceType.TimeAttack)
		{
			switch((RaceInfo.Types.EnumRaceMode)result.Race.RaceMode)
			{
				case RaceInfo.Types.EnumRaceMode.Normal:
                    {
						driftResultObject.transform.localPosition = driftResultUpPos;
						maxComboObject.SetActive(true);
						normalRaceObject.SetActive(true);
						normalTimeGapLabel.text = timeGapString;
						normalUserTimeLabel.text = userTime;
						normalUserBestStraightSpeedLabel.text = userBestStraightSpeed;
						normalUserBestDriftSpeedLabel.text = userBestDriftSpeed;
						normalOpponentTimeLabel.text = opponentTimeString;
						normalOpponentBestStraightSpeedLabel.text = opponentBestStraightSpeed;
						normalOpponentBestDriftSpeedLabel.text = opponentBestDriftSpeed;
					}
					break;
				case RaceInfo.Types.EnumRaceMode.Nitro:
					{
						// Nitro mode shows one best speed per side: the larger of the drift and
						// straight bests.
						float userBestSpeed = Mathf.Max(BattleManager.Instance.battleResultUserDriftBestSpeed, BattleManager.Instance.battleResultUserStraightBestSpeed);
						float opponentBestSpeed = Mathf.Max(BattleManager.Instance.battleResultOpponentDriftBestSpeed, BattleManager.Instance.battleResultOpponentStraightBestSpeed);

						nitroRaceObject.SetActive(true);
						nitroTimeGapLabel.text = timeGapString;
						nitroUserUsedNitroLabel.text = BattleManager.Instance.nitroUserUsedNitro.ToString();
						nitroUserRemainNitroLabel.text = BattleManager.Instance.nitroUserRemainNitro.ToString();
						nitroUserTimeLabel.text = userTime;
						nitroUserBestSpeedLabel.text = (userBestSpeed * 3.6f).ToString("F1") + " km/h";
						nitroOpponentUsedNitroLabel.text = BattleManager.Instance.nitroOpponentUsedNitro.ToString();
						nitroOpponentRemainNitroLabel.text = BattleManager.Instance.nitroOpponentRemainNitro.ToString();
						nitroOpponentTimeLabel.text = opponentTimeString;
						nitroOpponentBestSpeedLabel.text = (opponentBestSpeed * 3.6f).ToString("F1") + " km/h";
					}
					break;
				case RaceInfo.Types.EnumRaceMode.Chase:
					{
						chaseRaceObject.SetActive(true);
						chaseTimeGapLabel.text = timeGapString;
						// Remaining distances are shown with one decimal.
						chaseUserRemainDistanceLabel.text = BattleManager.Instance.chaseUserRemainDistance.ToString("F1");
						chaseUserTimeLabel.text = userTime;
						chaseUserBestStraightSpeedLabel.text = userBestStraightSpeed;
						chaseUserBestDriftSpeedLabel.text = userBestDriftSpeed;
						chaseOpponentRemainDistanceLabel.text = BattleManager.Instance.chaseOpponentRemainDistance.ToString("F1");
						chaseOpponentTimeLabel.text = opponentTimeString;
						chaseOpponentBestStraightSpeedLabel.text = opponentBestStraightSpeed;
						chaseOpponentBestDriftSpeedLabel.text = opponentBestDriftSpeed;
					}
					break;
				case RaceInfo.Types.EnumRaceMode.Time:
					{
						// Time mode is solo like Weekly. The remaining time is formatted by
						// MakeTimeString with minutes.
						playerCarCell.transform.localPosition = playerCarCenterPos;
						vsSprite.enabled = false;
						opponentCarCell.SetActive(false);
						timeAttackRaceObject.SetActive(true);
						timeUserRemainTimeLabel.text = MakeTimeString(BattleManager.Instance.timeAttackUserRemainTime);
						timeUserRunTimeLabel.text = userTime;
						timeUserBestStraightSpeedLabel.text = userBestStraightSpeed;
						timeUserBestDriftSpeedLabel.text = userBestDriftSpeed;
					}
					break;
				case RaceInfo.Types.EnumRaceMode.EventPerfect:
					{
						driftResultObject.transform.localPosition = driftResultUpPos;
						maxComboObject.SetActive(true);
						normalRaceObject.SetActive(true);
						normalTimeGapLabel.text = timeGapString;
						normalUserTimeLabel.text = userTime;
						normalUserBestStraightSpeedLabel.text = userBestStraightSpeed;
						normalUserBestDriftSpeedLabel.text = userBestDriftSpeed;
						normalOpponentTimeLabel.text = opponentTimeString;
						normalOpponentBestStraightSpeedLabel.text = opponentBestStraightSpeed;
						normalOpponentBestDriftSpeedLabel.text = opponentBestDriftSpeed;
					}
					break;
			}
		}

		StartCoroutine(SetCarCell());
	}

	/// <summary>
	/// Fills the player and opponent car cells and renders both cars to textures, one after the
	/// other.
	/// </summary>
	private IEnumerator SetCarCell()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;
		CarInfo userCarInfo = GameData.Instance.GetCarInfo(result.MyCarInfo.Carid);
		
		// Tutorial battles use the car stored in the result itself instead of the player's stored
		// car.
		if(BattleManager.Instance != null && BattleManager.Instance.battleMode == BATTLE_MODE.TUTORIAL)
		{
			userCarInfo = result.MyCarInfo;
		}

		S_Car userCar = GameData.Instance.GetCarType(userCarInfo.Cartype);

		bool isPlayerWin = result.IsPlayerWin;

		// Custom directional lighting is turned off while the cars render. The saved value is
		// restored at the end, after both renders.
		bool bOldGlobalUseCustomDirectionalLighting = CarColor.GlobalUseCustomDirectionalLighting;
		CarColor.GlobalUseCustomDirectionalLighting = false;
		CarImageManager carImageManager = CarImageManager.Instance;

		playerNameLabel.text = GameData.Instance.user.UserInfo.Charname;

		if(userCar != null)
		{
			// Stars and level prefer the values carried in the result. They fall back to the
			// static car grade and to the stored car's upgrade level.
			if(result.MyCarInfo.HasGrade)
				playerCarStarBar.SetNumStar(result.MyCarInfo.Grade);
			else
				playerCarStarBar.SetNumStar(userCar.Grade);

			if(result.MyCarInfo.HasUpgradeLevel)
				playerCarLevelLabel.text = "Lv." + result.MyCarInfo.UpgradeLevel.ToString();
			else
				playerCarLevelLabel.text = "Lv." + userCarInfo.UpgradeLevel.ToString();

			int passengerID = result.HasPassenger ? result.Passenger.GirlInfo.Girlid : -1;
			// The total attribute includes the passenger when there is one. When the result
			// carries attributes, those replace it: FinalAttr is preferred over Attributes, and
			// the chosen set is summed with an all-zero set.
			CarAttributes attr = GameData.Instance.GetCarTotalAttribute(userCarInfo.Carid, passengerID, true, true, result.HasPassenger, result.HasPassenger, true, result.HasPassenger);
			if(result.MyCarInfo.HasAttributes)
			{
				CarAttributes attrZero = CarAttributes.CreateBuilder().SetAttribAcc(0).SetAttribCommon(0).SetAttribDrift(0).SetAttribMaxSpd(0).SetAttribStability(0).Build();
				attr = CommonFunction.SumAttributes(attrZero, (result.MyCarInfo.HasFinalAttr ? result.MyCarInfo.FinalAttr : result.MyCarInfo.Attributes));
			}
			playerCarPerformanceLabel.text = CommonFunction.CalculatePerformance(attr).ToString();
			// The performance text is tinted with color (1, 0.4, 1) when a passenger rode along,
			// and is white otherwise.
			playerCarPerformanceLabel.color = result.HasPassenger ? new Color(1f, 0.4f, 1f, 1f) : Color.white;
			playerCarWinSprite.enabled = isPlayerWin;
			playerCarLoseSprite.enabled = !isPlayerWin;

			// The mastery ratio is Mastery divided by MasteryCapacity, or 0 when the capacity is
			// 0. Example: 30 of 120 gives 0.25 and "25%". Floor keeps 0.999 at "99%".
			float percent = userCarInfo.MasteryCapacity == 0 ? 0 : (float)userCarInfo.Mastery / (float)userCarInfo.MasteryCapacity;
			playerMasteryPercentLabel.text = ((int)Mathf.Floor(percent * 100f)).ToString() + "%";
			playerMasteryGaugeSprite.fillAmount = percent;
			playerMasteryDeltaLabel.text = ((result.HasMyCarInfo && result.MyCarInfo.HasDeltaMastery) ? result.MyCarInfo.DeltaMastery.ToString("+#;-#;+0") : "0");
			// The delta label is invisible (alpha 0) when the mastery gain is positive, and
			// visible otherwise.
			playerMasteryDeltaLabel.alpha = ((result.HasMyCarInfo && result.MyCarInfo.DeltaMastery > 0) ? 0f : 1f);

			if(carImageManager != null)
			{
				// The render runs inside this coroutine, so the lighting restore waits for it. A
				// texture is assigned only when the callback receives one.
				yield return StartCoroutine(carImageManager.IRenderCarToTexture(result.MyCarInfo, (Texture tex) =>
				{
					if(tex != null)
					{
						playerCarTexture.mainTexture = tex;
						playerCarTexture.enabled = true;
					}
				}, 268, 178, 0.09803922f, 0.47843137f));
			}
		}

		S_Car opponentCar = GameData.Instance.GetCarType(result.OpponentCarInfo.Cartype);

		// The opponent cell is filled only when the result carries opponent car info. Without an
		// opponent user, the name falls back to the car's name with its postfix.
		if(result.HasOpponentCarInfo)
		{
			if(result.HasOpponentUserInfo)
			{
				opponentNameLabel.text = result.OpponentUserInfo.Charname;
			}
			else
			{
				GameData.Instance.GetCarNameWithPostfix(result.OpponentCarInfo, opponentNameLabel);
			}

			opponentCarStarBar.SetNumStar(result.OpponentCarInfo.Grade);
			// A missing upgrade level shows as "Lv.1".
			opponentCarLevelLabel.text = "Lv." + (result.OpponentCarInfo.HasUpgradeLevel ? result.OpponentCarInfo.UpgradeLevel.ToString() : "1");
			opponentCarPerformanceLabel.text = CommonFunction.CalculatePerformance(result.OpponentCarInfo.Attributes).ToString();
			// The win and lose marks are the reverse of the player's.
			opponentCarWinSprite.enabled = !isPlayerWin;
			opponentCarLoseSprite.enabled = isPlayerWin;

			if(carImageManager != null)
			{
				yield return StartCoroutine(carImageManager.IRenderCarToTexture(result.OpponentCarInfo, (Texture tex) =>
				{
					if(tex != null)
					{
						opponentCarTexture.mainTexture = tex;
						opponentCarTexture.enabled = true;
					}
				}, 268, 178, 0.09803922f, 0.47843137f));
			}
		}

		CarColor.GlobalUseCustomDirectionalLighting = bOldGlobalUseCustomDirectionalLighting;
	}

	/// <summary>
	/// Formats seconds as mm:ss.fff, or as whole seconds plus milliseconds when deleteMinute is
	/// set. Each part is floored, not rounded. Example: 75.25 gives minute 1, seconds 15 and
	/// milliseconds 250, so "01:15.250", or "75.250" without minutes.
	/// </summary>
	private string MakeTimeString(float _sec, bool deleteMinute = false)
	{
		int minute = Mathf.FloorToInt(_sec / 60);
		int seconds = Mathf.FloorToInt(_sec - (minute * 60));
		int milSec = Mathf.FloorToInt((_sec - Mathf.FloorToInt(_sec)) * 1000);
		string result = deleteMinute ? string.Format("{0:0}.{1:000}", Mathf.FloorToInt(_sec), milSec) : string.Format("{0:00}:{1:00}.{2:000}", minute, seconds, milSec);
		return result;
	}

	/// <summary>
	/// Replays the passenger's result script. It clears ScriptManager, reloads the script for the
	/// current win or loss, plays its sound, and applies face, dress, accessories, name and text
	/// the same way SetGirls does.
	/// </summary>
	private IEnumerator IRunGirlScript()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;
		ScriptManager.Instance.Reset();

        if (result != null && result.HasPassenger)
		{
            int girlID = result.Passenger.GirlInfo.Girlid;

            // Uses a local variable, so the stored script field is left unchanged.
            S_Script script = ScriptManager.Instance.LoadSingleTextScript(girlID, GetScriptName(girlID), true);

            if (script != null && uiGirl != null)
            {
                if (script.HasSound && !string.IsNullOrEmpty(script.Sound.Trim()))
                {
                    if (script.Sound.Length >= 2 && script.Sound.Substring(0, 2).ToLower().Equals("vo"))
                    {
                        // Here the voice plays with a null heroine, unlike the transition hook,
                        // which passes uiGirl.
                        SoundManager.Instance.PlayVoice(script.Sound, null);
                    }
                    else
                    {
                        SoundManager.Instance.PlaySfx(script.Sound);
                    }
                }

                if (script.HasParameter1)
                {
                    //표정 설정
                    uiGirl.SetFace(script.Parameter1);
                }
                if (script.HasParameter2)
                {
                    //의상 설정
                    yield return ResourceManager.Instance.StartCoroutine(ScriptManager.Instance.ISetGirlDress(uiGirl, script.Parameter2));
                }
                uiGirl.SetAccessaryByGirlInfo();
                speechBubbleObject.SetActive(true);
                string girlName = "???";
                if (GameData.Instance.IsMyGirlInfo(girlID))
                {
                    S_GirlInfo gStaticInfo = GameData.Instance.GetSGirlInfo(girlID);
                    girlName = GameData.Instance.GetContentText(gStaticInfo.Name);
                }
                nameLabel.text = girlName;

                if (script.HasText || script.HasTextTag)
                {
                    textLabel.text = GameData.Instance.GetScriptText(script);
                }
			}
		}
	}

	/// <summary>
	/// Builds a script name from the outcome, emotion, scene type and difficulty. The heroine's
	/// info must exist, because its Emotion is read.
	/// </summary>
	private string GetScriptName(int girlID)
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		MsgBattleResultAns result = GameData.Instance.battleResult;

		MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		// Examples: a win on Easy gives Congratulate_Easy, a loss on Normal gives
		// Consolation_Basic_Bad, and a loss on Hard with score 150 gives Consolation_Hard_Good.
		string scriptName = (result.IsPlayerWin ? "Congratulate" : "Consolation");
		// A peevish heroine always gets _Peevish. This is checked before scene type 25, which
		// always gets _Basic_Good. Neither case adds a difficulty part.
		if(girlInfo.Emotion == (int)MyGirlInfo.Types.GIRL_EMOTION.GIRL_EMOTION_PEEVISH)
		{
			scriptName += "_Peevish";
		}
		else if(sceneType == 25)
		{
			scriptName += "_Basic_Good";
		}
		else
		{
			EnumBattleDifficulty diff = EnumBattleDifficulty.eBattle_Normal;
			// Difficulty defaults to normal when battleStart is missing or has no relative
			// difficulty. Values outside the listed cases add no suffix.
			if(GameData.Instance.battleStart != null && GameData.Instance.battleStart.HasRelativeDifficulty)
				diff = (EnumBattleDifficulty)GameData.Instance.battleStart.RelativeDifficulty;

			switch(diff)
			{
				case EnumBattleDifficulty.eBattle_Hard:
				case EnumBattleDifficulty.eBattle_Impossible:
					scriptName += "_Hard"; break;
				case EnumBattleDifficulty.eBattle_Normal:
					scriptName += "_Basic";
					break;
				case EnumBattleDifficulty.eBattle_Easy:
				case EnumBattleDifficulty.eBattle_VeryEasy:
					scriptName += "_Easy";
					break;
			}

			if(!result.IsPlayerWin)
			{
				// On a loss, only Hard and Impossible can earn _Good, and only with a
				// battleResultScore above 100; a score of exactly 100 gives _Bad.
				bool isGood = BattleManager.Instance.battleResultScore > 100;
				switch(diff)
				{
					case EnumBattleDifficulty.eBattle_Hard:
					case EnumBattleDifficulty.eBattle_Impossible:
						scriptName += (isGood ? "_Good" : "_Bad");
						break;
					case EnumBattleDifficulty.eBattle_VeryEasy:
					case EnumBattleDifficulty.eBattle_Easy:
					case EnumBattleDifficulty.eBattle_Normal:
						scriptName += "_Bad";
						break;
				}
			}
		}
		return scriptName;
	}


	private IEnumerator RotateEffectSprite()
	{
		float angle = 0;
		while(true)
		{
			// Turns 90 degrees per second around negative z using NGUI's RealTime.deltaTime, so it
			// keeps turning even when Time.timeScale is 0. Only stopping it by name ends the loop.
			angle += RealTime.deltaTime * -90;
			winEffectTexture.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
			yield return null;
		}
	}

	private void OnClickOk()
	{
		// The collider is disabled first so repeated taps cannot start the reward flow twice.
		// IRunBattleEndEvent re-enables it on the path for scene types other than 2.
		okButton.GetComponent<BoxCollider>().enabled = false;

		RewardProcess();
	}

	private void OnClickGetBonus()
	{
		// Same guard for the bonus button. SetButtons re-enables its collider whenever it shows
		// the button.
		getBonusButton.GetComponent<BoxCollider>().enabled = false;

		RewardProcess();
	}

	private void RewardProcess()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;

		// With reward info, the reward effect plays with the container grade, and the end event
		// runs from its callback whether or not the effect was skipped. Without reward info, the
		// end event runs at once.
		if(result.HasRewardInfo)
		{
			GameData.Instance.NewEffectReward(result.RewardInfo, (bool isSkip) =>
			{
				RunBattleEndEvent();
			},
			false,
			true,
			result.RewardInfo.ContainerGrade);
		}
		else
		{
			RunBattleEndEvent();
		}
	}

	/// <summary>
	/// Checks, in order, event availability, tries left, tickets and fuel. Only after all pass does
	/// it send a battle start request for the same zone and race.
	/// </summary>
	private void OnClickRetry()
	{
		BattleManager.Instance.SetMain3DCameraOn(true);
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		MsgBattleResultAns result = GameData.Instance.battleResult;

		// Non-event retries need result.RetryFuel. Event races replace it with the current car's
		// FuelConsume, matching the label SetButtons showed.
		int needFuel = result.RetryFuel;

		bool bIsEventRace = SSEventRace.IsEventRace(result.Race.ZoneId);

		//재시도 체크
		if(bIsEventRace)
		{
			// For an expired or not-ready event, retry is hidden and a notice is shown for 1.5 s.
			if(SSEventRace.IsExpiredEventRace(result.Race.ZoneId) || SSEventRace.IsReadyEventRace(result.Race.ZoneId))
			{
				eventRaceRetryButton.SetActive(false);
				PopupManager.GetInstance().AddNotice(GameData.Instance.GetGameText("EVENT_RACE_ExpiredMsg"), 1.5f);
				return;
			}
			// With zero tries left, a notice is shown and the retry stops here, as it does below
			// when tickets are short.
			if(SSEventRace.GetEventRaceZoneInfo(result.Race.ZoneId).LeftTryCount == 0)
			{
				PopupManager.GetInstance().AddNotice(GameData.Instance.GetGameText("EVENT_RACE_TodayEnd"), 1.5f);
				return;
			}
			if(GameData.Instance.GetCurrentEventRaceTicket() < SSEventRace.GetEventBattleArea(result.Race.ZoneId).NeedTicket)
			{
				PopupManager.GetInstance().AddNotice(GameData.Instance.GetGameText("EVENT_RACE_NotEnoughTicket"), 1.5f);
				return;
			}

			//재시도 필요 연료
			CarInfo myCarInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
			needFuel = myCarInfo.FuelConsume;
		}

		//연료 체크
		if(GameData.Instance.GetCurrentFuel() < needFuel)
		{
			// When fuel is short, a gold purchase popup offers a refill at GetRefillCost, and
			// confirming sends a buy-fuel request behind a 10 s network loader. Either way this
			// click ends without retrying, so the player taps retry again after refilling.
			int fuelCost = GameData.Instance.GetRefillCost();
			Popup popup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("popup_0005_gold_charge_fuel_runout"), EnumCost.eCost_FUEL, fuelCost,
				(bool bRet) =>
				{
					if(bRet == true) // 네
					{
						Session.Instance._.Send(MsgBuyFuelReq.CreateBuilder().Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
						{
							GameData.Instance.NetworkTimeout();
						});
					}
				});

			return;
		}

		// Cleared before sending, because a new battle is starting.
		GameData.Instance.isLoseBattle = false;

		//재시도
		if(bIsEventRace)
		{
			// Event races restart as EventPerfect and all others as Normal, both with the same
			// zone and race id. These are the only two types for which SetButtons offers retry.
			Session.Instance._.Send(MsgBattleStartReq.CreateBuilder()
				.SetRaceType((int)RaceInfo.Types.EnumRaceType.EventPerfect)
				.SetZoneId(result.Race.ZoneId)
				.SetBattleId(result.Race.RaceId)
				.Build());
		}
		else
		{
			Session.Instance._.Send(MsgBattleStartReq.CreateBuilder()
				.SetRaceType((int)RaceInfo.Types.EnumRaceType.Normal)
				.SetZoneId(result.Race.ZoneId)
				.SetBattleId(result.Race.RaceId)
				.Build());
		}
		// The loading dialog calls NetworkTimeout if 10 s pass.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
		{
			GameData.Instance.NetworkTimeout();
		});
	}

    private void RunBattleEndEvent()
    {
        // Wrapper that lets plain callbacks start the end sequence as a coroutine on this object.
        StartCoroutine(IRunBattleEndEvent());
    }

    private IEnumerator IRunBattleEndEvent()
	{
		// Restores the custom directional lighting that Enter turned off.
		GameData.Instance.ignoreCustomDirectionalLighting = false;

		MsgBattleResultAns result = GameData.Instance.battleResult;

		if(sceneType == 2)
		{
			// Scene type 2: a new heroine leads to the unlock sub-scene with a black fade,
			// skipping the result scripts. Otherwise the result scripts run, a gauge loader
			// appears and the dummy scene "BeginScene" loads.
			if(result.HasNewGirl)
			{
				UIManager.GetInstance().ReplaceSubScene(BATTLE_SUB_SCENES.BS_UNLOCKGIRL, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
			}
			else
			{
				yield return StartCoroutine(GameData.Instance.IRunBattleResultScripts());

				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0f, () => { });
				SceneLoader.Instance.LoadDummyScene("BeginScene");
			}
		}
        else
        {
            // Other scene types run the result scripts, re-enable OK's collider, reset
            // ScriptManager, then return to the event race map or the battle map depending on the
            // race type.
            yield return StartCoroutine(GameData.Instance.IRunBattleResultScripts());

            okButton.GetComponent<BoxCollider>().enabled = true;
            ScriptManager.Instance.Reset();

            if (result.RaceType == (int)RaceInfo.Types.EnumRaceType.EventPerfect)
                MainsceneUIManager.GetInstance().ReplaceSubScene(SUB_SCENES.EVENT_RACE_BATTLE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
            else
                MainsceneUIManager.GetInstance().ReplaceSubScene(SUB_SCENES.BATTLE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
        }
    }

    private void UpdateEventRaceRewardObject()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;
		// Runs only for event race zones. It hides the player's mastery block, since the event
		// reward object has its own mastery gauge.
		if(SSEventRace.IsEventRace(result.Race.ZoneId))
		{
			playerMasteryObject.SetActive(false);

			Transform trans = eventRaceRewardObject.transform;

			// Children are found by path under eventRaceRewardObject, so those paths must exist in
			// the prefab. FindChild returns null for a missing path, and the GetComponent call on
			// it then throws.
			trans.FindChild("PointObject/PointLabel").GetComponent<UILabel>().text = result.RewardWinPoint.ToString("N0");

			// The level gauge uses the same ratio as SetRewardObject: current exp over the level
			// table's Exp for the current level, with the percent truncated.
			float userChaExp = GameData.Instance.user.UserInfo.Charexp;
			float userChaNextLevelExp = GameData.Instance.playerLevelTable.GetLevel(GameData.Instance.user.UserInfo.Charlevel).Exp;
			float ratio = (1.0f * userChaExp) / userChaNextLevelExp;
			int percent = (int)((ratio) * 100);
			trans.FindChild("LevelGaugeObject/LevelLabel").GetComponent<UILabel>().text = "Lv." + GameData.Instance.user.UserInfo.Charlevel.ToString();
			trans.FindChild("LevelGaugeObject/LevelGaugeSprite").GetComponent<UISprite>().fillAmount = ratio;
			trans.FindChild("LevelGaugeObject/LevelPercentageLabel").GetComponent<UILabel>().text = percent.ToString() + "%";
			trans.FindChild("LevelGaugeObject/LevelDeltaExpLabel").GetComponent<UILabel>().text = result.DeltaInfo.Charexp.ToString("+#;-#;+0");

			CarInfo carInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
			// Mastery comes from the current car, giving 0 for a zero capacity and a floored
			// percent, as in SetCarCell.
			float masteryRatio = carInfo.MasteryCapacity == 0 ? 0 : (float)carInfo.Mastery / (float)carInfo.MasteryCapacity;
			trans.FindChild("MasteryGaugeObject/MasteryGaugeSprite").GetComponent<UISprite>().fillAmount = masteryRatio;
			trans.FindChild("MasteryGaugeObject/MasteryPercentageLabel").GetComponent<UILabel>().text = ((int)Mathf.Floor(masteryRatio * 100f)).ToString() + "%";
			trans.FindChild("MasteryGaugeObject/MasteryDeltaExpLabel").GetComponent<UILabel>().text = ((result.HasMyCarInfo && result.MyCarInfo.HasDeltaMastery) ? result.MyCarInfo.DeltaMastery.ToString("+#;-#;+0") : "0");
			trans.FindChild("MasteryGaugeObject/MasteryDeltaExpLabel").GetComponent<UILabel>().alpha = ((result.HasMyCarInfo && result.MyCarInfo.DeltaMastery > 0) ? 0f : 1f);

			// Nitro values are written both to the shared reward labels and to the event object's
			// own labels.
			rewardNitroLabel.text = result.LeftBoost.ToString();
			rewardNitroCoinLabel.text = result.BoostCompensation.ToString("N0");

			trans.FindChild("NitroObject/NitroCountLabel").GetComponent<UILabel>().text = result.LeftBoost.ToString();
			trans.FindChild("NitroObject/NitroToCoinLabel").GetComponent<UILabel>().text = result.BoostCompensation.ToString("N0");

			trans.FindChild("BattleCoinObject/CoinLabel").GetComponent<UILabel>().text = result.DeltaInfo.Coin.ToString("N0");
		}
	}
}
