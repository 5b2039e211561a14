/// <summary>
/// Request carrying one HspLogin; SetHspLogin accepts a finished message or a builder, which it
/// builds first.
/// </summary>
public sealed class MsgPrevLoginInfoReq : PBMessage<MsgPrevLoginInfoReq, MsgPrevLoginInfoReq.Builder>
{
	[PBField(1)] public HspLogin HspLogin => Get<HspLogin>();

	public sealed class Builder : PBBuilder<MsgPrevLoginInfoReq, Builder>
	{
		public Builder SetHspLogin(HspLogin v) => Set(v);
		public Builder SetHspLogin(HspLogin.Builder v) => Set(v.Build());
	}
}
