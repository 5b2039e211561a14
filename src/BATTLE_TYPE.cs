/// <summary>
/// Kinds of battle: an event race area (battle area type 2), and the belt battle race type, where
/// the start message gives the player's position.
/// </summary>
public enum BATTLE_TYPE
{
	BT_BATTLE = 1,
	BT_EVENT_RACE = 2,
	BELT_BATTLE = 5,
}
