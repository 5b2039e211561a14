/*
 * Message with user info and a list of MyGirlInfo entries, offering a count and indexed access.
 */
using System.Collections.Generic;

public sealed class MsgNotifyGirlInfo : PBMessage<MsgNotifyGirlInfo, MsgNotifyGirlInfo.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public IList<MyGirlInfo> MyGirlInfoList => Get<IList<MyGirlInfo>>();
	public int MyGirlInfoCount => MyGirlInfoList.Count;
	/// <summary>
	/// Valid indexes run from 0 to MyGirlInfoCount - 1.
	/// </summary>
	public MyGirlInfo GetMyGirlInfo(int i) => MyGirlInfoList[i];

	public sealed class Builder : PBBuilder<MsgNotifyGirlInfo, Builder>
	{
	}
}
