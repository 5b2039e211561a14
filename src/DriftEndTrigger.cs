/// <summary>
/// End of a drift region.
/// </summary>
public class DriftEndTrigger : BattleTrigger
{
}
