/*
 * Message with optional UserInfo and CarInfo, each paired with a Has check, and a repeated
 * ItemInfo list in field 3 that has no count helper.
 */
using System.Collections.Generic;

public sealed class MsgDeleteParts : PBMessage<MsgDeleteParts, MsgDeleteParts.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public CarInfo CarInfo => Get<CarInfo>();
	public bool HasCarInfo => Has();
	[PBField(3)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();

	public sealed class Builder : PBBuilder<MsgDeleteParts, Builder>
	{
	}
}
