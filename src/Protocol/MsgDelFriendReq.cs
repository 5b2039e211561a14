/// <summary>
/// Request carrying one FriendInfo in field 1, filled through the builder's SetFriend overloads.
/// </summary>
public sealed class MsgDelFriendReq : PBMessage<MsgDelFriendReq, MsgDelFriendReq.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgDelFriendReq, Builder>
	{
		public Builder SetFriend(FriendInfo v) => Set(v);
		/// <summary>
		/// Calls Build on the given builder first, so both overloads store a finished FriendInfo.
		/// </summary>
		public Builder SetFriend(FriendInfo.Builder v) => Set(v.Build());
	}
}
