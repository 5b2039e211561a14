/// <summary>
/// Request carrying one FriendInfo; SetFriend accepts a finished message or a builder, which is
/// built before storing.
/// </summary>
public sealed class MsgGiveToFriendReq : PBMessage<MsgGiveToFriendReq, MsgGiveToFriendReq.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgGiveToFriendReq, Builder>
	{
		public Builder SetFriend(FriendInfo v) => Set(v);
		public Builder SetFriend(FriendInfo.Builder v) => Set(v.Build());
	}
}
