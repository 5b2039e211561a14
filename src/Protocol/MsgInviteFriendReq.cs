/// <summary>
/// Request carrying one FriendInfo; SetFriend also accepts a FriendInfo.Builder and calls Build on
/// it first.
/// </summary>
public sealed class MsgInviteFriendReq : PBMessage<MsgInviteFriendReq, MsgInviteFriendReq.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgInviteFriendReq, Builder>
	{
		public Builder SetFriend(FriendInfo v) => Set(v);
		public Builder SetFriend(FriendInfo.Builder v) => Set(v.Build());
	}
}
