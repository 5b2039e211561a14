/// <summary>
/// Answer returning the FriendInfo together with an int Result; no setters are declared.
/// </summary>
public sealed class MsgInviteFriendAns : PBMessage<MsgInviteFriendAns, MsgInviteFriendAns.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();
	[PBField(2)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgInviteFriendAns, Builder>
	{
	}
}
