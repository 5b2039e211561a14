/// <summary>
/// Offsets between battle table ids and zone ids: an event race zone's battle area id is its zone
/// id plus EventRace.
/// </summary>
public enum BattleTableIDErrorCode
{
	EventRace = 50000,
}
