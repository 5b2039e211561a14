/// <summary>
/// Starts a date with a girl's info, a date place and a date type, filled through chained setters.
/// SetGirlInfo also accepts a builder, which it builds first.
/// </summary>
public sealed class MsgDateStartReq : PBMessage<MsgDateStartReq, MsgDateStartReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	[PBField(2)] public int DatePlace => Get<int>();
	[PBField(3)] public int DateType => Get<int>();

	public sealed class Builder : PBBuilder<MsgDateStartReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
		public Builder SetDatePlace(int v) => Set(v);
		public Builder SetDateType(int v) => Set(v);
	}
}
