/// <summary>
/// Request sending one MyGirlInfo in field 1; both SetGirlInfo overloads store a built MyGirlInfo.
/// </summary>
public sealed class MsgUpdateMyGirlInfoReq : PBMessage<MsgUpdateMyGirlInfoReq, MsgUpdateMyGirlInfoReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgUpdateMyGirlInfoReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
