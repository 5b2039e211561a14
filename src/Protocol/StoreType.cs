/// <summary>
/// Its two sets of names share values: OWNED equals Part, for example, and CASH equals Goods2.
/// </summary>
public enum StoreType
{
	NONE = 0,
	Part = 1,
	Coin = 2,
	RealCash = 3,
	GameCash = 4,
	Goods = 5,
	Goods2 = 6,
	OWNED = 1,
	OWNED_DECAL = 2,
	OWNED_NUMBER = 3,
	BANNER = 4,
	GOLD = 5,
	CASH = 6,
}
