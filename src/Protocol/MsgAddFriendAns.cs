/// <summary>
/// Holds a reply with FriendInfo at field 1 and Result at field 2, the reverse of
/// MsgAcceptFriendAns.
/// </summary>
public sealed class MsgAddFriendAns : PBMessage<MsgAddFriendAns, MsgAddFriendAns.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();
	[PBField(2)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgAddFriendAns, Builder>
	{
	}
}
