using System;

/// <summary>
/// Picks how many of a stacked gift to give a girl: the stack count picker, for a gift.
/// </summary>
public class StackGiftPopup : StackSellPopup
{
	private int girlID;

	public void SetData(int _girlID, ItemInfo itemInfo, Action<int> _callBack)
	{
		girlID = _girlID;
		SetData(itemInfo, _callBack);
		titleLabel.text = GameData.Instance.GetContentText(sItem.Name) + GameData.Instance.GetGameText("would_you_wanna_give");
	}

	public int GetGirlID()
	{
		return girlID;
	}
}
