/*
 * Answer with the same three fields as MsgMasteryExpandAns, CarInfo, UserInfo and an ItemInfo
 * list, under the same field numbers.
 */
using System.Collections.Generic;

public sealed class MsgMasteryUpAns : PBMessage<MsgMasteryUpAns, MsgMasteryUpAns.Builder>
{
	[PBField(1)] public CarInfo CarInfo => Get<CarInfo>();
	public bool HasCarInfo => Has();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(3)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgMasteryUpAns, Builder>
	{
	}
}
