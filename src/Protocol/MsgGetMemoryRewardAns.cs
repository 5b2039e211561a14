/*
 * Answer message returning a MyMemorySet, user info and two item lists, one of ItemInfo and one of
 * GirlItemInfo; its builder has no setters.
 */
using System.Collections.Generic;

public sealed class MsgGetMemoryRewardAns : PBMessage<MsgGetMemoryRewardAns, MsgGetMemoryRewardAns.Builder>
{
	[PBField(1)] public MyMemorySet MyMemorySet => Get<MyMemorySet>();
	public bool HasMyMemorySet => Has();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(3)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	/// <summary>
	/// Girl items arrive in their own field 4 list, separate from the ItemInfo list in field 3.
	/// </summary>
	[PBField(4)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	public int GirlItemInfoCount => GirlItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgGetMemoryRewardAns, Builder>
	{
	}
}
