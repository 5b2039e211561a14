/// <summary>
/// Carries eight integer counters for one racer, each read by its PBField number: start, perfect
/// start and drift-action counts, then the Miss, Bad, Good, Great and Perfect tallies. Its Builder
/// adds no setters.
/// </summary>
public sealed class RacerStat : PBMessage<RacerStat, RacerStat.Builder>
{
	[PBField(1)] public int StartCnt => Get<int>();
	[PBField(2)] public int PerfectStartCnt => Get<int>();
	[PBField(3)] public int DriftActionCnt => Get<int>();
	[PBField(4)] public int MissCnt => Get<int>();
	[PBField(5)] public int BadCnt => Get<int>();
	[PBField(6)] public int GoodCnt => Get<int>();
	[PBField(7)] public int GreatCnt => Get<int>();
	[PBField(8)] public int PerfectCnt => Get<int>();

	public sealed class Builder : PBBuilder<RacerStat, Builder>
	{
	}
}
