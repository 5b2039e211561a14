/// <summary>
/// Answers a match request with a track, a match end time, a retry cost, user info and an int
/// result; only Track and UserInfo have Has checks.
/// </summary>
public sealed class MsgBattleMatchAns : PBMessage<MsgBattleMatchAns, MsgBattleMatchAns.Builder>
{
	[PBField(1)] public TrackInfo Track => Get<TrackInfo>();
	public bool HasTrack => Has();
	[PBField(2)] public double MatchEndTime => Get<double>();
	[PBField(3)] public Cost RetryCost => Get<Cost>();
	[PBField(4)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(5)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgBattleMatchAns, Builder>
	{
	}
}
