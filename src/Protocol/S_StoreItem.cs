/// <summary>
/// Read-only catalogue row for one item on sale: texts, images, item type and amount, several price
/// columns of different widths, and slot requirements. Fields with a matching Has property can be
/// tested for presence. Fields without one, such as ItemType, Amount, Name and Store, have no such
/// test here. The Builder declares no setters, so instances are only read.
/// </summary>
public sealed class S_StoreItem : PBMessage<S_StoreItem, S_StoreItem.Builder>
{
	[PBField(1)] public string DescA => Get<string>();
	public bool HasDescA => Has();
	[PBField(2)] public string DescB => Get<string>();
	public bool HasDescB => Has();
	[PBField(3)] public int ItemType => Get<int>();
	[PBField(4)] public int Amount => Get<int>();
	[PBField(5)] public string ShopImage => Get<string>();
	[PBField(6)] public int PriceCash => Get<int>();
	public bool HasPriceCash => Has();
	[PBField(7)] public int BannerType => Get<int>();
	[PBField(8)] public int ItemGroupId => Get<int>();
	public bool HasItemGroupId => Has();
	[PBField(9)] public int Id => Get<int>();
	[PBField(10)] public int DiscountRate => Get<int>();
	public bool HasDiscountRate => Has();
	/// <summary>
	/// The real-money price comes twice, as a double here and as an int in field 12, and each has
	/// its own presence test.
	/// </summary>
	[PBField(11)] public double PriceRealMoney => Get<double>();
	public bool HasPriceRealMoney => Has();
	[PBField(12)] public int PriceRealMoneyInt => Get<int>();
	public bool HasPriceRealMoneyInt => Has();
	[PBField(13)] public int ItemSlotNeed => Get<int>();
	public bool HasItemSlotNeed => Has();
	[PBField(14)] public string AosProductId => Get<string>();
	public bool HasAosProductId => Has();
	[PBField(15)] public string Name => Get<string>();
	[PBField(16)] public int SalePrice => Get<int>();
	public bool HasSalePrice => Has();
	[PBField(17)] public int ShopRelease => Get<int>();
	[PBField(18)] public string ShopUrlImage => Get<string>();
	public bool HasShopUrlImage => Has();
	[PBField(19)] public int ItemType2 => Get<int>();
	/// <summary>
	/// The coin and social-point prices are long, unlike the int PriceCash, so they can hold values
	/// beyond int range.
	/// </summary>
	[PBField(20)] public long PriceCoin => Get<long>();
	public bool HasPriceCoin => Has();
	[PBField(21)] public long PriceSocialPoint => Get<long>();
	public bool HasPriceSocialPoint => Has();
	[PBField(22)] public int GachaId => Get<int>();
	public bool HasGachaId => Has();
	[PBField(23)] public string DescURL => Get<string>();
	public bool HasDescURL => Has();
	[PBField(24)] public string Desc => Get<string>();
	/// <summary>
	/// Slot needs are kept per kind, with items in field 13 and cars and parts here, and each one
	/// is optional on its own.
	/// </summary>
	[PBField(25)] public int CarSlotNeed => Get<int>();
	public bool HasCarSlotNeed => Has();
	[PBField(26)] public int PartSlotNeed => Get<int>();
	public bool HasPartSlotNeed => Has();
	[PBField(27)] public int Store => Get<int>();

	public sealed class Builder : PBBuilder<S_StoreItem, Builder>
	{
	}
}
