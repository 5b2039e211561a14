/// <summary>
/// Sends a RacePresetSet to change the race presets. The Builder takes it either built or as a
/// builder that it builds first.
/// </summary>
public sealed class MsgChangeRacePresetReq : PBMessage<MsgChangeRacePresetReq, MsgChangeRacePresetReq.Builder>
{
	[PBField(1)] public RacePresetSet RacePresetSet => Get<RacePresetSet>();

	public sealed class Builder : PBBuilder<MsgChangeRacePresetReq, Builder>
	{
		public Builder SetRacePresetSet(RacePresetSet v) => Set(v);
		public Builder SetRacePresetSet(RacePresetSet.Builder v) => Set(v.Build());
	}
}
