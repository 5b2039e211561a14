/// <summary>
/// Request sending the coupon as one string in field 1.
/// </summary>
public sealed class MsgUseCouponReq : PBMessage<MsgUseCouponReq, MsgUseCouponReq.Builder>
{
	[PBField(1)] public string CouponString => Get<string>();

	public sealed class Builder : PBBuilder<MsgUseCouponReq, Builder>
	{
		public Builder SetCouponString(string v) => Set(v);
	}
}
