/// <summary>
/// Request with a single MyGirlInfo in field 1, filled by the builder's SetGirlInfo overloads.
/// </summary>
public sealed class MsgFMBoostReq : PBMessage<MsgFMBoostReq, MsgFMBoostReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgFMBoostReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		/// <summary>
		/// Calls Build on the passed builder and stores the resulting MyGirlInfo.
		/// </summary>
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
