/// <summary>
/// The inventory's names for the SystemOpenFlag bits that entry tickets need: the battle race,
/// the battle opened by the main tutorial, and the event race.
/// </summary>
public enum IF_SYSTEM_OPEN : long
{
	SYSTEM_OPEN_BATTLE = SystemOpenFlag.BATTLE_RACE,
	SYSTEM_OPEN_IMPRISONED_BATTLE = SystemOpenFlag.MAIN_BATTLE_TUTORIAL,
	SYSTEM_OPEN_EVENT_BATLE = SystemOpenFlag.EVENT_RACE,
}
