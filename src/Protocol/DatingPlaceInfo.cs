/// <summary>
/// Holds one place's id, a State int and an UnlockCond int, all read-only here.
/// </summary>
public sealed class DatingPlaceInfo : PBMessage<DatingPlaceInfo, DatingPlaceInfo.Builder>
{
	[PBField(1)] public int Placeid => Get<int>();
	[PBField(2)] public int State => Get<int>();
	[PBField(3)] public int UnlockCond => Get<int>();

	public sealed class Builder : PBBuilder<DatingPlaceInfo, Builder>
	{
	}
}
