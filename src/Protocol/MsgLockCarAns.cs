/// <summary>
/// Answer with an int Result and the CarInfo, which has a Has flag; the builder has no setters.
/// </summary>
public sealed class MsgLockCarAns : PBMessage<MsgLockCarAns, MsgLockCarAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public CarInfo CarInfo => Get<CarInfo>();
	public bool HasCarInfo => Has();

	public sealed class Builder : PBBuilder<MsgLockCarAns, Builder>
	{
	}
}
