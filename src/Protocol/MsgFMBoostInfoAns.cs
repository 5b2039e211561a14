/// <summary>
/// Answer made of five scalar fields: int Result, DateCount and NeedCash, the string
/// NeededPresentName, and int NeededSGirlItemID; the builder has no setters.
/// </summary>
public sealed class MsgFMBoostInfoAns : PBMessage<MsgFMBoostInfoAns, MsgFMBoostInfoAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public int DateCount => Get<int>();
	[PBField(3)] public int NeedCash => Get<int>();
	[PBField(4)] public string NeededPresentName => Get<string>();
	[PBField(5)] public int NeededSGirlItemID => Get<int>();

	public sealed class Builder : PBBuilder<MsgFMBoostInfoAns, Builder>
	{
	}
}
