/*
 * Plays the result screen shown after a date. SetData hides the three unlock effects, clears
 * isFinished and starts IResultAnimation. That coroutine turns on the upper UI camera, lights gems
 * up to the date result and shows the character exp gain. It then animates the heart gauge from
 * the familiarity before the date up to the value without any first-time bonus, and if there is a
 * bonus it plays the stamp and a second bonus bar. SetFamiliairyBonus redraws the level rows
 * whenever the gauge reports a level change. OnClickOk sets isFinished for callers polling
 * GetIsFinished, resets the stamp and runs ClearEffect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DateResultWindow : MonoBehaviour
{
	/// <summary>
	/// Filled gems, read by the same index as gemBGSpriteArray, so the background array must be at
	/// least as long as this one.
	/// </summary>
	[SerializeField]
	private UISprite[] gemSpriteArray;
	
	[SerializeField]
	private UISprite[] gemBGSpriteArray;
	
	[SerializeField]
	private HeartGauge heartGauge;
	
	[SerializeField]
	private UILabel expLabel;
	
	[SerializeField]
	private GameObject firstStempSprite;
	
	[SerializeField]
	private GameObject firstLabelSprite;
	
	/// <summary>
	/// Shown only for girls whose limit is expanded; when it is shown, levelOtherObject is moved
	/// down 51 units to make room for the level 1 row.
	/// </summary>
	[SerializeField]
	private GameObject levelOneObject;
	
	[SerializeField]
	private GameObject levelOtherObject;
	
	[SerializeField]
	private UISprite level1IconSprite;
	
	[SerializeField]
	private UISprite level2IconSprite;
	
	[SerializeField]
	private UISprite level3IconSprite;
	
	[SerializeField]
	private UISprite level4IconSprite;
	
	[SerializeField]
	private UISprite level2LockSprite;
	
	[SerializeField]
	private UISprite level3LockSprite;
	
	[SerializeField]
	private UISprite level4LockSprite;
	
	[SerializeField]
	private UISprite level2HeartSprite;
	
	[SerializeField]
	private UISprite level3HeartSprite;
	
	[SerializeField]
	private UISprite level4HeartSprite;
	
	[SerializeField]
	private UILabel level1DescLabel;
	
	[SerializeField]
	private UILabel level2DescLabel;
	
	[SerializeField]
	private UILabel level3DescLabel;
	
	[SerializeField]
	private UILabel level4Desc1Label;
	
	[SerializeField]
	private UILabel level4Desc2Label;
	
	[SerializeField]
	private UILabel level4Desc3Label;
	
	/// <summary>
	/// Each unlock effect needs an Animator with a lock_open state, and stays active until
	/// ClearEffect or the next SetData hides it.
	/// </summary>
	[SerializeField]
	private GameObject level2UnlockEffectObject;
	
	[SerializeField]
	private GameObject level3UnlockEffectObject;
	
	[SerializeField]
	private GameObject level4UnlockEffectObject;

	/// <summary>
	/// Set false by SetData and true only by OnClickOk, so the owner can wait on GetIsFinished for
	/// the player to close the window.
	/// </summary>
	private bool isFinished;
	
	public bool GetIsFinished()
	{
		return this.isFinished;
	}
	
	public void SetData(MsgScriptProgressAns msg)
	{
		this.level2UnlockEffectObject.SetActive(false);
		this.level3UnlockEffectObject.SetActive(false);
		this.level4UnlockEffectObject.SetActive(false);
		this.isFinished = false;
		
		StartCoroutine(this.IResultAnimation(msg));
	}
	
	private IEnumerator IResultAnimation(MsgScriptProgressAns msg)
	{
		// The upper UI camera stays on for as long as the window is open; ClearEffect turns it
		// back off.
		MainsceneUIManager mainsceneUIManager = MainsceneUIManager.GetInstance();
		if (mainsceneUIManager != null)
		{
			GameObject upperCamera = MainsceneUIManager.GetInstance().GetUpperUICamera();
			if (upperCamera != null)
			{
				upperCamera.SetActive(true);
			}
		}
		
		int girlID = msg.GirlInfo.Girlid;
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		
		// Gem i shows filled when i is below the date result and shows its background otherwise:
		// with three gems and DateResult 2, gems 0 and 1 are filled and gem 2 is empty.
		for (int i = 0; i < this.gemSpriteArray.Length; i++)
		{
			this.gemSpriteArray[i].enabled = i < msg.DateReward.DateResult;
			this.gemBGSpriteArray[i].enabled = i >= msg.DateReward.DateResult;
		}
		
		if (msg.DateReward.HasRewardInfo && msg.DateReward.RewardInfo.HasCharexp)
		{
			this.expLabel.text = msg.DateReward.RewardInfo.Charexp.ToString();
		}
		else
		{
			this.expLabel.text = string.Empty;
		}
		
		if (msg.HasGirlInfo)
		{
			if (msg.GirlInfo.HasDeltaFamiliarity)
			{
				// Familiarity is the total after the date, bonus included, so both gains are
				// subtracted to get the start. For example, after 150, delta 30 and bonus 20 give
				// a start of 100; the main bar then runs from 100 to 130 and the bonus bar from
				// 130 to 150.
				int afterFamiliarityValue = msg.GirlInfo.Familiarity;
				int beforeFamiliarityValue = afterFamiliarityValue - msg.GirlInfo.DeltaFamiliarity - msg.GirlInfo.BonusFamiliarity;
				bool hasFirstBonus = msg.GirlInfo.HasBonusFamiliarity && msg.GirlInfo.BonusFamiliarity != 0;
				
				int beforeFamiliarityLevel = 0;
				int afterFamiliarityLevel = 0;
				float barRate = 0f;
				// Only the levels are used; barRate is overwritten by the second call.
				GameData.Instance.CalculateFamiliarity(girlID, beforeFamiliarityValue, out beforeFamiliarityLevel, out barRate);
				GameData.Instance.CalculateFamiliarity(girlID, afterFamiliarityValue, out afterFamiliarityLevel, out barRate);
				
				// Passing the starting level twice draws the rows as they stood before the date,
				// with no unlock animation; unlocks are played only through the callback below.
				SetFamiliairyBonus(girlID, beforeFamiliarityLevel, beforeFamiliarityLevel);
				this.heartGauge.SetBonusFamiliarity(girlID, 0);
				
				// The bonus stage waits for this bar to finish. The delegate takes the before and
				// after levels from the gauge and passes them to SetFamiliairyBonus, which
				// animates any level crossed.
				yield return StartCoroutine(this.heartGauge.BarAnimation(1f, girlID, beforeFamiliarityValue, afterFamiliarityValue - msg.GirlInfo.BonusFamiliarity, delegate (int beforeLevel, int afterLevel)
				{
					SetFamiliairyBonus(girlID, beforeLevel, afterLevel);
				}));
				
				// Runs only for a nonzero bonus: the stamp tween is waited out in full before the
				// label appears and the bonus bar starts.
				if (hasFirstBonus)
				{
					this.firstStempSprite.SetActive(true);
					TweenScale tweenScale = this.firstStempSprite.GetComponent<TweenScale>();
					tweenScale.PlayCustom(true);
					yield return new WaitForSeconds(tweenScale.duration);
					
					this.firstLabelSprite.SetActive(true);
					
					yield return StartCoroutine(this.heartGauge.BonusBarAnimation(1f, girlID, afterFamiliarityValue - msg.GirlInfo.BonusFamiliarity, afterFamiliarityValue, delegate (int beforeLevel, int afterLevel)
					{
						SetFamiliairyBonus(girlID, beforeLevel, afterLevel);
					}));
				}
			}
			else
			{
				// Without a delta nothing is animated; the rows and the gauge are set straight to
				// the current level and value.
				int familiarityLevel = GameData.Instance.GetFamiliarityLevel(girlID);
				SetFamiliairyBonus(girlID, familiarityLevel, familiarityLevel);
				
				this.heartGauge.SetFamiliarity(girlID, msg.GirlInfo.Familiarity, false);
			}
		}
	}
	
	/// <summary>
	/// Each of levels 2 to 4 that lies above beforeFamiliarityLevel and at or below
	/// afterFamiliarityLevel plays the heart pulse, the fade-in and lock_open. Every other level is
	/// set statically to locked (lock shown, heart alpha 0.3) or open. For example, before 1 and
	/// after 3 animate levels 2 and 3 and leave level 4 locked. The description labels are then
	/// colored and filled, and what they say depends on whether the girl's limit is expanded.
	/// </summary>
	public void SetFamiliairyBonus(int girlID, int beforeFamiliarityLevel, int afterFamiliarityLevel)
	{
		Color lockColor = new Color(76f / 255f, 76f / 255f, 76f / 255f, 1f);
		Color colorValueColor = new Color(1f, 102f / 255f, 1f, 1f);
		
		S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlID);
		
		bool isLevel2Unlock = beforeFamiliarityLevel < 2 && afterFamiliarityLevel >= 2;
		bool isLevel3Unlock = beforeFamiliarityLevel < 3 && afterFamiliarityLevel >= 3;
		bool isLevel4Unlock = beforeFamiliarityLevel < 4 && afterFamiliarityLevel >= 4;
		
		if (isLevel2Unlock)
		{
			// The heart scales to double size and back once while fading in from 0.3, the same
			// alpha that the locked state uses.
			TweenScale tweenScale = TweenScale.Begin(this.level2HeartSprite.gameObject, 0.2f, new Vector3(2f, 2f, 1f));
			tweenScale.from = Vector3.one;
			tweenScale.style = UITweener.Style.PingPongOnce;
			tweenScale.PlayCustom(true);
			this.level2LockSprite.enabled = false;
			
			this.level2UnlockEffectObject.SetActive(true);
			this.level2UnlockEffectObject.GetComponent<Animator>().Play("lock_open");
			TweenAlpha tweenAlpha = TweenAlpha.Begin(this.level2HeartSprite.gameObject, 0.5f, 1f);
			tweenAlpha.from = 0.3f;
			tweenAlpha.style = UITweener.Style.Once;
			tweenAlpha.PlayCustom(true);
		}
		else
		{
			// With no level crossed, the row follows afterFamiliarityLevel alone, so calling again
			// with the same level replays no effects.
			this.level2LockSprite.enabled = afterFamiliarityLevel < 2;
			this.level2HeartSprite.alpha = afterFamiliarityLevel < 2 ? 0.3f : 1f;
		}
		
		if (isLevel3Unlock)
		{
			TweenScale tweenScale = TweenScale.Begin(this.level3HeartSprite.gameObject, 0.2f, new Vector3(2f, 2f, 1f));
			tweenScale.from = Vector3.one;
			tweenScale.style = UITweener.Style.PingPongOnce;
			tweenScale.PlayCustom(true);
			this.level3LockSprite.enabled = false;
			
			this.level3UnlockEffectObject.SetActive(true);
			this.level3UnlockEffectObject.GetComponent<Animator>().Play("lock_open");
			TweenAlpha tweenAlpha = TweenAlpha.Begin(this.level3HeartSprite.gameObject, 0.5f, 1f);
			tweenAlpha.from = 0.3f;
			tweenAlpha.style = UITweener.Style.Once;
			tweenAlpha.PlayCustom(true);
		}
		else
		{
			this.level3LockSprite.enabled = afterFamiliarityLevel < 3;
			this.level3HeartSprite.alpha = afterFamiliarityLevel < 3 ? 0.3f : 1f;
		}
		
		if (isLevel4Unlock)
		{
			TweenScale tweenScale = TweenScale.Begin(this.level4HeartSprite.gameObject, 0.2f, new Vector3(2f, 2f, 1f));
			tweenScale.from = Vector3.one;
			tweenScale.style = UITweener.Style.PingPongOnce;
			tweenScale.PlayCustom(true);
			this.level4LockSprite.enabled = false;
			
			this.level4UnlockEffectObject.SetActive(true);
			this.level4UnlockEffectObject.GetComponent<Animator>().Play("lock_open");
			TweenAlpha tweenAlpha = TweenAlpha.Begin(this.level4HeartSprite.gameObject, 0.5f, 1f);
			tweenAlpha.from = 0.3f;
			tweenAlpha.style = UITweener.Style.Once;
			tweenAlpha.PlayCustom(true);
		}
		else 
		{
			this.level4LockSprite.enabled = afterFamiliarityLevel < 4;
			this.level4HeartSprite.alpha = afterFamiliarityLevel < 4 ? 0.3f : 1f;
		}
		
		this.level2DescLabel.color = afterFamiliarityLevel >= 2 ? Color.white : lockColor;
		this.level3DescLabel.color = afterFamiliarityLevel >= 3 ? Color.white : lockColor;
		this.level4Desc1Label.color = afterFamiliarityLevel >= 4 ? Color.white : lockColor;
		this.level4Desc2Label.color = afterFamiliarityLevel >= 4 ? Color.white : lockColor;
		this.level4Desc3Label.color = afterFamiliarityLevel >= 4 ? Color.white : lockColor;
		
		// attrText is a format string with one slot for the colored bonus. For an AttrType other
		// than 1 or 2 it stays empty, and string.Format then gives an empty label.
		string attrText = string.Empty;
		if (girlInfo.AttrType == 1)
		{
			attrText = GameData.Instance.GetGameText("battlemap_passenger_attr_type1");
		}
		else if (girlInfo.AttrType == 2)
		{
			attrText = GameData.Instance.GetGameText("battlemap_passenger_attr_type2");
		}
		
		// Expanded girls get a bonus line on all four rows. Otherwise level 1 is hidden, only
		// levels 3 and 4 carry a bonus, and the other rows show fixed texts.
		if (GameData.Instance.GetIsGirlLimitExpanded(girlID))
		{
			this.levelOneObject.SetActive(true);
			this.levelOtherObject.transform.localPosition = new Vector3(0, -51f, 0);
			
			this.level1IconSprite.spriteName = "closeness_pay2";
			this.level2IconSprite.spriteName = "closeness_pay2";
			this.level3IconSprite.spriteName = "closeness_pay2";
			this.level4IconSprite.spriteName = "closeness_pay2";
			
			// The bonus for the row's level comes from GetPassengerBonus, is turned into text by
			// CalculatePerformance and is wrapped in colorValueColor before it goes into attrText.
			this.level1DescLabel.text = string.Format(attrText
			                                          , CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 1, 1, -1)).ToString(), colorValueColor));
			this.level2DescLabel.text = string.Format(attrText
			                                          , CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 2, 1, -1)).ToString(), colorValueColor));
			this.level3DescLabel.text = string.Format(attrText
			                                          , CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 3, 1, -1)).ToString(), colorValueColor));
			this.level4Desc1Label.text = string.Format(attrText
			                                           , CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 4, 1, -1)).ToString(), colorValueColor));
			
			if (GameData.Instance.GetIsGirlLimitExpandedMax(girlID))
			{
				this.level4Desc2Label.text = GameData.Instance.GetGameText("girl_sleepwear_available");	// 사복 착용 가능
			}
			else
			{
				this.level4Desc2Label.text = string.Empty;
			}
			
			this.level4Desc3Label.text = string.Empty;
		}
		else
		{
			this.levelOneObject.SetActive(false);
			this.levelOtherObject.transform.localPosition = Vector3.zero;
			
			this.level2DescLabel.text = GameData.Instance.GetGameText("ScriptManager_Level2DescLabel");
			this.level3DescLabel.text = string.Format(attrText, CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 3, 1, -1)).ToString(), colorValueColor));
			this.level4Desc1Label.text = GameData.Instance.GetGameText("ScriptManager_Level4Desc1Label");
			this.level4Desc2Label.text = GameData.Instance.GetGameText("ScriptManager_Level4Desc2Label");
			this.level4Desc3Label.text = string.Format(attrText, CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 4, 1, -1)).ToString(), colorValueColor));
		}
	}
	
	/// <summary>
	/// Turns off what the result animation turned on: the upper UI camera and the three unlock
	/// effects.
	/// </summary>
	public void ClearEffect()
	{
		MainsceneUIManager mainsceneUIManager = MainsceneUIManager.GetInstance();
		if (mainsceneUIManager != null)
		{
			GameObject upperCamera = mainsceneUIManager.GetUpperUICamera();
			
			if (upperCamera != null)
			{
				upperCamera.SetActive(false);
			}
		}
		
		if (this.level2UnlockEffectObject != null)
		{
			this.level2UnlockEffectObject.SetActive(false);
		}
		
		if (this.level3UnlockEffectObject != null)
		{
			this.level3UnlockEffectObject.SetActive(false);
		}
		
		if (this.level4UnlockEffectObject != null)
		{
			this.level4UnlockEffectObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Tells the BGMMain under the singleton audio object that the date is over, marks the window
	/// finished and plays the end sound. It then hides and resets the first-bonus stamp and label
	/// before running ClearEffect.
	/// </summary>
	private void OnClickOk()
	{
		UXAudio.OnOk();
		GameObject goBGMMain = GameObject.Find("InstanceOf_SingletonAudio");
		if(null != goBGMMain)
		{
			BGMMain bgm =  goBGMMain.GetComponentInChildren<BGMMain> ();		
			if(null != bgm )	bgm.EnterDate(false);
		}
		this.isFinished = true;
		SoundManager.Instance.PlaySfx("se_date_end");
		this.firstStempSprite.SetActive(false);
		this.firstLabelSprite.SetActive(false);
		this.firstStempSprite.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f); // 다음 대화 때문에 원래 크기로 셋팅해준다
		this.firstLabelSprite.transform.localPosition = new Vector3(735f, 2f, 0f); // 다음 대화 때문에 원래 위치로 셋팅해준다
		this.ClearEffect();
	}
}
