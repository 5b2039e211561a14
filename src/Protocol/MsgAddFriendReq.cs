/// <summary>
/// Has the same shape as MsgAcceptFriendReq: one FriendInfo field, set directly or from a builder
/// built at call time.
/// </summary>
public sealed class MsgAddFriendReq : PBMessage<MsgAddFriendReq, MsgAddFriendReq.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgAddFriendReq, Builder>
	{
		public Builder SetFriend(FriendInfo v) => Set(v);
		public Builder SetFriend(FriendInfo.Builder v) => Set(v.Build());
	}
}
