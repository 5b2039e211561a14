/*
 * Answer with user info, without a Has flag, and a MyGirlInfo list.
 */
using System.Collections.Generic;

public sealed class MsgSetMainGirlAns : PBMessage<MsgSetMainGirlAns, MsgSetMainGirlAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	[PBField(2)] public IList<MyGirlInfo> GirlInfoList => Get<IList<MyGirlInfo>>();
	public int GirlInfoCount => GirlInfoList.Count;
	/// <summary>
	/// GetGirlInfo indexes GirlInfoList directly, so i must be below GirlInfoCount.
	/// </summary>
	public MyGirlInfo GetGirlInfo(int i) => GirlInfoList[i];

	public sealed class Builder : PBBuilder<MsgSetMainGirlAns, Builder>
	{
	}
}
