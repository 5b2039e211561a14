/// <summary>
/// Store tabs the main screen opens: the first tab, and the money (cash) tab.
/// </summary>
public static class ConstValue
{
	public enum StorePopupType
	{
		BASE = 1,
		MONEY = 6,
	}
}
