/// <summary>
/// Describes one race by type, index, and open and win points. Its first-play reward item ID and
/// item count are optional, each with a Has companion.
/// </summary>
public sealed class S_Race : PBMessage<S_Race, S_Race.Builder>
{
	[PBField(1)] public int RaceType => Get<int>();
	[PBField(2)] public int OpenPoint => Get<int>();
	[PBField(3)] public int RaceIndex => Get<int>();
	[PBField(4)] public int WinPoint => Get<int>();
	[PBField(5)] public int FirstPlayRewardItemID => Get<int>();
	public bool HasFirstPlayRewardItemID => Has();
	[PBField(6)] public int FirstPlayRewardNumItem => Get<int>();
	public bool HasFirstPlayRewardNumItem => Has();

	public sealed class Builder : PBBuilder<S_Race, Builder>
	{
	}
}
