/// <summary>
/// Bits of UserInfo.SystemOpenFlag: the features the server has opened for the player.
/// </summary>
public enum SystemOpenFlag : long
{
	BATTLE_RACE = 1 << 0,
	MAIN_BATTLE_TUTORIAL = 1 << 1,
	EVENT_RACE = 1 << 12,
}
