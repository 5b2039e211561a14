/// <summary>
/// Returns the updated RacePresetSet, with HasRacePresetSet to test whether one was sent.
/// </summary>
public sealed class MsgChangeRacePresetAns : PBMessage<MsgChangeRacePresetAns, MsgChangeRacePresetAns.Builder>
{
	[PBField(1)] public RacePresetSet RacePresetSet => Get<RacePresetSet>();
	public bool HasRacePresetSet => Has();

	public sealed class Builder : PBBuilder<MsgChangeRacePresetAns, Builder>
	{
	}
}
