/// <summary>
/// Request sending one MyGirlInfo in field 1; SetGirlInfo takes either a built message or a builder
/// to build.
/// </summary>
public sealed class MsgGirlExpansionInfoReq : PBMessage<MsgGirlExpansionInfoReq, MsgGirlExpansionInfoReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgGirlExpansionInfoReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
