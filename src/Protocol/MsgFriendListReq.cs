/// <summary>
/// Request with a single int Version in field 1, set through SetVersion.
/// </summary>
public sealed class MsgFriendListReq : PBMessage<MsgFriendListReq, MsgFriendListReq.Builder>
{
	[PBField(1)] public int Version => Get<int>();

	public sealed class Builder : PBBuilder<MsgFriendListReq, Builder>
	{
		public Builder SetVersion(int v) => Set(v);
	}
}
