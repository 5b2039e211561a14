/*
 * Answer with a GirlMemorySet in field 1, an optional UserInfo in field 2 and a repeated ItemInfo
 * list in field 3.
 */
using System.Collections.Generic;

public sealed class MsgGetGirlMemoryRewardAns : PBMessage<MsgGetGirlMemoryRewardAns, MsgGetGirlMemoryRewardAns.Builder>
{
	/// <summary>
	/// Has no Has property, and the ItemInfo list below has no count helper.
	/// </summary>
	[PBField(1)] public GirlMemorySet GirlMemorySet => Get<GirlMemorySet>();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(3)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();

	public sealed class Builder : PBBuilder<MsgGetGirlMemoryRewardAns, Builder>
	{
	}
}
