/// <summary>
/// Describes one expansion criterion: Critid, CritType, two parameters, an IconType string and a
/// ClearCash value. ClearCash and Param2 have Has companions.
/// </summary>
public sealed class S_GirlExpansionCrit : PBMessage<S_GirlExpansionCrit, S_GirlExpansionCrit.Builder>
{
	[PBField(1)] public int Critid => Get<int>();
	[PBField(2)] public int Param1 => Get<int>();
	[PBField(3)] public int ClearCash => Get<int>();
	public bool HasClearCash => Has();
	[PBField(4)] public string IconType => Get<string>();
	[PBField(5)] public int CritType => Get<int>();
	[PBField(6)] public int Param2 => Get<int>();
	public bool HasParam2 => Has();

	public sealed class Builder : PBBuilder<S_GirlExpansionCrit, Builder>
	{
	}
}
