/// <summary>
/// Request holding one MyGirlInfo in field 1, set through either SetGirlInfo overload.
/// </summary>
public sealed class MsgFMBoostInfoReq : PBMessage<MsgFMBoostInfoReq, MsgFMBoostInfoReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgFMBoostInfoReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		/// <summary>
		/// Builds the MyGirlInfo.Builder first, so both overloads store a built message.
		/// </summary>
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
