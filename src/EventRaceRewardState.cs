/// <summary>
/// State of an event race zone reward: waiting to be received (seen or new).
/// </summary>
public enum EventRaceRewardState
{
	Enable = 1,
	EnableNew = 2,
}
