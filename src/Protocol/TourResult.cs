/// <summary>
/// Read-only record of one tour race against an opponent. It holds the outcome, point changes, each
/// side's CarInfo, RaceActionList and time, and a date stored as a double. Only the opponent's
/// VisitInfo has a presence test.
/// </summary>
public sealed class TourResult : PBMessage<TourResult, TourResult.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public int TourType => Get<int>();
	[PBField(3)] public int DeltaSponsorBonus => Get<int>();
	[PBField(4)] public int DeltaPvpPoint => Get<int>();
	/// <summary>
	/// Despite its name, this field holds a whole UserInfo, not an id.
	/// </summary>
	[PBField(5)] public UserInfo OppUserId => Get<UserInfo>();
	[PBField(6)] public int OpponentRankTier => Get<int>();
	[PBField(7)] public CarInfo OpponentCarInfo => Get<CarInfo>();
	[PBField(8)] public VisitInfo Visit => Get<VisitInfo>();
	public bool HasVisit => Has();
	[PBField(9)] public double TourDate => Get<double>();
	[PBField(10)] public CarInfo MyCarInfo => Get<CarInfo>();
	[PBField(11)] public RaceActionList MyActionlist => Get<RaceActionList>();
	[PBField(12)] public RaceActionList OppActionlist => Get<RaceActionList>();
	[PBField(13)] public double MyTimeRecord => Get<double>();
	[PBField(14)] public double OppTimeRecord => Get<double>();

	public sealed class Builder : PBBuilder<TourResult, Builder>
	{
	}
}
