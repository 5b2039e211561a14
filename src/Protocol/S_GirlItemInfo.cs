public sealed class S_GirlItemInfo : PBMessage<S_GirlItemInfo, S_GirlItemInfo.Builder>
{
	[PBField(1)] public string Name => Get<string>();
	[PBField(2)] public int GirlId => Get<int>();
	[PBField(3)] public int Id => Get<int>();
	[PBField(4)] public string Icon => Get<string>();
	[PBField(5)] public int Slot => Get<int>();
	[PBField(6)] public int Group => Get<int>();
	public bool HasGroup => Has();
	[PBField(7)] public int Category => Get<int>();
	[PBField(8)] public int Resource => Get<int>();
	[PBField(9)] public int SellPrice => Get<int>();
	[PBField(10)] public long Sort => Get<long>();
	[PBField(11)] public string Desc => Get<string>();

	public static class Types
	{
		public enum GIRLITEM_CATEGORY
		{
			GIRLITEM_CATEGORY_DRESS = 0,
			GIRLITEM_CATEGORY_ACCESSORY = 1,
		}

		public enum GIRLITEM_SLOT
		{
			SPECIAL = 0,
			SPECIALDRESSSLOT = 1,
			PERSONALITY = 2,
			GIRLITEM_SLOT_DATE = 3,
			GIRLITEM_SLOT_1 = 4,
			GIRLITEM_SLOT_2 = 5,
			GIRLITEM_SLOT_3 = 6,
			GIRLITEM_SLOT_4 = 7,
			COSTUME = 8,
			SPECIALDRESS = 9,
			SET = 10,
			DRESS = 11,
			SPECIAL_DRESS = 12,
			ACCESSORY1 = 13,
			ACCESSORY2 = 14,
			ACCESSORY3 = 15,
			ACCESSORY4 = 16,
			LACE = 17,
		}
	}

	public sealed class Builder : PBBuilder<S_GirlItemInfo, Builder>
	{
	}
}
