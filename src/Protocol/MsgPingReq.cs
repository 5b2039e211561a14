/// <summary>
/// Ping request carrying a single double GlobalTime, set through SetGlobalTime.
/// </summary>
public sealed class MsgPingReq : PBMessage<MsgPingReq, MsgPingReq.Builder>
{
	[PBField(1)] public double GlobalTime => Get<double>();

	public sealed class Builder : PBBuilder<MsgPingReq, Builder>
	{
		public Builder SetGlobalTime(double v) => Set(v);
	}
}
