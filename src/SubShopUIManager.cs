/// <summary>
/// The store's tab categories by tab index.
/// </summary>
public static class SubShopUIManager
{
	public enum CategoryType
	{
		CASH_CATEGORY = 6,
	}
}
