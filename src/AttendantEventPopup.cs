using UnityEngine;

/// <summary>
/// Daily attendance reward: one slot per day of the event, the days already attended checked and
/// today's reward named.
/// </summary>
public class AttendantEventPopup : Popup
{
	/// <summary>
	/// Returning players get their own event text.
	/// </summary>
	public enum UserType
	{
		NEW_USER,
		OLD_USER,
	}

	[SerializeField] private GameObject newUserTitle;
	[SerializeField] private GameObject oldUserTitle;
	[SerializeField] private UILabel dayCountLabel;
	[SerializeField] private UILabel rewardLabel;
	[SerializeField] private UILabel[] dayLabels;
	[SerializeField] private UISprite[] checkSprites;

	private UserType userType;

	public void SetData(UserType _userType)
	{
		userType = _userType;
		DayGifts dayGifts = GameData.Instance.daygift;

		// A returning player's event is the comeback event, with its own title.
		newUserTitle.SetActive(userType == UserType.NEW_USER);
		oldUserTitle.SetActive(userType == UserType.OLD_USER);
		dayCountLabel.text = dayGifts.DayCount.ToString();

		// Slot i is day i+1; days up to the count are attended.
		for (int i = 0; i < dayLabels.Length; i++)
		{
			dayLabels[i].text = (i + 1).ToString();
			if (i < checkSprites.Length)
				checkSprites[i].enabled = i < dayGifts.DayCount;
		}

		// The gift list holds today's reward.
		rewardLabel.text = string.Empty;
		if (dayGifts.ItemInfoCount > 0)
		{
			ItemInfo item = dayGifts.ItemInfoList[0];
			S_Item sItem = GameData.Instance.GetItemType(item.Itemtype);
			if (sItem != null)
				rewardLabel.text = GameData.Instance.GetContentText(sItem.Name) + " x" + Mathf.Max(1, item.StackNum);
		}
	}

	private void OnClickOk()
	{
		Close(false);
	}
}
