/// <summary>
/// Answer returning user info, with a Has flag, and the FriendInfo, which has none.
/// </summary>
public sealed class MsgGiveToFriendAns : PBMessage<MsgGiveToFriendAns, MsgGiveToFriendAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgGiveToFriendAns, Builder>
	{
	}
}
