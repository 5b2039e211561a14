/// <summary>
/// Ping answer with two doubles, LocalTime and GlobalTime; unlike most answers here, its builder
/// can set both.
/// </summary>
public sealed class MsgPingAns : PBMessage<MsgPingAns, MsgPingAns.Builder>
{
	[PBField(1)] public double LocalTime => Get<double>();
	[PBField(2)] public double GlobalTime => Get<double>();

	public sealed class Builder : PBBuilder<MsgPingAns, Builder>
	{
		public Builder SetLocalTime(double v) => Set(v);
		public Builder SetGlobalTime(double v) => Set(v);
	}
}
