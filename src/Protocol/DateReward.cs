/// <summary>
/// Holds a date result int plus an optional RewardInfo checked with HasRewardInfo.
/// </summary>
public sealed class DateReward : PBMessage<DateReward, DateReward.Builder>
{
	[PBField(1)] public int DateResult => Get<int>();
	[PBField(2)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();

	public sealed class Builder : PBBuilder<DateReward, Builder>
	{
	}
}
