/*
 * Answer with an int Result, the CarInfo, user info and an ItemInfo list; only UserInfo has a Has
 * flag and the list has no count helper.
 */
using System.Collections.Generic;

public sealed class MsgScrapCarAns : PBMessage<MsgScrapCarAns, MsgScrapCarAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public CarInfo CarInfo => Get<CarInfo>();
	[PBField(3)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(4)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();

	public sealed class Builder : PBBuilder<MsgScrapCarAns, Builder>
	{
	}
}
