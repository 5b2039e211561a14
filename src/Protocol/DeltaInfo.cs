/// <summary>
/// Holds Coin, SponsorBonus and Charexp as three ints, with no presence checks.
/// </summary>
public sealed class DeltaInfo : PBMessage<DeltaInfo, DeltaInfo.Builder>
{
	[PBField(1)] public int Coin => Get<int>();
	[PBField(2)] public int SponsorBonus => Get<int>();
	[PBField(3)] public int Charexp => Get<int>();

	public sealed class Builder : PBBuilder<DeltaInfo, Builder>
	{
	}
}
