/// <summary>
/// Answer with an int Result and a CarInfo, neither having a Has check.
/// </summary>
public sealed class MsgExhibitCarAns : PBMessage<MsgExhibitCarAns, MsgExhibitCarAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public CarInfo CarInfo => Get<CarInfo>();

	public sealed class Builder : PBBuilder<MsgExhibitCarAns, Builder>
	{
	}
}
