/// <summary>
/// A player's world tour standing: rank tier and grade, point totals, win and loss counts, a backup
/// RacerStat, the Cost of a try, the tries left and an optional TourHistory. The Builder sets only
/// TourHistory, either from a message or from a builder that it builds first.
/// </summary>
public sealed class WorldTourRecord : PBMessage<WorldTourRecord, WorldTourRecord.Builder>
{
	[PBField(1)] public TourHistory TourHistory => Get<TourHistory>();
	public bool HasTourHistory => Has();
	[PBField(2)] public int RankTier => Get<int>();
	[PBField(3)] public int RankTierGrade => Get<int>();
	[PBField(4)] public int PvpPoint => Get<int>();
	[PBField(5)] public int CharmPoint => Get<int>();
	[PBField(6)] public int CarPoint => Get<int>();
	[PBField(7)] public int SponsorBonus => Get<int>();
	[PBField(8)] public int WinCount => Get<int>();
	[PBField(9)] public int LoseCount => Get<int>();
	[PBField(10)] public RacerStat BackupRacerStat => Get<RacerStat>();
	[PBField(11)] public Cost TryCost => Get<Cost>();
	[PBField(12)] public int LeftTry => Get<int>();

	public sealed class Builder : PBBuilder<WorldTourRecord, Builder>
	{
		public Builder SetTourHistory(TourHistory v) => Set(v);
		public Builder SetTourHistory(TourHistory.Builder v) => Set(v.Build());
	}
}
