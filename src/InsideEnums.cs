/// <summary>
/// Numbers the girl and store screens share: a girl's passenger attribute type, the mood that
/// counts as good, the highest passenger bonus level, and the item types of the store's coin packs
/// (the credit item, which GameData.GetStoreMapCashCount also reads) and cash packs (also the cash tab).
/// </summary>
public static class InsideEnums
{
	public enum GirlAttribute
	{
		OIL = 1,
		COIN = 2,
	}

	public enum GirlEmotion
	{
		GOOD = EnumEmotion.HAPPY,
	}

	public enum GirlPassengerBonus
	{
		EVENT_AUTOMATIC = 5,
	}

	public enum ITEM_CATEGORY
	{
		COIN = 61001,
		CASH = 6,
	}
}
