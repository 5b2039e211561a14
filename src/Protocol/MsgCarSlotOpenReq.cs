/// <summary>
/// Asks to open a slot by sending the Cost paid and the CarInfo. Each setter takes a built value or
/// a builder that is built first.
/// </summary>
public sealed class MsgCarSlotOpenReq : PBMessage<MsgCarSlotOpenReq, MsgCarSlotOpenReq.Builder>
{
	[PBField(1)] public Cost Cost => Get<Cost>();
	[PBField(2)] public CarInfo CarInfo => Get<CarInfo>();

	public sealed class Builder : PBBuilder<MsgCarSlotOpenReq, Builder>
	{
		public Builder SetCost(Cost v) => Set(v);
		public Builder SetCost(Cost.Builder v) => Set(v.Build());
		public Builder SetCarInfo(CarInfo v) => Set(v);
		public Builder SetCarInfo(CarInfo.Builder v) => Set(v.Build());
	}
}
