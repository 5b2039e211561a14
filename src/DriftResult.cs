/*
 * Shows drift-judgement feedback in the race HUD: one animated effect per grade with a label
 * giving the distance error, a perfect-start effect, and one coin effect per race buff. Start
 * localizes the texts and briefly activates every grade effect to reassign its shaders, and 0.1 s
 * later DisableAllSprite hides and deactivates them. ShowResult and ShowPerfectStart stop their
 * own running coroutine before starting again, so a new judgement replaces the one on screen. Coin
 * effects are not restarted this way.
 */
using UnityEngine;
using System.Collections;

public class DriftResult : MonoBehaviour
{
    public Animator missEffect;
	public Animator badEffect;
	public Animator goodEffect;
	public Animator perfectEffect;
	public Animator greatEffect;
	public Animator perfectStartEffect;
	
	public UILabel diffLabel;
	public UITweener tweener;
	
	public Animator coinChainEffect;
	public Animator coinGoodEffect;
	public Animator coinMistakeEffect;
	
	/// <summary>
	/// English defaults, replaced in Start by localized game texts.
	/// </summary>
	private string earlyText = "Early";
	private string lateText = "Late";
	private string perfectText = "Perfect Drift";
	
	void Start()
	{
		earlyText = GameData.Instance.GetGameText("drift_early");
		lateText = GameData.Instance.GetGameText("drift_late");
		perfectText = GameData.Instance.GetGameText("perfect_drift");

		foreach (Animator ani in new Animator[] { missEffect, badEffect, goodEffect, perfectEffect, greatEffect, perfectStartEffect })
		{
			if (ani == null)
				continue;
			
			ani.gameObject.SetActive(true);
			Utility.ReassignShader(ani.gameObject);
		}
		
		Invoke("DisableAllSprite", 0.1f);
	}
	
	public void ShowPerfectStart()
	{
		// Starting the coroutine by its string name is what lets StopCoroutine find and cancel an
		// earlier run.
		StopCoroutine("IShowPerfectStart");
		StartCoroutine("IShowPerfectStart");
	}
	
	IEnumerator IShowPerfectStart()
	{
		perfectStartEffect.gameObject.SetActive(true);
		// HideEffect leaves the speed at 10000, so it is reset to 1 for normal playback.
		perfectStartEffect.speed = 1;;
		
		yield return new WaitForSeconds(0.1f);
		
		foreach (Renderer r in perfectStartEffect.GetComponentsInChildren<Renderer>())
		{
			r.enabled = true;
		}
		
		// Layer -1 with normalized time 0 restarts the "ps" clip from its beginning.
		perfectStartEffect.Play("ps", -1, 0f);
		yield return new WaitForSeconds(1.5f);
		
		perfectStartEffect.gameObject.SetActive(false);
	}
	
	public void ShowResult(HUD.DriftUIEffectParameters param)
	{
		// Ignored once the race is FINISHED or in any later state, and while this object is
		// inactive, because an inactive object cannot start a coroutine.
		if(BattleManager.Instance.raceState >= RACE_STATE.FINISHED) {
			return;
		}
		
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		StopCoroutine("IShowResult");
		StartCoroutine("IShowResult", param);
	}
	
	IEnumerator IShowResult(HUD.DriftUIEffectParameters param)
	{
		HideAllSprite();
		diffLabel.text = string.Empty;
		
		GRADE_TYPE grade = param.grade;
		diffLabel.text = GetResultString(param);
		
		Animator resultEffect = null;
		
		if (grade == GRADE_TYPE.MISS)
		{
			resultEffect = missEffect;
		}
		else if (grade == GRADE_TYPE.BAD)
		{
			resultEffect = badEffect;
		}
		else if (grade == GRADE_TYPE.GOOD)
		{
			resultEffect = goodEffect;
		}
		else if (grade == GRADE_TYPE.GREAT)
		{
			resultEffect = greatEffect;
		}
		else if (grade == GRADE_TYPE.PERFECT)
		{
			resultEffect = perfectEffect;
		}
		
		// Sequence: activate with emission on, wait 0.1 s, play the tweener forward and show the
		// renderers, run the judge clip for 1.5 s, then stop emission, reverse the tweener and
		// deactivate.
		resultEffect.gameObject.SetActive(true);
		resultEffect.speed = 1f;
		
		foreach (ParticleSystem ps in resultEffect.GetComponentsInChildren<ParticleSystem>())
		{
			ps.enableEmission = true;
		}
		
		yield return new WaitForSeconds(0.1f);
		
		tweener.PlayCustom (true);
		foreach (Renderer r in resultEffect.GetComponentsInChildren<Renderer>())
		{
			r.enabled = true;
		}
		
		resultEffect.Play("judge", -1, 0f);
		yield return new WaitForSeconds(1.5f);
		
		foreach (ParticleSystem ps in resultEffect.GetComponentsInChildren<ParticleSystem>())
		{
			ps.enableEmission = false;
		}
		
		tweener.PlayCustom (false);
		resultEffect.gameObject.SetActive(false);
	}
	
	void DisableAllSprite()
	{
		HideAllSprite();
		
		foreach (Animator ani in new Animator[] { missEffect, badEffect, goodEffect, perfectEffect, greatEffect, perfectStartEffect })
		{
			if (ani == null)
				continue;
			
			ani.gameObject.SetActive(false);
		}
	}
	
	void HideAllSprite()
	{
		HideEffect(missEffect);
		HideEffect(badEffect);
		HideEffect(goodEffect);
		HideEffect(perfectEffect);
		HideEffect(greatEffect);
		HideEffect(perfectStartEffect);
		
		diffLabel.text = string.Empty;
	}
	
	void HideEffect(Animator ani)
	{
		// Speed 10000 pushes the animator through its current clip almost at once, while disabled
		// particles and renderers keep anything from showing.
		ani.speed = 10000;
		
		foreach (ParticleSystem ps in ani.GetComponentsInChildren<ParticleSystem>())
		{
			ps.enableEmission = false;
		}
		foreach (Renderer r in ani.GetComponentsInChildren<Renderer>())
		{
			r.enabled = false;
		}
	}
	
	string GetResultString(HUD.DriftUIEffectParameters param)
	{
		if (param.isWrongButtonPressed)
		{
			return string.Empty;
		}
		
		// Examples: -0.234 gives "0.23m Early", 0.5 gives "0.50m Late", and a magnitude under 0.01
		// gives the perfect text. A wrong button press gives an empty string.
		if (Mathf.Abs(param.diffDistance) < 0.01f)
		{
			return perfectText;
		}
		
		return string.Format("{0:0.00}m", Mathf.Abs(param.diffDistance)) + " " + ((param.diffDistance < 0f) ? earlyText : lateText);
	}
	
	public void ShowCoinEffect(EnumRaceBuffType buff)
	{
		StartCoroutine(IShowCoinEffect(buff));
	}
	
	/// <summary>
	/// Picks the animator by buff type, plays cb_good_ani from its start with particles emitting,
	/// and deactivates it after 3 s. Calls are not cancelled, so effects can overlap.
	/// </summary>
	IEnumerator IShowCoinEffect(EnumRaceBuffType buff)
	{
		Animator animator = null;
		switch (buff)
		{
		case EnumRaceBuffType.GOOD_CHAIN:
			animator = coinChainEffect;
			break;
		case EnumRaceBuffType.TEMP_BRAKE_GOOD:
			animator = coinGoodEffect;
			break;
		case EnumRaceBuffType.PRESS_MISS:
			animator = coinMistakeEffect;
			break;
		}
		
		animator.gameObject.SetActive(true);
		
		animator.Play("cb_good_ani", -1, 0);
		
		foreach (ParticleSystem ps in animator.GetComponentsInChildren<ParticleSystem>())
		{
			ps.enableEmission = true;
		}
		
		yield return new WaitForSeconds(3f);
		
		animator.gameObject.SetActive(false);
	}
}
