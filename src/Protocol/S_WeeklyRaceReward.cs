public sealed class S_WeeklyRaceReward : PBMessage<S_WeeklyRaceReward, S_WeeklyRaceReward.Builder>
{
	[PBField(1)] public int Reward => Get<int>();
	[PBField(2)] public int Amount => Get<int>();

	public sealed class Builder : PBBuilder<S_WeeklyRaceReward, Builder>
	{
	}
}
