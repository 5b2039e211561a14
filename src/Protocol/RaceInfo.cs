/// <summary>
/// Describes one race through int identifiers, int codes for state, life type and mode, optional
/// linked messages, reward values and time values. The linked messages are a clear record, an
/// unlocked girl, a track, an opponent car, an instant race and an item. Optional parts carry Has
/// checks. The nested enums name the int codes, but several names share one value, and the builder
/// declares no setters.
/// </summary>
public sealed class RaceInfo : PBMessage<RaceInfo, RaceInfo.Builder>
{
	[PBField(1)] public int Boss => Get<int>();
	public bool HasBoss => Has();
	[PBField(2)] public ClearInfo ClearRec => Get<ClearInfo>();
	public bool HasClearRec => Has();
	[PBField(3)] public int RaceIndex => Get<int>();
	/// <summary>
	/// State, RaceLifeType and RaceMode are ints, so compare them with the nested enums after a
	/// cast.
	/// </summary>
	[PBField(4)] public int State => Get<int>();
	[PBField(5)] public int RaceLifeType => Get<int>();
	[PBField(6)] public int RaceMode => Get<int>();
	[PBField(7)] public MyGirlInfo UnlockGirlInfo => Get<MyGirlInfo>();
	public bool HasUnlockGirlInfo => Has();
	[PBField(8)] public int PosId => Get<int>();
	[PBField(9)] public int RaceId => Get<int>();
	[PBField(10)] public double ExpireTime => Get<double>();
	[PBField(11)] public double DailyRewardTime => Get<double>();
	public bool HasDailyRewardTime => Has();
	[PBField(12)] public TrackInfo Track => Get<TrackInfo>();
	public bool HasTrack => Has();
	[PBField(13)] public CarInfo OpponentCarInfo => Get<CarInfo>();
	public bool HasOpponentCarInfo => Has();
	[PBField(14)] public InstantRaceInfo InstantRace => Get<InstantRaceInfo>();
	public bool HasInstantRace => Has();
	[PBField(15)] public bool IsTutorialRace => Get<bool>();
	[PBField(16)] public int ZoneId => Get<int>();
	[PBField(17)] public int RewardCoin => Get<int>();
	[PBField(18)] public int WinPoint => Get<int>();
	[PBField(19)] public bool FirstPlayReward => Get<bool>();
	[PBField(20)] public ItemInfo ItemInfo => Get<ItemInfo>();
	public bool HasItemInfo => Has();
	[PBField(21)] public int RewardBoxKind => Get<int>();
	[PBField(22)] public float TimeLimit => Get<float>();
	[PBField(23)] public float TimeDiff => Get<float>();
	public bool HasTimeDiff => Has();

	public static class Types
	{
		public enum EnumRaceLifeType
		{
			Norace = 0,
			WEEKLY_TIMELIMIT = 1,
			GameLimit = 2,
		}

		public enum EnumRaceMode
		{
			/// <summary>
			/// Normal, NORMAL_RACE and RaceNormal are all 1, and 2, 3 and 4 also have three names
			/// each, so ToString on one of these values may show any of its names.
			/// </summary>
			Normal = 1,
			NORMAL_RACE = 1,
			CHASE_RACE = 4,
			NITRO_RACE = 3,
			TIME_ATTACK = 2,
			RaceNormal = 1,
			RaceEvent = 4,
			RaceNitro = 3,
			RaceTimeAttack = 2,
			Chase = 4,
			Nitro = 3,
			Time = 2,
			EventPerfect = 5,
		}

		public enum EnumRaceState
		{
			/// <summary>
			/// NotPlayed and RACE_NORMAL are both 0; the other values are 1 to 6, 8, 11 to 15, 64
			/// and 128.
			/// </summary>
			NotPlayed = 0,
			CLEAR = 2,
			COMPLETE = 1,
			SHOW_UNLOCK_INFO = 3,
			UNLOCK = 4,
			END = 5,
			RACE_TUTORIAL_ONBOARD = 6,
			RACE_NORMAL = 0,
			RACE_ENABLE = 64,
			RACE_REMATCH = 128,
			RACE_LOCKED = 8,
			BOSS = 11,
			RACE_BATTLED = 12,
			RACE_OPEN = 13,
			RACE_UNLOCK_GIRL = 14,
			CANPLAY = 15,
		}

		public enum EnumRaceType
		{
			/// <summary>
			/// RACE_NORMAL, Normal and STORY are all 1. Time and EventPerfect carry 7 and 6 here
			/// but 2 and 5 in EnumRaceMode.
			/// </summary>
			RACE_BOSS = 0,
			RACE_NORMAL = 1,
			EventPerfect = 6,
			Weekly = 3,
			Sponsor = 4,
			TimeAttack = 5,
			Normal = 1,
			Time = 7,
			STORY = 1,
		}
	}

	public sealed class Builder : PBBuilder<RaceInfo, Builder>
	{
	}
}
