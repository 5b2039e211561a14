/// <summary>
/// Point before a drift region where the driver gets ready to drift.
/// </summary>
public class DriftPrepareTrigger : BattleTrigger
{
}
