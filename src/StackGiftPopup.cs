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
	}

	public int GetGirlID()
	{
		return girlID;
	}
}
