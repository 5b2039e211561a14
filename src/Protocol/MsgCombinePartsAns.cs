/*
 * Answers a parts combine with the consumed items, the upgraded item, an int Result, and the user,
 * car and property state after the combine. ConsumedCount and GetConsumed(i) read the consumed
 * list, so i must be from 0 to ConsumedCount-1.
 */
using System.Collections.Generic;

public sealed class MsgCombinePartsAns : PBMessage<MsgCombinePartsAns, MsgCombinePartsAns.Builder>
{
	[PBField(1)] public IList<ItemInfo> ConsumedList => Get<IList<ItemInfo>>();
	public int ConsumedCount => ConsumedList.Count;
	public ItemInfo GetConsumed(int i) => ConsumedList[i];
	[PBField(2)] public ItemInfo Upgraded => Get<ItemInfo>();
	public bool HasUpgraded => Has();
	[PBField(3)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(4)] public CarInfo CarInfo => Get<CarInfo>();
	public bool HasCarInfo => Has();
	[PBField(5)] public CharPropertySet PropertySet => Get<CharPropertySet>();
	public bool HasPropertySet => Has();
	[PBField(6)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgCombinePartsAns, Builder>
	{
		/// <summary>
		/// The Builder can set only Upgraded and Result. Upgraded accepts a built ItemInfo or a
		/// builder that it builds first.
		/// </summary>
		public Builder SetUpgraded(ItemInfo v) => Set(v);
		public Builder SetUpgraded(ItemInfo.Builder v) => Set(v.Build());
		public Builder SetResult(int v) => Set(v);
	}
}
