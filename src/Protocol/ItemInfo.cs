/// <summary>
/// Holds an item record with 15 numbered fields: type, a long id, stack count, position, equip car
/// and index, category, a min and max grade, a delta, CarAttributes, level, exp, an optional
/// RewardTypeInfo and the previous level. Items, Cost, CarInfo, DayGifts and others carry it. The
/// Builder sets every field except the grade range and RewardTypeInfo, and Attributes also accepts
/// a builder that is built at call time.
/// </summary>
public sealed class ItemInfo : PBMessage<ItemInfo, ItemInfo.Builder>
{
	[PBField(1)] public int Itemtype => Get<int>();
	[PBField(2)] public long Itemid => Get<long>();
	public bool HasItemid => Has();
	[PBField(3)] public int StackNum => Get<int>();
	public bool HasStackNum => Has();
	[PBField(4)] public int Pos => Get<int>();
	[PBField(5)] public int Equipcarid => Get<int>();
	[PBField(6)] public int Equipindex => Get<int>();
	[PBField(7)] public int Category => Get<int>();
	public bool HasCategory => Has();
	[PBField(8)] public int MinGrade => Get<int>();
	[PBField(9)] public int MaxGrade => Get<int>();
	[PBField(10)] public int DeltaNum => Get<int>();
	public bool HasDeltaNum => Has();
	[PBField(11)] public CarAttributes Attributes => Get<CarAttributes>();
	[PBField(12)] public int ItemLevel => Get<int>();
	[PBField(13)] public int ItemExp => Get<int>();
	[PBField(14)] public RewardTypeInfo RewardTypeInfo => Get<RewardTypeInfo>();
	public bool HasRewardTypeInfo => Has();
	[PBField(15)] public int PrevItemLevel => Get<int>();
	public bool HasAttributes => Has();

	public static class Types
	{
		/// <summary>
		/// The only named value is ITEM_NONE at 0. Itemtype itself is a plain int, so any other
		/// number passes through without a matching member.
		/// </summary>
		public enum ItemType
		{
			ITEM_NONE = 0,
		}
	}

	public sealed class Builder : PBBuilder<ItemInfo, Builder>
	{
		public Builder SetItemtype(int v) => Set(v);
		public Builder SetItemid(long v) => Set(v);
		public Builder SetStackNum(int v) => Set(v);
		public Builder SetPos(int v) => Set(v);
		public Builder SetEquipcarid(int v) => Set(v);
		public Builder SetEquipindex(int v) => Set(v);
		public Builder SetCategory(int v) => Set(v);
		public Builder SetDeltaNum(int v) => Set(v);
		public Builder SetAttributes(CarAttributes v) => Set(v);
		public Builder SetAttributes(CarAttributes.Builder v) => Set(v.Build());
		public Builder SetItemLevel(int v) => Set(v);
		public Builder SetItemExp(int v) => Set(v);
		public Builder SetPrevItemLevel(int v) => Set(v);
	}
}
