/// <summary>
/// Read-only row of ints giving a Reward and Amount for a Rank in a given Week and WRaceId.
/// </summary>
public sealed class S_WeeklyRaceReward : PBMessage<S_WeeklyRaceReward, S_WeeklyRaceReward.Builder>
{
	[PBField(1)] public int Reward => Get<int>();
	[PBField(2)] public int Amount => Get<int>();
	[PBField(3)] public int Week => Get<int>();
	[PBField(4)] public int WRaceId => Get<int>();
	[PBField(5)] public int Rank => Get<int>();

	public sealed class Builder : PBBuilder<S_WeeklyRaceReward, Builder>
	{
	}
}
