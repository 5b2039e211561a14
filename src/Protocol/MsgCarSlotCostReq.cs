/// <summary>
/// Asks the slot cost for one CarInfo, which the Builder accepts either built or as a
/// CarInfo.Builder that it builds first.
/// </summary>
public sealed class MsgCarSlotCostReq : PBMessage<MsgCarSlotCostReq, MsgCarSlotCostReq.Builder>
{
	[PBField(1)] public CarInfo CarInfo => Get<CarInfo>();

	public sealed class Builder : PBBuilder<MsgCarSlotCostReq, Builder>
	{
		public Builder SetCarInfo(CarInfo v) => Set(v);
		public Builder SetCarInfo(CarInfo.Builder v) => Set(v.Build());
	}
}
