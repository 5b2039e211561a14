/*
 * Answers a date proposal with an int Result and the optional user, girl and script state it
 * changed. It also carries a repeated item list that exposes only a Count.
 */
using System.Collections.Generic;

public sealed class MsgDateProposeAns : PBMessage<MsgDateProposeAns, MsgDateProposeAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();
	[PBField(3)] public int Result => Get<int>();
	[PBField(4)] public ScriptSet Script => Get<ScriptSet>();
	public bool HasScript => Has();
	[PBField(5)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgDateProposeAns, Builder>
	{
	}
}
