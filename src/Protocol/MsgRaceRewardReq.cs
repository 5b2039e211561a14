/// <summary>
/// Request carrying two ints, ZoneId and RaceId, in fields 1 and 2, set by chainable setters.
/// </summary>
public sealed class MsgRaceRewardReq : PBMessage<MsgRaceRewardReq, MsgRaceRewardReq.Builder>
{
	[PBField(1)] public int ZoneId => Get<int>();
	[PBField(2)] public int RaceId => Get<int>();

	public sealed class Builder : PBBuilder<MsgRaceRewardReq, Builder>
	{
		public Builder SetZoneId(int v) => Set(v);
		public Builder SetRaceId(int v) => Set(v);
	}
}
