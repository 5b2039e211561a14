/*
 * Shows a level with a fractional exp bar, either set at once by SetExp or animated by
 * SetExpWithAnimation from the last values set to new ones.
 */
using UnityEngine;
using System.Collections;

public class ExpReward : MonoBehaviour
{
	[SerializeField]
	private UILabel dateResultGainExpLabel;
	
	[SerializeField]
	private UILabel levelLabel;
	
	[SerializeField]
	private UILabel expLabel;
	
	[SerializeField]
	private UISprite expSprite;

	private int currentLevel;

	/// <summary>
	/// Fraction of the current level, from 0 to 1, shown as a whole percentage and as the sprite
	/// fill.
	/// </summary>
	private float currentExp;
	
	public void SetGainExp(int gainExp)
	{
		dateResultGainExpLabel.text = gainExp.ToString();
	}
	
	public void SetExp(int level, float exp)
	{
		this.currentLevel = level;
		this.currentExp = exp;
		
		this.levelLabel.text = "Lv." + level.ToString();
		this.expLabel.text = ((int)(exp * 100)).ToString() + "%";
		this.expSprite.fillAmount = exp;
	}
	
	public void SetExpWithAnimation(float duration, int level, float exp)
	{
		StartCoroutine(this.BarAnimation(duration, this.currentLevel, this.currentExp, level, exp));
	}
	
	private IEnumerator BarAnimation(float duration, int startLevel, float startExp, int endLevel, float endExp)
	{
		float startTime = Time.time;
		// Level and fraction are joined into one number so the lerp can cross levels: level 2 at
		// 0.5 to level 3 at 0.2 runs from 1.5 to 2.2, and 1.85 shows as level 2 at 85%.
		float startTotalExp = (startLevel - 1) * 1f + startExp;
		float endTotalExp = (endLevel - 1) * 1f + endExp;
		
		while ((Time.time - startTime) <= duration)
		{
			float currentTotalExp = Mathf.Lerp(startTotalExp, endTotalExp, (Time.time - startTime) / duration);
			int level = Mathf.FloorToInt(currentTotalExp) + 1;
			float exp = currentTotalExp - (level - 1);
			
			SetExp(level, exp);
			
			yield return null;
		}
		
		// The last frame of the loop can stop short of the target, so this call lands exactly on
		// it.
		SetExp(endLevel, endExp);
	}
}
