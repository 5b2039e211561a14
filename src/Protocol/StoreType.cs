public enum StoreType
{
	NONE = 0,
	BANNER = 1,
	CASH = 2,
	Coin = 3,
	GOLD = 4,
	GameCash = 5,
	Goods = 6,
	Goods2 = 7,
	OWNED = 8,
	OWNED_DECAL = 9,
	OWNED_NUMBER = 10,
	Part = 11,
	RealCash = 12,
}
