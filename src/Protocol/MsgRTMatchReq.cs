/// <summary>
/// Request carrying one Matchid string, set through SetMatchid.
/// </summary>
public sealed class MsgRTMatchReq : PBMessage<MsgRTMatchReq, MsgRTMatchReq.Builder>
{
	[PBField(1)] public string Matchid => Get<string>();

	public sealed class Builder : PBBuilder<MsgRTMatchReq, Builder>
	{
		public Builder SetMatchid(string v) => Set(v);
	}
}
