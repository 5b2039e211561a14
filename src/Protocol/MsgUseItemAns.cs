/*
 * Reply to using an item. It holds an int Result and five optional parts, each with a Has check:
 * GirlInfo, UserInfo, RewardInfo, Rating and GirlMemorySet. It also holds the RequestedItem and
 * three lists, of items, girl items and cars, in fields 8 to 10. The builder declares no setters.
 */
using System.Collections.Generic;

public sealed class MsgUseItemAns : PBMessage<MsgUseItemAns, MsgUseItemAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();
	[PBField(3)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(4)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(5)] public int Rating => Get<int>();
	public bool HasRating => Has();
	[PBField(6)] public GirlMemorySet GirlMemorySet => Get<GirlMemorySet>();
	public bool HasGirlMemorySet => Has();
	[PBField(7)] public ItemInfo RequestedItem => Get<ItemInfo>();
	[PBField(8)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	/// <summary>
	/// Each count reads its list directly; none of the three lists has an indexed getter.
	/// </summary>
	public int ItemInfoCount => ItemInfoList.Count;
	[PBField(9)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	public int GirlItemInfoCount => GirlItemInfoList.Count;
	[PBField(10)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;

	public sealed class Builder : PBBuilder<MsgUseItemAns, Builder>
	{
	}
}
