/*
 * Answer with a FriendInfo list in field 1 and no count helper or setters.
 */
using System.Collections.Generic;

public sealed class MsgSearchFriendAns : PBMessage<MsgSearchFriendAns, MsgSearchFriendAns.Builder>
{
	[PBField(1)] public IList<FriendInfo> FriendsList => Get<IList<FriendInfo>>();

	public sealed class Builder : PBBuilder<MsgSearchFriendAns, Builder>
	{
	}
}
