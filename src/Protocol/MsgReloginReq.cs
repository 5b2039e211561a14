/// <summary>
/// Request carrying one HspLogin; SetHspLogin also takes a builder and builds it before storing.
/// </summary>
public sealed class MsgReloginReq : PBMessage<MsgReloginReq, MsgReloginReq.Builder>
{
	[PBField(1)] public HspLogin HspLogin => Get<HspLogin>();

	public sealed class Builder : PBBuilder<MsgReloginReq, Builder>
	{
		public Builder SetHspLogin(HspLogin v) => Set(v);
		public Builder SetHspLogin(HspLogin.Builder v) => Set(v.Build());
	}
}
