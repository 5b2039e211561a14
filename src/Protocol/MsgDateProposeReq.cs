/// <summary>
/// Proposes a date by sending the girl's info and the Cost paid. Each setter takes a built value or
/// a builder that is built first.
/// </summary>
public sealed class MsgDateProposeReq : PBMessage<MsgDateProposeReq, MsgDateProposeReq.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	[PBField(2)] public Cost Cost => Get<Cost>();

	public sealed class Builder : PBBuilder<MsgDateProposeReq, Builder>
	{
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
		public Builder SetCost(Cost v) => Set(v);
		public Builder SetCost(Cost.Builder v) => Set(v.Build());
	}
}
