/*
 * Drives one checkpoint marker: a text label, a white ring and a pass flag, each shown or hidden
 * together with its TweenScale.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
	#region Member Vars
	
	public UILabel checkPointLabel;
	
	public UISprite whiteRingSprite;
	public UISprite passFlagSprite;
	
	#endregion
	
	#region Member Functions
	
	/// <summary>
	/// Resets the marker for reuse by setting the label and hiding both the ring and the flag.
	/// </summary>
	public void SetCheckPoint(string checkPointLabelText)
	{
		checkPointLabel.text = checkPointLabelText;
		ShowWhiteRingSprite(false);
		ShowPassFlag(false, false);
	}
	
	public void ShowWhiteRingSprite(bool isShow)
	{
		if (isShow)
		{
			whiteRingSprite.gameObject.SetActive(true);
			whiteRingSprite.GetComponent<TweenScale>().Play();
		}
		else
		{
			whiteRingSprite.GetComponent<TweenScale>().enabled = false;
			whiteRingSprite.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Unlike the ring, the flag is hidden by disabling only its sprite, not its GameObject. Its
	/// scale tween plays only when useAnimation is true.
	/// </summary>
	public void ShowPassFlag(bool isShow, bool useAnimation)
	{
		if (isShow)
		{
			passFlagSprite.enabled = true;
			if (useAnimation)
				passFlagSprite.GetComponent<TweenScale>().Play();
		}
		else
		{
			passFlagSprite.GetComponent<TweenScale>().enabled = false;
			passFlagSprite.enabled = false;
		}
	}
	
	#endregion
}
