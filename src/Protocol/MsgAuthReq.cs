/// <summary>
/// Carries an authentication string and an account id as string fields 1 and 2, filled through
/// chained Builder setters.
/// </summary>
public sealed class MsgAuthReq : PBMessage<MsgAuthReq, MsgAuthReq.Builder>
{
	[PBField(1)] public string AuthString => Get<string>();
	[PBField(2)] public string Accountid => Get<string>();

	public sealed class Builder : PBBuilder<MsgAuthReq, Builder>
	{
		public Builder SetAuthString(string v) => Set(v);
		public Builder SetAccountid(string v) => Set(v);
	}
}
