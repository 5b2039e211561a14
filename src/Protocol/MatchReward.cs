/// <summary>
/// Holds a sponsor bonus plus race points for a win and for a loss, all as ints.
/// </summary>
public sealed class MatchReward : PBMessage<MatchReward, MatchReward.Builder>
{
	[PBField(1)] public int SponsorBonus => Get<int>();
	[PBField(2)] public int WinRacePoint => Get<int>();
	[PBField(3)] public int LoseRacePoint => Get<int>();

	public sealed class Builder : PBBuilder<MatchReward, Builder>
	{
	}
}
