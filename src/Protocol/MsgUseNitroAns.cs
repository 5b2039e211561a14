/*
 * Reply with an optional UserInfo and a list of ItemInfo; the list has no count or index helpers.
 */
using System.Collections.Generic;

public sealed class MsgUseNitroAns : PBMessage<MsgUseNitroAns, MsgUseNitroAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();

	public sealed class Builder : PBBuilder<MsgUseNitroAns, Builder>
	{
	}
}
