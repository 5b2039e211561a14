/// <summary>
/// Holds a request carrying one FriendInfo. The Builder sets it either directly or from a
/// FriendInfo.Builder built at call time.
/// </summary>
public sealed class MsgAcceptFriendReq : PBMessage<MsgAcceptFriendReq, MsgAcceptFriendReq.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgAcceptFriendReq, Builder>
	{
		public Builder SetFriend(FriendInfo v) => Set(v);
		public Builder SetFriend(FriendInfo.Builder v) => Set(v.Build());
	}
}
