/// <summary>
/// Holds a price made of Cash as a long, an Item, Coin and Core. The Builder can set only Cash and
/// Item, taking Item either built or as a builder that it builds at call time.
/// </summary>
public sealed class Cost : PBMessage<Cost, Cost.Builder>
{
	[PBField(1)] public long Cash => Get<long>();
	public bool HasCash => Has();
	[PBField(2)] public ItemInfo Item => Get<ItemInfo>();
	[PBField(3)] public int Coin => Get<int>();
	public bool HasCoin => Has();
	[PBField(4)] public int Core => Get<int>();
	public bool HasCore => Has();

	public sealed class Builder : PBBuilder<Cost, Builder>
	{
		public Builder SetCash(long v) => Set(v);
		public Builder SetItem(ItemInfo v) => Set(v);
		public Builder SetItem(ItemInfo.Builder v) => Set(v.Build());
	}
}
