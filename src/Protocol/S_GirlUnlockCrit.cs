/// <summary>
/// Describes one unlock criterion for a girl by Rid, CritType and GirlId. Its two optional integer
/// parameters have Has companions.
/// </summary>
public sealed class S_GirlUnlockCrit : PBMessage<S_GirlUnlockCrit, S_GirlUnlockCrit.Builder>
{
	[PBField(1)] public int Rid => Get<int>();
	[PBField(2)] public int CritType => Get<int>();
	[PBField(3)] public int Parameter1 => Get<int>();
	public bool HasParameter1 => Has();
	[PBField(4)] public int Parameter2 => Get<int>();
	public bool HasParameter2 => Has();
	[PBField(5)] public int GirlId => Get<int>();

	public sealed class Builder : PBBuilder<S_GirlUnlockCrit, Builder>
	{
	}
}
