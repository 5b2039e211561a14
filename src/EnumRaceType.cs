/// <summary>
/// Race type sent with a battle request and echoed in the battle start; 2 is the tutorial race,
/// which BattleManager plays in tutorial mode.
/// </summary>
public enum EnumRaceType
{
	NORMAL_RACE = 1,
	TUTORIAL_RACE = 2,
	WEEKLY_CHALLENGE = 3,
	WORLD_CHALLENGE = 4,
	RIVALRY = 5,
	EVENT_CHALLENGE = 6,
	DuelRace = 7,
	GirlDuel = 8,
	FreeMatch = 9,
}
