/// <summary>
/// An opponent's recorded race actions as they are replayed, by the recorded race action type.
/// </summary>
public enum ACTION_ENUM
{
	START_BOOST = (int)RaceActionType.RAT_START_BOOST,
	MASSIVE_BOOST = (int)RaceActionType.RAT_USE_BOOST,
	MISS = (int)RaceActionType.RAT_MISS_SHIFT,
	BAD = (int)RaceActionType.RAT_BAD_SHIFT,
	GOOD = (int)RaceActionType.RAT_GOOD_SHIFT,
	GREAT = (int)RaceActionType.RAT_GREAT_SHIFT,
	PERFECT = (int)RaceActionType.RAT_PERFECT_SHIFT,
}
