/// <summary>
/// Request carrying one Charname string, the same single field as MsgSearchFriendReq.
/// </summary>
public sealed class MsgRecommendFriendReq : PBMessage<MsgRecommendFriendReq, MsgRecommendFriendReq.Builder>
{
	[PBField(1)] public string Charname => Get<string>();

	public sealed class Builder : PBBuilder<MsgRecommendFriendReq, Builder>
	{
		public Builder SetCharname(string v) => Set(v);
	}
}
