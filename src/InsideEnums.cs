/// <summary>
/// Numbers the girl and store screens share: a girl's passenger attribute type, the mood that
/// counts as good, the highest passenger bonus level, and the store tabs of cash and coin items.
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
		COIN = 5,
		CASH = 6,
	}
}
