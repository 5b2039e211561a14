public sealed class MsgInviteFriendAns : PBMessage<MsgInviteFriendAns, MsgInviteFriendAns.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();
	[PBField(2)] public Result Result => Get<Result>();

	public sealed class Builder : PBBuilder<MsgInviteFriendAns, Builder>
	{
	}
}
