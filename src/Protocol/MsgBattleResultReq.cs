/// <summary>
/// Reports a finished race: recorded actions, race type and zone, battle and world race ids, nitro
/// use, boost left, win, withdraw and sub-driver flags, both time records and two max speeds, as
/// fields 1 to 14. Each field has a Builder setter that returns the Builder for chaining.
/// SetRaceAction also accepts a RaceActionList.Builder and calls Build() on it first. There are no
/// Has checks, so a reader cannot ask whether a field was set.
/// </summary>
public sealed class MsgBattleResultReq : PBMessage<MsgBattleResultReq, MsgBattleResultReq.Builder>
{
	[PBField(1)] public RaceActionList RaceAction => Get<RaceActionList>();
	[PBField(2)] public int RaceType => Get<int>();
	[PBField(3)] public int ZoneId => Get<int>();
	[PBField(4)] public int BattleId => Get<int>();
	[PBField(5)] public int WRaceId => Get<int>();
	[PBField(6)] public int NitroUseNum => Get<int>();
	[PBField(7)] public int LeftBoost => Get<int>();
	[PBField(8)] public bool IsPlayerWin => Get<bool>();
	[PBField(9)] public bool Withdraw => Get<bool>();
	[PBField(10)] public bool IsSubDriver => Get<bool>();
	[PBField(11)] public double TimeRecord => Get<double>();
	[PBField(12)] public double OpponentTimeRecord => Get<double>();
	[PBField(13)] public float LinearMaxSpeed => Get<float>();
	[PBField(14)] public float CornerMaxSpeed => Get<float>();

	public sealed class Builder : PBBuilder<MsgBattleResultReq, Builder>
	{
		public Builder SetRaceAction(RaceActionList v) => Set(v);
		public Builder SetRaceAction(RaceActionList.Builder v) => Set(v.Build());
		public Builder SetRaceType(int v) => Set(v);
		public Builder SetZoneId(int v) => Set(v);
		public Builder SetBattleId(int v) => Set(v);
		public Builder SetWRaceId(int v) => Set(v);
		public Builder SetNitroUseNum(int v) => Set(v);
		public Builder SetLeftBoost(int v) => Set(v);
		public Builder SetIsPlayerWin(bool v) => Set(v);
		public Builder SetWithdraw(bool v) => Set(v);
		public Builder SetIsSubDriver(bool v) => Set(v);
		public Builder SetTimeRecord(double v) => Set(v);
		public Builder SetOpponentTimeRecord(double v) => Set(v);
		public Builder SetLinearMaxSpeed(float v) => Set(v);
		public Builder SetCornerMaxSpeed(float v) => Set(v);
	}
}
