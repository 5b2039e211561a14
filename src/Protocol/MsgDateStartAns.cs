/*
 * Answers a date start with user info, an int Result, the date place, a start option and a
 * repeated item list with a Count. Only DatePlace has a Has check.
 */
using System.Collections.Generic;

public sealed class MsgDateStartAns : PBMessage<MsgDateStartAns, MsgDateStartAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	[PBField(2)] public int Result => Get<int>();
	[PBField(3)] public int DatePlace => Get<int>();
	public bool HasDatePlace => Has();
	[PBField(4)] public int StartOption => Get<int>();
	[PBField(5)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgDateStartAns, Builder>
	{
	}
}
