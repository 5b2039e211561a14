/// <summary>
/// Names the girl to collect familiarity from by sending a MyGirlInfo, given either built or as a
/// builder that is built first.
/// </summary>
public sealed class MsgCollectFamiliarityReq : PBMessage<MsgCollectFamiliarityReq, MsgCollectFamiliarityReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgCollectFamiliarityReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
