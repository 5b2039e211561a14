/// <summary>
/// Request carrying five strings, Accountid, Username, Passwd, ClientId and Devid, in fields 1 to
/// 5.
/// </summary>
public sealed class MsgJoinInReq : PBMessage<MsgJoinInReq, MsgJoinInReq.Builder>
{
	[PBField(1)] public string Accountid => Get<string>();
	[PBField(2)] public string Username => Get<string>();
	[PBField(3)] public string Passwd => Get<string>();
	[PBField(4)] public string ClientId => Get<string>();
	[PBField(5)] public string Devid => Get<string>();

	public sealed class Builder : PBBuilder<MsgJoinInReq, Builder>
	{
		/// <summary>
		/// Each setter returns the builder, so the five calls can be chained before building.
		/// </summary>
		public Builder SetAccountid(string v) => Set(v);
		public Builder SetUsername(string v) => Set(v);
		public Builder SetPasswd(string v) => Set(v);
		public Builder SetClientId(string v) => Set(v);
		public Builder SetDevid(string v) => Set(v);
	}
}
