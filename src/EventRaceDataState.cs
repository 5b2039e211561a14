/// <summary>
/// Reward states of an event race zone as plain numbers: a reward, and an additional reward,
/// waiting to be received (the same values as EventRaceRewardState).
/// </summary>
public static class EventRaceDataState
{
	public const int A_RECEIVING = (int)EventRaceRewardState.Enable;
	public const int F_ADDITIONAL_RECEIVING = (int)EventRaceRewardState.EnableNew;
}
