/// <summary>
/// Point on a track where the car shifts gear.
/// </summary>
public class GearChangeTrigger : BattleTrigger
{
}
