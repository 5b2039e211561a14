/// <summary>
/// Holds one friend entry: a UserId, level and name, a CarInfo, an optional MainGirl and Visit, a
/// State, and two double time values. Only MainGirl and Visit have Has members. The Builder can set
/// only UserId, either directly or from a UserId.Builder built at call time.
/// </summary>
public sealed class FriendInfo : PBMessage<FriendInfo, FriendInfo.Builder>
{
	[PBField(1)] public UserId UserId => Get<UserId>();
	[PBField(2)] public int Charlevel => Get<int>();
	[PBField(3)] public string Charname => Get<string>();
	[PBField(4)] public CarInfo CarInfo => Get<CarInfo>();
	[PBField(5)] public int MainGirl => Get<int>();
	public bool HasMainGirl => Has();
	[PBField(6)] public int State => Get<int>();
	[PBField(7)] public VisitInfo Visit => Get<VisitInfo>();
	public bool HasVisit => Has();
	[PBField(8)] public double LastLoginTime => Get<double>();
	[PBField(9)] public int TotalFamiliarity => Get<int>();
	[PBField(10)] public double GiftCoolTime => Get<double>();

	public sealed class Builder : PBBuilder<FriendInfo, Builder>
	{
		public Builder SetUserId(UserId v) => Set(v);
		public Builder SetUserId(UserId.Builder v) => Set(v.Build());
	}
}
