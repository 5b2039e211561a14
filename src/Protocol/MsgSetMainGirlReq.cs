/// <summary>
/// Request whose only field, number 1, is a MyGirlInfo; the builder overload that takes
/// MyGirlInfo.Builder calls Build on it before storing.
/// </summary>
public sealed class MsgSetMainGirlReq : PBMessage<MsgSetMainGirlReq, MsgSetMainGirlReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgSetMainGirlReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
