/*
 * Answer carrying an optional UserInfo and MyGirlInfo, each with a Has check, plus a repeated
 * GirlItemInfo list in field 3.
 */
using System.Collections.Generic;

public sealed class MsgDeleteGirlItemAns : PBMessage<MsgDeleteGirlItemAns, MsgDeleteGirlItemAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();
	[PBField(3)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	/// <summary>
	/// Reads Count from GirlItemInfoList on every call, so it always matches that list.
	/// </summary>
	public int GirlItemInfoCount => GirlItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgDeleteGirlItemAns, Builder>
	{
	}
}
