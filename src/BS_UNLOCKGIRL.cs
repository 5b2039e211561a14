/*
 * Builds the post-battle screen that reports whether a girl was unlocked. Enter runs SetData,
 * which loads a race background for the battle's track theme, spawns the new girl's portrait with
 * a script-driven face, dress and speech bubble, and then fills either the detail window (the
 * result carries unlock info whose State is 7) or a failure notice. When the scene transition
 * ends, the loaded script's sound plays as a voice or as an effect. Both buttons lead to
 * RunBattleEndEvent, which runs the battle-result scripts and then loads BeginScene. SetGirl fills
 * script and uiGirl, which OnFinishSceneTransition reads later, so SetData has to run first.
 */
using System;
using System.Collections;

using UnityEngine;
using System.Collections.Generic;

public class BS_UNLOCKGIRL : SubScene
{
	#region Window Refs
	
	[SerializeField]
	UIPanel backgroundPanel;
	
	#region Title
	[SerializeField]
	UILabel titleLabel;
	#endregion
	
	#region Notice
	[SerializeField]
	GameObject noticeObject;
	[SerializeField]
	UILabel noticeLabel;
	#endregion
	
	#region SpeechBubble
	[SerializeField]
	GameObject speechBubbleObject;
	[SerializeField]
	UILabel speechBubbleNameLabel;
	[SerializeField]
	UILabel speechBubbleTextLabel;
	#endregion
	
	#region DetailInfo
	[SerializeField]
	GameObject detailInfoWindow;
	
	[SerializeField]
	UILabel nameLabel;
	[SerializeField]
	StarBar gradeBar;
	[SerializeField]
	UILabel ageLabel;
	[SerializeField]
	UILabel jobLabel;
	[SerializeField]
	UILabel emotionLabel;
	[SerializeField]
	HeartGauge heartGauge;
	[SerializeField]
	GirlBonusDesc bonusDesc;
	
	#endregion
	
	#endregion
	
	#region Member Vars
	
	GameObject bgImageObject = null;
	S_Script script = null;
	UIGirl uiGirl = null;
	#endregion
	
	
	#region Overrides
	/// <summary>
	/// Waits for SetData to finish and then yields one more frame, so the background, girl and
	/// labels are all set before this coroutine completes.
	/// </summary>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.Field);

		yield return StartCoroutine(SetData());
		yield return null;
	}
	
	/// <summary>
	/// Plays the sound of the script loaded in SetGirl. Nothing plays if SetGirl loaded no script
	/// or no portrait, or if the sound name is blank once trimmed.
	/// </summary>
	public override IEnumerator OnFinishSceneTransition()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;
		
		if (script != null)
		{
			int girlID = result.Passenger.GirlInfo.Girlid;
			
			if (script.HasSound && !string.IsNullOrEmpty(script.Sound.Trim()) && uiGirl != null)
			{
				// A name whose first two letters are "vo" in any case (for example "VO_hi") plays
				// as a voice on the portrait. Any other name, including one shorter than two
				// characters, goes to PlaySfx.
				if (script.Sound.Length >= 2 && script.Sound.Substring(0, 2).ToLower().Equals("vo"))
				{
					SoundManager.Instance.PlayVoice(script.Sound, uiGirl, null);
				}
				else
				{
					SoundManager.Instance.PlaySfx(script.Sound, null);
				}
			}
		}
		
		yield return null;
	}
	#endregion
	
	#region Member Methods
	IEnumerator SetData()
	{
		// The background coroutine is hosted on GameData.Instance rather than on this component,
		// and both loads finish before any label is written.
		yield return GameData.Instance.StartCoroutine(ISetBackground());
		yield return StartCoroutine(SetGirl());
		
		MsgBattleResultAns result = GameData.Instance.battleResult;
		
		// Success needs unlock info whose State equals 7. GetScriptName uses the same test to pick
		// Event_Unlock, so the two checks must stay in step.
		if (result.HasUnlockGirlInfo && result.UnlockGirlInfo.State == 7)
		{
			detailInfoWindow.SetActive(true);
			noticeObject.SetActive(false);
			
			titleLabel.text = GameData.Instance.GetGameText("unlockgirl_title_success");
			
			// Name, rarity, age and job come from the static girl table by id, while the emotion
			// comes from the battle result itself.
			int girlID = result.UnlockGirlInfo.Girlid;
			S_GirlInfo staticInfo = GameData.Instance.GetSGirlInfo(girlID);
			
			// name
			nameLabel.text = GameData.Instance.GetContentText(staticInfo.Name);
			
			// grade
			gradeBar.SetNumStar(staticInfo.Rarity);
			
			// age
			ageLabel.text = GameData.Instance.GetContentText(staticInfo.Age) + GameData.Instance.GetGameText("age");
			
			// job
			jobLabel.text = GameData.Instance.GetContentText(staticInfo.Occupation);
			
			// emotion
			switch ((EnumEmotion)result.UnlockGirlInfo.Emotion)
			{
			case EnumEmotion.NORMAL:
				emotionLabel.text = GameData.Instance.GetGameText("emotion_normal");
				break;
			case EnumEmotion.HAPPY:
				emotionLabel.text = GameData.Instance.GetGameText("emotion_happy");
				break;
			case EnumEmotion.PEEVISH:
				emotionLabel.text = GameData.Instance.GetGameText("emotion_peevish");
				break;
			case EnumEmotion.BLOCK:
				emotionLabel.text = GameData.Instance.GetGameText("emotion_block");
				break;
			// Emotion values outside the four listed cases leave the label empty.
			default:
				emotionLabel.text = string.Empty;
				break;
			}
			
			// GUAGE
			heartGauge.SetFamiliarity(girlID, false);
			
			// BonusDesc
			bonusDesc.SetData(girlID, false);
		}
		else
		{
			// The failure layout still shows the portrait and speech bubble whenever the result
			// named a new girl.
			detailInfoWindow.SetActive(false);
			noticeObject.SetActive(true);
			
			titleLabel.text = GameData.Instance.GetGameText("unlockgirl_title_fail");
			noticeLabel.text = GameData.Instance.GetGameText("unlockgirl_notice_fail");
		}
	}
	
	/// <summary>
	/// Worked cases: unlock success gives Event_Unlock, a win at NORMAL gives Congratulate_Basic, a
	/// loss at EASY gives Consolation_Easy_Bad, and a loss at HELL with score 150 gives
	/// Consolation_Hard_Good.
	/// </summary>
	string GetScriptName()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;
		string scriptName = string.Empty;
		
		if (result.HasUnlockGirlInfo && result.UnlockGirlInfo.State == 7)
		{
			scriptName = "Event_Unlock";
		}
		else
		{
			MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
			
			scriptName = (result.IsPlayerWin) ? "Congratulate" : "Consolation";
			// Defaults to NORMAL when there is no battle start message or it carries no relative
			// difficulty.
			EnumBattleDifficulty enDifficulty = EnumBattleDifficulty.NORMAL;
			if (GameData.Instance.battleStart != null && GameData.Instance.battleStart.HasRelativeDifficulty)
			{
				enDifficulty = (EnumBattleDifficulty)GameData.Instance.battleStart.RelativeDifficulty;
			}
			
			// A difficulty outside the five listed adds no suffix at all, either here or in the
			// loss switch below.
			switch (enDifficulty)
			{
			case EnumBattleDifficulty.HELL:
			case EnumBattleDifficulty.HELL2:
				scriptName += "_Hard";
				break;
			case EnumBattleDifficulty.NORMAL:
				scriptName += "_Basic";
				break;
			case EnumBattleDifficulty.EASY:
			case EnumBattleDifficulty.VERYEASY:
				scriptName += "_Easy";
				break;
			}
			
			if (!result.IsPlayerWin)
			{
				// The score must be strictly above 100, so exactly 100 counts as bad. Only HELL
				// and HELL2 losses use this test.
				bool isGoodScore = BattleManager.Instance.battleResultScore > 100;
				switch (enDifficulty)
				{
				case EnumBattleDifficulty.HELL:
				case EnumBattleDifficulty.HELL2:
					scriptName += isGoodScore ? "_Good" : "_Bad";
					break;
				case EnumBattleDifficulty.VERYEASY:
				case EnumBattleDifficulty.EASY:
				case EnumBattleDifficulty.NORMAL:
					scriptName += "_Bad";
					break;
				}
			}
		}
		
		return scriptName;
	}
	
	/// <summary>
	/// Acts only when the result names a new girl; otherwise no portrait, script or speech bubble
	/// is set up here.
	/// </summary>
	IEnumerator SetGirl()
	{
		MsgBattleResultAns result = GameData.Instance.battleResult;
		
		if (result.HasNewGirl)
		{
			// destroy
			if (uiGirl != null)
			{
				Destroy(uiGirl.gameObject);
				uiGirl = null;
			}
			
			int girlID = result.NewGirl;
			
			// load
			yield return ResourceManager.Instance.StartCoroutine(
				UIGirl.IMakeUIGirl(girlID, GameData.Instance.GetMyGirlInfo(girlID), null, transform, false, false, 
				delegate(UIGirl _uiGirl) {
				
				// The callback may hand back null, and every later use of uiGirl checks for that.
				uiGirl = _uiGirl;
				if (uiGirl)
				{
					uiGirl.SetTransformScriptInL(true);
					Vector3 pos = uiGirl.transform.localPosition;
					// Moves the portrait 120 units to the left of where it spawned.
					pos.x += -120f;
					uiGirl.transform.localPosition = pos;
					uiGirl.Focus(true, false);
					
					// UIGirl의 Depth 조정
					UIPanel targetPanel = GetComponent<UIPanel>();
					// One below this panel's depth, so the panel's widgets draw over the girl.
					uiGirl.SetDepth(targetPanel.depth - 1);
				}
			}));
			
			// script
			string scriptName = GetScriptName();
			// The name depends on the battle result (see GetScriptName). The returned script also
			// provides the sound that OnFinishSceneTransition plays.
			script = ScriptManager.Instance.LoadSingleTextScript (girlID, scriptName, true);
			if (script != null && uiGirl != null)
			{
				// Parameter1 names a face and Parameter2 a dress. The dress load is awaited, so
				// accessories are applied after it.
				if (script.HasParameter1)
				{
					uiGirl.SetFace(script.Parameter1);
				}
				if (script.HasParameter2)
				{
					yield return ResourceManager.Instance.StartCoroutine(ScriptManager.Instance.ISetGirlDress(uiGirl, script.Parameter2));
				}
				
				uiGirl.SetAccessaryByGirlInfo();
				
				speechBubbleObject.SetActive(true);
				
				// A girl not yet among the player's girls is shown as ??? instead of by name.
				string girlName = "???";
				if (GameData.Instance.IsMyGirlInfo(girlID))
				{
					S_GirlInfo gStaticInfo = GameData.Instance.GetSGirlInfo(girlID);
					girlName = GameData.Instance.GetContentText(gStaticInfo.Name);
				}
				speechBubbleNameLabel.text = girlName;
				
				// Without text or a text tag, the bubble label keeps whatever text it already had.
				if (script.HasText || script.HasTextTag)
				{
					speechBubbleTextLabel.text = GameData.Instance.GetScriptText(script);
				}
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Destroys any earlier background first, then loads the one for the track's theme. CITY is
	/// used when the start message, its track or its theme is missing.
	/// </summary>
	IEnumerator ISetBackground()
	{
		MsgBattleStartAns battleInfo = GameData.Instance.battleStart;
		
		// destroy
		if (bgImageObject != null)
		{
			Destroy(bgImageObject);
			bgImageObject = null;
		}
		
		int thema = (int)EnumThemaType.CITY;
		if (battleInfo != null && battleInfo.HasTrack && battleInfo.Track.HasThema)
		{
			thema = battleInfo.Track.Thema;
		}
		
		// load
		yield return GameData.Instance.StartCoroutine(
			GameData.Instance.IGetRaceBGObject(thema, delegate(GameObject _bgImageObject) {
			
			bgImageObject = _bgImageObject;
		}));
		
		// If the loader returned null, the panel stays empty. Otherwise the image is parented
		// under the background panel and reset to unit scale at the panel origin.
		if (bgImageObject != null)
		{
			bgImageObject.transform.parent = backgroundPanel.transform;
			bgImageObject.transform.localScale = Vector3.one;
			bgImageObject.transform.localPosition = Vector3.zero;
		}
	}
	
	void RunBattleEndEvent()
	{
		StartCoroutine(IRunBattleEndEvent());
	}
	
	/// <summary>
	/// The battle-result scripts run to completion first; only then do the gauge loading dialog
	/// (with an empty callback) and the dummy-scene load toward BeginScene start.
	/// </summary>
	IEnumerator IRunBattleEndEvent()
	{
		yield return StartCoroutine(GameData.Instance.IRunBattleResultScripts());
		
		string nextSceneName = "BeginScene";
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0.0f, delegate()
		{
			
		});
		SceneLoader.Instance.LoadDummyScene(nextSceneName);
	}
	#endregion
	
	#region Events
	void OnClickOk()
	{
		RunBattleEndEvent();
	}
	
	/// <summary>
	/// Differs from OK only by first storing the unlocked girl's id in dateGirlIDAfterUnlockBattle.
	/// </summary>
	void OnClickDate()
	{
		GameData.Instance.dateGirlIDAfterUnlockBattle = GameData.Instance.battleResult.UnlockGirlInfo.Girlid;
		RunBattleEndEvent();
	}
	#endregion
}
