/// <summary>
/// Holds a reward State and a RewardId as ints. State is compared with EnumRewardState, whose four
/// values run from 0 to 3.
/// </summary>
public sealed class EventRaceRewardInfo : PBMessage<EventRaceRewardInfo, EventRaceRewardInfo.Builder>
{
	[PBField(1)] public int State => Get<int>();
	[PBField(2)] public int RewardId => Get<int>();

	public static class Types
	{
		public enum EnumRewardState
		{
			EnumRewardState_None = 0,
			EnumRewardState_Complete = 1,
			EnumRewardState_UseAlterReward = 2,
			EnumRewardState_UseAlterRewardComplete = 3,
		}
	}

	public sealed class Builder : PBBuilder<EventRaceRewardInfo, Builder>
	{
	}
}
