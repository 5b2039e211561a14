/// <summary>
/// Requests a battle start with race type, zone, world race id, battle id, a buff flag and two
/// strings, Cc and Vcc, as fields 1 to 7. Each field has a chained Builder setter, and no field has
/// a Has check.
/// </summary>
public sealed class MsgBattleStartReq : PBMessage<MsgBattleStartReq, MsgBattleStartReq.Builder>
{
	[PBField(1)] public int RaceType => Get<int>();
	[PBField(2)] public int ZoneId => Get<int>();
	[PBField(3)] public int WRaceId => Get<int>();
	[PBField(4)] public int BattleId => Get<int>();
	[PBField(5)] public int BuffFlag => Get<int>();
	[PBField(6)] public string Cc => Get<string>();
	[PBField(7)] public string Vcc => Get<string>();

	public sealed class Builder : PBBuilder<MsgBattleStartReq, Builder>
	{
		public Builder SetRaceType(int v) => Set(v);
		public Builder SetZoneId(int v) => Set(v);
		public Builder SetWRaceId(int v) => Set(v);
		public Builder SetBattleId(int v) => Set(v);
		public Builder SetBuffFlag(int v) => Set(v);
		public Builder SetCc(string v) => Set(v);
		public Builder SetVcc(string v) => Set(v);
	}
}
