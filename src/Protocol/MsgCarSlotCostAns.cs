/// <summary>
/// Answers a slot cost query with an int Result, a Cost and a CarInfo, none of which has a Has
/// check.
/// </summary>
public sealed class MsgCarSlotCostAns : PBMessage<MsgCarSlotCostAns, MsgCarSlotCostAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public Cost Cost => Get<Cost>();
	[PBField(3)] public CarInfo CarInfo => Get<CarInfo>();

	public sealed class Builder : PBBuilder<MsgCarSlotCostAns, Builder>
	{
	}
}
