/// <summary>
/// The finish line of a track.
/// </summary>
public class GoalTrigger : BattleTrigger
{
}
