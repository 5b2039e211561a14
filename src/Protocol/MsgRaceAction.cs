/// <summary>
/// Message carrying one RaceAction, settable from a finished RaceAction or from a builder that is
/// built first.
/// </summary>
public sealed class MsgRaceAction : PBMessage<MsgRaceAction, MsgRaceAction.Builder>
{
	[PBField(1)] public RaceAction RaceAction => Get<RaceAction>();

	public sealed class Builder : PBBuilder<MsgRaceAction, Builder>
	{
		public Builder SetRaceAction(RaceAction v) => Set(v);
		public Builder SetRaceAction(RaceAction.Builder v) => Set(v.Build());
	}
}
