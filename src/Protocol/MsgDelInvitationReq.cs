/// <summary>
/// Request with a single FriendInfo in field 1, set by either SetFriend overload.
/// </summary>
public sealed class MsgDelInvitationReq : PBMessage<MsgDelInvitationReq, MsgDelInvitationReq.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgDelInvitationReq, Builder>
	{
		public Builder SetFriend(FriendInfo v) => Set(v);
		/// <summary>
		/// Calls Build on the given builder before storing the result.
		/// </summary>
		public Builder SetFriend(FriendInfo.Builder v) => Set(v.Build());
	}
}
