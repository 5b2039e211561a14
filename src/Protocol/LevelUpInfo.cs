/// <summary>
/// Holds Level, FuelMax and Cash as three ints, with no presence checks.
/// </summary>
public sealed class LevelUpInfo : PBMessage<LevelUpInfo, LevelUpInfo.Builder>
{
	[PBField(1)] public int Level => Get<int>();
	[PBField(2)] public int FuelMax => Get<int>();
	[PBField(3)] public int Cash => Get<int>();

	public sealed class Builder : PBBuilder<LevelUpInfo, Builder>
	{
	}
}
