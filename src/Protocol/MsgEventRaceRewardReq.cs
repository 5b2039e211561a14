/// <summary>
/// Request carrying a single int ZoneId in field 1, set through SetZoneId.
/// </summary>
public sealed class MsgEventRaceRewardReq : PBMessage<MsgEventRaceRewardReq, MsgEventRaceRewardReq.Builder>
{
	[PBField(1)] public int ZoneId => Get<int>();

	public sealed class Builder : PBBuilder<MsgEventRaceRewardReq, Builder>
	{
		public Builder SetZoneId(int v) => Set(v);
	}
}
