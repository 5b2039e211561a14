/// <summary>
/// Store tabs by index: items for coins, cash, and engine tuning cores.
/// </summary>
public static class Define
{
	public enum STORETABTYPE
	{
		ENGINETUNING = 4,
		ITEM = 5,
		CASH = 6,
	}
}

/// <summary>
/// Lengths of time in seconds.
/// </summary>
public static class DEFINE
{
	public const int ONE_HOURS_SECONDS = 60 * 60;
	public const int ONE_DAYS_SECONDS = 24 * ONE_HOURS_SECONDS;
}
