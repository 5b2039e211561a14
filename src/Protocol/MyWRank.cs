/// <summary>
/// One ranking record: a float TimeRecord and an int Rank, both with Has checks, followed by an int
/// WRaceId and a float RankPercent.
/// </summary>
public sealed class MyWRank : PBMessage<MyWRank, MyWRank.Builder>
{
	[PBField(1)] public float TimeRecord => Get<float>();
	public bool HasTimeRecord => Has();
	[PBField(2)] public int Rank => Get<int>();
	public bool HasRank => Has();
	[PBField(3)] public int WRaceId => Get<int>();
	[PBField(4)] public float RankPercent => Get<float>();

	public sealed class Builder : PBBuilder<MyWRank, Builder>
	{
	}
}
