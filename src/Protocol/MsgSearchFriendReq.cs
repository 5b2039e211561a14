/// <summary>
/// Request carrying one Charname string, the same single field as MsgRecommendFriendReq.
/// </summary>
public sealed class MsgSearchFriendReq : PBMessage<MsgSearchFriendReq, MsgSearchFriendReq.Builder>
{
	[PBField(1)] public string Charname => Get<string>();

	public sealed class Builder : PBBuilder<MsgSearchFriendReq, Builder>
	{
		public Builder SetCharname(string v) => Set(v);
	}
}
