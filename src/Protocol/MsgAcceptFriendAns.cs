/// <summary>
/// Holds a reply with a Result int at field 1 and a FriendInfo at field 2. The Builder declares no
/// setters.
/// </summary>
public sealed class MsgAcceptFriendAns : PBMessage<MsgAcceptFriendAns, MsgAcceptFriendAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgAcceptFriendAns, Builder>
	{
	}
}
