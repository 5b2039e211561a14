public enum EnumCost
{
	CASH = 0,
	COIN = 1,
	CORE = 2,
	// The price of a decal in cash
	CREDIT = CASH,
	Gold = 4,
	IAP = 5,
	MILEAGE = 6,
	REALMONEY = 7,
	REAL_MONEY = 8,
	SOCIALPOINT = 9,
	SOCIAL_POINT = 10,
	eCost_FUEL = 11,
}
