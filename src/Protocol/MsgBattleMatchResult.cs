/// <summary>
/// Describes a found opponent: user, record, car, tour type, reward and battle start time as fields
/// 1 to 6, with no Has checks and no Builder setters.
/// </summary>
public sealed class MsgBattleMatchResult : PBMessage<MsgBattleMatchResult, MsgBattleMatchResult.Builder>
{
	[PBField(1)] public UserInfo OpponentUserInfo => Get<UserInfo>();
	[PBField(2)] public WorldTourRecord OpponentRecord => Get<WorldTourRecord>();
	[PBField(3)] public CarInfo OpponentCarInfo => Get<CarInfo>();
	[PBField(4)] public int MatchTourType => Get<int>();
	[PBField(5)] public MatchReward MatchReward => Get<MatchReward>();
	[PBField(6)] public double BattleStartTime => Get<double>();

	public sealed class Builder : PBBuilder<MsgBattleMatchResult, Builder>
	{
	}
}
