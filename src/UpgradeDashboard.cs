/*
 * Animates upgrade-screen readouts over time: a circular gauge with a rotating border marker, a
 * counting number label and a level label. Each public Start method launches its own coroutine on
 * this component. UpdateReady stops all of them at once, so a caller can cancel running animations
 * before starting new ones.
 */
using UnityEngine;
using System.Collections;

public class UpgradeDashboard : MonoBehaviour 
{
	public void UpdateReady()
	{
		StopAllCoroutines();
	}

	public void StartUpdateCircularGuageSprite(UISprite sprite, GameObject borderPivot, UISprite borderSprite, float to, float duration, float delay, Vector2 fillAmountRange, Vector2 angleRange, bool bInit)
	{
		StartCoroutine(IUpdateCircularGuageSprite(sprite, borderPivot, borderSprite, to, duration, delay, fillAmountRange, angleRange, bInit));
	}

	private IEnumerator IUpdateCircularGuageSprite(UISprite sprite, GameObject borderPivot, UISprite borderSprite, float to, float duration, float delay, Vector2 fillAmountRange, Vector2 angleRange, bool bInit)
	{
		if(0f < delay)
		{
			yield return new WaitForSeconds(delay);
		}

		// The gauge moves only within fillAmountRange, and to is a 0–1 fraction of that span; with
		// range (0.1, 0.9) and to 0.5, end is 0.5. The border angle follows the same fraction
		// across angleRange.
		float amountSize = fillAmountRange.y - fillAmountRange.x;
		float angleSize = angleRange.y - angleRange.x;

		float amountRatio = 0f;
		float angle = 0f;

		// Without bInit the gauge continues from its current fill, clamped into the range.
		float start = (bInit == true ? fillAmountRange.x : Mathf.Clamp(sprite.fillAmount, fillAmountRange.x, fillAmountRange.y));
		float end = Mathf.Lerp(fillAmountRange.x, fillAmountRange.y, to);

		sprite.fillAmount = start;
		sprite.enabled = true;

		borderPivot.SetActive(true);
		borderSprite.enabled = true;

		if(start != end)
		{
			float curTime = 0f;
			while(curTime < duration)
			{
				// Sin(PI/2) is 1, so t rises linearly from 0 toward 1.
				float t = Mathf.Sin(Mathf.PI * 0.5f) * (curTime / duration);
				sprite.fillAmount = Mathf.Lerp(start, end, t);

				amountRatio = (sprite.fillAmount - fillAmountRange.x) / amountSize;
				angle = angleRange.x + angleSize * amountRatio;
				borderPivot.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
				// The border fill grows to 0.15 by a quarter of the range and stays there; a ratio
				// of 0.1 gives 0.4 × 0.15 = 0.06.
				borderSprite.fillAmount = Mathf.Min(1f, amountRatio / 0.25f) * 0.15f;

				curTime += Time.smoothDeltaTime;
				yield return null;
			}

			sprite.fillAmount = end;
		}

		// Repeated outside the loop so the marker matches the final fill even when start equals
		// end and nothing animated.
		amountRatio = (sprite.fillAmount - fillAmountRange.x) / amountSize;
		angle = angleRange.x + angleSize * amountRatio;
		borderPivot.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		borderSprite.fillAmount = Mathf.Min(1f, amountRatio / 0.25f) * 0.15f;
	}

	public void StartUpdatePerformanceLabel(UILabel label, int to, float duration, float delay, bool bInit)
	{
		StartCoroutine(IUpdatePerformanceLabel(label, to, duration, delay, bInit));
	}

	private IEnumerator IUpdatePerformanceLabel(UILabel label, int to, float duration, float delay, bool bInit)
	{
		yield return new WaitForSeconds(delay);

		label.enabled = true;

		// Without bInit the count starts from the number currently shown in the label.
		int start = (bInit == true ? 0 : int.Parse(label.text));
		int end = to;

		label.text = start.ToString();

		float curTime = 0f;
		while(curTime < duration)
		{
			// Taking the sine of the time fraction times PI/2 makes the count slow down toward the
			// end.
			label.text = ((int)Mathf.Lerp(start, end, Mathf.Sin(Mathf.PI * 0.5f * (curTime / duration)))).ToString();

			curTime += Time.smoothDeltaTime;
			yield return null;
		}

		label.text = end.ToString();
	}

	public void StartUpdateLevelLabel(UILabel label, int to, float duration)
	{
		StartCoroutine(IUpdateLevelLabel(label, to, duration));
	}

	private IEnumerator IUpdateLevelLabel(UILabel label, int to, float duration)
	{
		label.enabled = true;


		int maxUpgradeLevel = (int)GameData.Instance.GetVConst("maxUpgradeLevel", 0, 0.0);

		float curTime = 0f;
		while(curTime < duration)
		{
			int level = (int)(Mathf.Lerp(1f, to, Mathf.Sin(Mathf.PI * 0.5f) * (curTime / duration)));
			// The bracketed hex codes are NGUI colour tags; the limit reads MAX once the level
			// reaches maxUpgradeLevel.
			label.text = "[8CFFFF]Lv " + level + "[7E7E7E]/" + (level < maxUpgradeLevel ? maxUpgradeLevel.ToString() : "MAX");
				
			curTime += Time.smoothDeltaTime;
			yield return null;
		}

		label.text = "[8CFFFF]Lv " + to + "[7E7E7E]/" + (to < maxUpgradeLevel ? maxUpgradeLevel.ToString() : "MAX");
	}
}
