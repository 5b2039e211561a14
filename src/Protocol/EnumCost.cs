public enum EnumCost
{
	CASH = 0,
	COIN = 1,
	CORE = 2,
	// The price of a decal in cash
	CREDIT = CASH,
	Gold = 4,
	IAP = 5,
	// The coin that takes a part off a car (the parts screen pays and checks it as coin)
	MILEAGE = COIN,
	REALMONEY = IAP,
	REAL_MONEY = IAP,
	SOCIALPOINT = 9,
	SOCIAL_POINT = SOCIALPOINT,
	eCost_FUEL = 11,
}
