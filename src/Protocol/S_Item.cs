/// <summary>
/// Defines one item in static data: name, resources, category, coin and cash use values, sell
/// price, icon, description, Param and Id. Resources, UseCoin, UseCash and SellPrice have Has
/// companions. Category is a plain int. Types.ITEM_CATEGORY names its 18 values from 0 to 17, and a
/// cast is needed to compare them with Category. The ItemIndex enum sits directly in the class
/// rather than in Types, and no accessor here reads it.
/// </summary>
public sealed class S_Item : PBMessage<S_Item, S_Item.Builder>
{
	[PBField(1)] public string Name => Get<string>();
	[PBField(2)] public string Resources => Get<string>();
	public bool HasResources => Has();
	[PBField(3)] public int Category => Get<int>();
	[PBField(4)] public int UseCoin => Get<int>();
	public bool HasUseCoin => Has();
	[PBField(5)] public int UseCash => Get<int>();
	public bool HasUseCash => Has();
	[PBField(6)] public int SellPrice => Get<int>();
	public bool HasSellPrice => Has();
	[PBField(7)] public string ItemIcon => Get<string>();
	[PBField(8)] public string Description => Get<string>();
	[PBField(9)] public int Param => Get<int>();
	[PBField(10)] public int Id => Get<int>();

	public enum ItemIndex
	{
		MAX_GIRLS = 0,
		MAX_STAMINA = 1,
		NEWS_DEFENSE_COUPON = 2,
	}

	public static class Types
	{
		public enum ITEM_CATEGORY
		{
			IC_GIFT_GIRL_UPGRADE = 0,
			IC_GIRL_ITEM_EXPANSION = 1,
			IC_GIRL_ITEM = 2,
			IC_GIRL_ITEM_EVENT = 3,
			IC_USE_ITEM = 4,
			IC_GIFT_NORMAL = 5,
			IC_BATTLE_ENTER = 6,
			IC_PARTS = 7,
			IC_PARTS_PERMANENT = 8,
			IC_CAR_PERMANENT = 9,
			IC_PAINTING_AREA_EXTEND = 10,
			IC_PAINTING_PART_EXTEND = 11,
			IC_DECAL_AREA_EXTEND = 12,
			IC_GACHA = 13,
			IC_GIRL_ITEM_DATA = 14,
			IC_GIFT_GIRL_TOTAL = 15,
			EVENT_BATTLE_ENTER = 16,
			EVENT_RACE_ENTER = 17,
		}
	}

	public sealed class Builder : PBBuilder<S_Item, Builder>
	{
	}
}
