/// <summary>
/// The race info window of the event race map: the battle map's info window, shown over the event
/// map.
/// </summary>
public class EventRaceBattleMapInfoWindow : BattleMapInfoWindow
{
}
