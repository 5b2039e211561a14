/// <summary>
/// Start of a drift region, carrying which way and how far the corner turns.
/// </summary>
public class DriftStartTrigger : BattleTrigger
{
	public DRIFT_TYPE driftType;
}
