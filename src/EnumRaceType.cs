/// <summary>
/// Race type sent with a battle request and echoed in the battle start; 2 is the tutorial race,
/// which BattleManager plays in tutorial mode.
/// </summary>
public enum EnumRaceType
{
	NORMAL_RACE = 1,
	TUTORIAL_RACE = 2,
}
