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

		/// <summary>
		/// The slots as the readers take them: the girl test scene lists 1-4 and 9 as dresses and the
		/// rest as accessories; CommonFunction reads 1 as the basic dress, 2 the job dress, 3 the date
		/// dress. The special dress (the race suit) is 9 under each name the girl windows use, the
		/// accessories 5-8 for UIGirl and the fitting room alike.
		/// </summary>
		public enum GIRLITEM_SLOT
		{
			SPECIAL = 9,
			SPECIALDRESSSLOT = 9,
			PERSONALITY = 9,
			GIRLITEM_SLOT_DATE = 3,
			GIRLITEM_SLOT_1 = 5,
			GIRLITEM_SLOT_2 = 6,
			GIRLITEM_SLOT_3 = 7,
			GIRLITEM_SLOT_4 = 8,
			COSTUME = 9,
			SPECIALDRESS = 9,
			SET = 2,
			DRESS = 4,
			SPECIAL_DRESS = 9,
			ACCESSORY1 = 5,
			ACCESSORY2 = 6,
			ACCESSORY3 = 7,
			ACCESSORY4 = 8,
			LACE = 3,
		}
	}

	public sealed class Builder : PBBuilder<S_GirlItemInfo, Builder>
	{
	}
}
