/// <summary>
/// Request whose only field is an int Version, set through SetVersion.
/// </summary>
public sealed class MsgFriendCandidateListReq : PBMessage<MsgFriendCandidateListReq, MsgFriendCandidateListReq.Builder>
{
	[PBField(1)] public int Version => Get<int>();

	public sealed class Builder : PBBuilder<MsgFriendCandidateListReq, Builder>
	{
		public Builder SetVersion(int v) => Set(v);
	}
}
