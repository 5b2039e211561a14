/// <summary>
/// Shift grades counted in a race result, by the recorded race action type.
/// </summary>
public enum RACE_ACTION
{
	PERFECT = (int)RaceActionType.RAT_PERFECT_SHIFT,
	GREAT = (int)RaceActionType.RAT_GREAT_SHIFT,
	GOOD = (int)RaceActionType.RAT_GOOD_SHIFT,
	OK = (int)RaceActionType.RAT_BAD_SHIFT,
	MISS = (int)RaceActionType.RAT_MISS_SHIFT,
}
