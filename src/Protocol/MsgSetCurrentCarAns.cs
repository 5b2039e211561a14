/*
 * Answer with an int Result, user info and a CarInfo list with count and indexed access.
 */
using System.Collections.Generic;

public sealed class MsgSetCurrentCarAns : PBMessage<MsgSetCurrentCarAns, MsgSetCurrentCarAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(3)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	/// <summary>
	/// The index must be below CarInfoCount, since it indexes CarInfoList directly.
	/// </summary>
	public CarInfo GetCarInfo(int i) => CarInfoList[i];

	public sealed class Builder : PBBuilder<MsgSetCurrentCarAns, Builder>
	{
	}
}
