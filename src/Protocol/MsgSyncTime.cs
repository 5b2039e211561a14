/// <summary>
/// Time-sync message with two double times and an int Index; the builder sets LocalTime and Index
/// but declares no setter for GlobalTime.
/// </summary>
public sealed class MsgSyncTime : PBMessage<MsgSyncTime, MsgSyncTime.Builder>
{
	[PBField(1)] public double LocalTime => Get<double>();
	[PBField(2)] public double GlobalTime => Get<double>();
	[PBField(3)] public int Index => Get<int>();

	public sealed class Builder : PBBuilder<MsgSyncTime, Builder>
	{
		public Builder SetLocalTime(double v) => Set(v);
		public Builder SetIndex(int v) => Set(v);
	}
}
