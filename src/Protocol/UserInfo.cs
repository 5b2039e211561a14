/// <summary>
/// Player state record: level and exp, currencies, fuel value, time and bonus, tickets, slot
/// counts, the chosen girls and car, and two flag fields held in longs. Some fields have presence
/// tests. The Builder changes only Completion, OptionFlag and Cash, and it can read Completion back
/// before building.
/// </summary>
public sealed class UserInfo : PBMessage<UserInfo, UserInfo.Builder>
{
	[PBField(1)] public LevelUpInfo LevelUp => Get<LevelUpInfo>();
	public bool HasLevelUp => Has();
	[PBField(2)] public int Charlevel => Get<int>();
	[PBField(3)] public long Completion => Get<long>();
	public bool HasCompletion => Has();
	[PBField(4)] public int GarageSize => Get<int>();
	public bool HasGarageSize => Has();
	[PBField(5)] public long OptionFlag => Get<long>();
	[PBField(6)] public int Currentcar => Get<int>();
	[PBField(7)] public int Fuelvalue => Get<int>();
	[PBField(8)] public int PassengerGirl => Get<int>();
	public bool HasPassengerGirl => Has();
	[PBField(9)] public int FirstGirl => Get<int>();
	[PBField(10)] public int MainGirl => Get<int>();
	public bool HasMainGirl => Has();
	[PBField(11)] public double Fueltime => Get<double>();
	[PBField(12)] public int Fuelbonus => Get<int>();
	[PBField(13)] public int EventRaceTicket => Get<int>();
	/// <summary>
	/// Among the currencies, only Cash has a presence test and a Builder setter; Coin is int and
	/// SocialPoint is a double.
	/// </summary>
	[PBField(14)] public int Cash => Get<int>();
	public bool HasCash => Has();
	[PBField(15)] public int Coin => Get<int>();
	[PBField(16)] public double SocialPoint => Get<double>();
	[PBField(17)] public long SystemOpenFlag => Get<long>();
	[PBField(18)] public int PartsSlotNum => Get<int>();
	[PBField(19)] public int ItemSlotNum => Get<int>();
	[PBField(20)] public string Charname => Get<string>();
	[PBField(21)] public int FightTicket => Get<int>();
	[PBField(22)] public int GiveCount => Get<int>();
	[PBField(23)] public double EventRaceNextRefreshTime => Get<double>();
	public bool HasEventRaceNextRefreshTime => Has();
	[PBField(24)] public int RecommendedCount => Get<int>();
	[PBField(25)] public int Charexp => Get<int>();

	public sealed class Builder : PBBuilder<UserInfo, Builder>
	{
		/// <summary>
		/// Reads Completion from the builder's Msg, so the current value can be read and changed
		/// before SetCompletion writes it back.
		/// </summary>
		public long Completion => Msg.Completion;
		public Builder SetCompletion(long v) => Set(v);
		public Builder SetOptionFlag(long v) => Set(v);
		public Builder SetCash(int v) => Set(v);
	}
}
