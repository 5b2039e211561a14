public enum EnumCost
{
	CASH = 0,
	COIN = 1,
	CORE = 2,
	CREDIT = 3,
	Gold = 4,
	IAP = 5,
	MILEAGE = 6,
	REALMONEY = IAP,
	REAL_MONEY = IAP,
	SOCIALPOINT = 9,
	SOCIAL_POINT = SOCIALPOINT,
	eCost_FUEL = 11,
}
