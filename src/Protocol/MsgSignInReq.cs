/// <summary>
/// Sign-in request with four string fields, Accountid, Passwd, ClientId and Devid, numbered 1 to 4
/// in declaration order; each field has its own builder setter.
/// </summary>
public sealed class MsgSignInReq : PBMessage<MsgSignInReq, MsgSignInReq.Builder>
{
	[PBField(1)] public string Accountid => Get<string>();
	[PBField(2)] public string Passwd => Get<string>();
	[PBField(3)] public string ClientId => Get<string>();
	[PBField(4)] public string Devid => Get<string>();

	public sealed class Builder : PBBuilder<MsgSignInReq, Builder>
	{
		public Builder SetAccountid(string v) => Set(v);
		public Builder SetPasswd(string v) => Set(v);
		public Builder SetClientId(string v) => Set(v);
		public Builder SetDevid(string v) => Set(v);
	}
}
