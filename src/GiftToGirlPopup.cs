/*
 * Shows the result of giving a present: its localized name and icon, a count suffix when several
 * were given, and a heart gauge animating from the old familiarity to the new one. Closing only
 * sets a flag, which other code reads through GetIsCloseButtonClicked.
 */
using UnityEngine;

public class GiftToGirlPopup : Popup
{
	[SerializeField]
	private UILabel giftNameLabel;
	[SerializeField]
	private UISprite giftSprite;
	[SerializeField]
	private HeartGauge heartGauge;

	private bool isCloseButtonClicked = false;

	public bool GetIsCloseButtonClicked()
	{
		return isCloseButtonClicked;
	}

	public void SetPopup(int girlID, int presentID, int presentCount, int startFamiliarity, int endFamiliarity)
	{
		useDamping = false;

		// Reset on every SetPopup so that a reused popup does not report an earlier close.
		isCloseButtonClicked = false;

		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
		
		string presentName = string.Empty;

		switch(presentID)
		{
		case 1:
			presentName = GameData.Instance.GetContentText(sGirlInfo.PresentName1);
			giftSprite.spriteName = sGirlInfo.PresentIcon1;
			break;
			
		case 2:
			presentName = GameData.Instance.GetContentText(sGirlInfo.PresentName2);
			giftSprite.spriteName = sGirlInfo.PresentIcon2;
			break;
			
		case 3:
			presentName = GameData.Instance.GetContentText(sGirlInfo.PresentName3);
			giftSprite.spriteName = sGirlInfo.PresentIcon3;
			break;
			
		case 4:
			presentName = GameData.Instance.GetContentText(sGirlInfo.PresentName4);
			giftSprite.spriteName = sGirlInfo.PresentIcon4;
			break;
			
		case 5:
			presentName = GameData.Instance.GetContentText(sGirlInfo.PresentName5);
			giftSprite.spriteName = sGirlInfo.PresentIcon5;
			break;
			
		// Any ID outside 1 to 5 leaves presentName empty, so the label ends up blank next to the
		// fallback sprite.
		default:
			this.giftNameLabel.text = string.Empty;
			giftSprite.spriteName = "boxIcon_3";
			break;
		}

		if(presentCount <= 1)
		{
			giftNameLabel.text = presentName;
		}
		else
		{
			// The format receives one less than the count; for example, presentCount 3 passes "2"
			// along with the name.
			giftNameLabel.text = string.Format(GameData.Instance.GetGameText("multi_present_result"), presentName, (presentCount - 1).ToString());
		}

		heartGauge.SetFamiliarityWithAnimation(1.0f, girlID, startFamiliarity, endFamiliarity);
	}

	/// <summary>
	/// The back button is handled the same way as pressing close.
	/// </summary>
	public override void OnClickBackButton()
	{
		OnClickClose();
	}

	private void OnClickClose()
	{
		isCloseButtonClicked = true;
	}
}
