/// <summary>
/// Holds an item record whose five fields, Quantity included, are all strings, so a quantity of 3
/// is passed as "3". The Builder sets each field and returns itself for chaining.
/// </summary>
public sealed class HspItemInfo : PBMessage<HspItemInfo, HspItemInfo.Builder>
{
	[PBField(1)] public string ItemId => Get<string>();
	[PBField(2)] public string ItemSequence => Get<string>();
	[PBField(3)] public string Quantity => Get<string>();
	[PBField(4)] public string StoreId => Get<string>();
	[PBField(5)] public string SentMemberNo => Get<string>();

	public sealed class Builder : PBBuilder<HspItemInfo, Builder>
	{
		public Builder SetItemId(string v) => Set(v);
		public Builder SetItemSequence(string v) => Set(v);
		public Builder SetQuantity(string v) => Set(v);
		public Builder SetStoreId(string v) => Set(v);
		public Builder SetSentMemberNo(string v) => Set(v);
	}
}
