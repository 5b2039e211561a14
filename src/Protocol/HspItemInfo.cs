public sealed class HspItemInfo : PBMessage<HspItemInfo, HspItemInfo.Builder>
{
	[PBField(1)] public int ItemId => Get<int>();
	[PBField(2)] public int ItemSequence => Get<int>();
	[PBField(3)] public int Quantity => Get<int>();
	[PBField(4)] public int StoreId => Get<int>();
	[PBField(5)] public int SentMemberNo => Get<int>();

	public sealed class Builder : PBBuilder<HspItemInfo, Builder>
	{
		public Builder SetItemId(int v) => Set(v);
		public Builder SetItemSequence(int v) => Set(v);
		public Builder SetQuantity(int v) => Set(v);
		public Builder SetStoreId(int v) => Set(v);
		public Builder SetSentMemberNo(int v) => Set(v);
	}
}
