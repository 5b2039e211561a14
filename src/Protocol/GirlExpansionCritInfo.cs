/// <summary>
/// Holds a Critid, its CurrentValue and a ClearCash int, all read-only here.
/// </summary>
public sealed class GirlExpansionCritInfo : PBMessage<GirlExpansionCritInfo, GirlExpansionCritInfo.Builder>
{
	[PBField(1)] public int Critid => Get<int>();
	[PBField(2)] public int CurrentValue => Get<int>();
	[PBField(3)] public int ClearCash => Get<int>();

	public sealed class Builder : PBBuilder<GirlExpansionCritInfo, Builder>
	{
	}
}
