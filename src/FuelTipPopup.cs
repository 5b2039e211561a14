/*
 * Shows a fuel tip popup with a "don't show again" check box whose state is stored in PlayerPrefs
 * as 1 when checked and 0 when unchecked.
 */
using UnityEngine;

public class FuelTipPopup : Popup
{
	[SerializeField]
	UISprite checkSprite;

	public void SetPopup()
	{
		// A missing key reads as 0, so the box starts unchecked.
		checkSprite.enabled = (PlayerPrefs.GetInt("FuelTipPopupNotShowCheck") == 0) ? false : true;

		// Each child is looked up by name and skipped if it is missing, so the popup still opens
		// without these sprites.
		Transform content = transform.FindChild("ContentsObject");
		if(content != null)
		{
			Transform Car1 = content.FindChild("Car1Sprite");
			if(Car1 != null)
			{
				UISprite car1Sprite = Car1.gameObject.GetComponent<UISprite>();
				if(car1Sprite != null)
				{
					car1Sprite.spriteName = "tipfuela_car2";
				}
			}

			Transform Car2 = content.FindChild("Car2Sprite");
			if(Car2 != null)
			{
				UISprite car2Sprite = Car2.gameObject.GetComponent<UISprite>();
				if(car2Sprite != null)
				{
					car2Sprite.spriteName = "tipfuela_car1";
				}
			}
		}
	}
	
	void OnClickClose()
	{
		Close(true);
	}

	void OnClickCheck()
	{
		checkSprite.enabled = !checkSprite.enabled;
		int onoff = (checkSprite.enabled) ? 1 : 0;
		PlayerPrefs.SetInt("FuelTipPopupNotShowCheck", onoff);
	}
}
