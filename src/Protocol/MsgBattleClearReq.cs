/// <summary>
/// Asks to clear a battle, naming the zone and the race as int fields 1 and 2, set through chained
/// Builder calls.
/// </summary>
public sealed class MsgBattleClearReq : PBMessage<MsgBattleClearReq, MsgBattleClearReq.Builder>
{
	[PBField(1)] public int ZoneId => Get<int>();
	[PBField(2)] public int RaceId => Get<int>();

	public sealed class Builder : PBBuilder<MsgBattleClearReq, Builder>
	{
		public Builder SetZoneId(int v) => Set(v);
		public Builder SetRaceId(int v) => Set(v);
	}
}
