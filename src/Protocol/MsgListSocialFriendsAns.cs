/*
 * Answer with one FriendInfo list in field 1; unlike other list answers here, it exposes no count
 * or indexed getter.
 */
using System.Collections.Generic;

public sealed class MsgListSocialFriendsAns : PBMessage<MsgListSocialFriendsAns, MsgListSocialFriendsAns.Builder>
{
	[PBField(1)] public IList<FriendInfo> FriendList => Get<IList<FriendInfo>>();

	public sealed class Builder : PBBuilder<MsgListSocialFriendsAns, Builder>
	{
	}
}
