/*
 * Answer with optional UserInfo and SelectGirl fields, a GGraph in field 2 that has no Has check,
 * and a repeated GirlItemInfo list in field 4 with a count helper.
 */
using System.Collections.Generic;

public sealed class MsgFirstSelectAns : PBMessage<MsgFirstSelectAns, MsgFirstSelectAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public GGraph Ggraph => Get<GGraph>();
	[PBField(3)] public MyGirlInfo SelectGirl => Get<MyGirlInfo>();
	public bool HasSelectGirl => Has();
	[PBField(4)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	/// <summary>
	/// Reads Count from GirlItemInfoList on each call.
	/// </summary>
	public int GirlItemInfoCount => GirlItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgFirstSelectAns, Builder>
	{
	}
}
