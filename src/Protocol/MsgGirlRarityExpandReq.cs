/// <summary>
/// Request carrying one MyGirlInfo; both SetGirlInfo overloads store a finished message, the
/// builder overload calling Build first.
/// </summary>
public sealed class MsgGirlRarityExpandReq : PBMessage<MsgGirlRarityExpandReq, MsgGirlRarityExpandReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgGirlRarityExpandReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
