/*
 * Answers a battle start with the race setup: mode flags, boss, girls and passenger, zone,
 * difficulty, race type and ids, track and race info, both cars and users, opponent actions and
 * race zones. Many fields pair a getter with a Has flag, so callers can test presence before
 * reading. Unlike most answers, its Builder can set Passenger and both car infos, and each call
 * returns the Builder.
 */
using System.Collections.Generic;

public sealed class MsgBattleStartAns : PBMessage<MsgBattleStartAns, MsgBattleStartAns.Builder>
{
	[PBField(1)] public bool IsMultiPlay => Get<bool>();
	[PBField(2)] public int Boss => Get<int>();
	public bool HasBoss => Has();
	[PBField(3)] public int NewGirl => Get<int>();
	public bool HasNewGirl => Has();
	[PBField(4)] public IList<CallScript> CallScriptList => Get<IList<CallScript>>();
	public int CallScriptCount => CallScriptList.Count;
	/// <summary>
	/// GetCallScript(i) indexes CallScriptList, so a valid i runs from 0 to CallScriptCount-1.
	/// </summary>
	public CallScript GetCallScript(int i) => CallScriptList[i];
	[PBField(5)] public int Passenger => Get<int>();
	public bool HasPassenger => Has();
	[PBField(6)] public int GirlAppear => Get<int>();
	public bool HasGirlAppear => Has();
	[PBField(7)] public int ZoneId => Get<int>();
	public bool HasZoneId => Has();
	/// <summary>
	/// RelativeDifficulty is read as EnumBattleDifficulty rather than as an int, and it has its own
	/// Has flag.
	/// </summary>
	[PBField(8)] public EnumBattleDifficulty RelativeDifficulty => Get<EnumBattleDifficulty>();
	public bool HasRelativeDifficulty => Has();
	[PBField(9)] public int RaceType => Get<int>();
	[PBField(10)] public int BuffFlag => Get<int>();
	[PBField(11)] public int BattleId => Get<int>();
	public bool HasBattleId => Has();
	[PBField(12)] public int WRaceId => Get<int>();
	public bool HasWRaceId => Has();
	[PBField(13)] public TrackInfo Track => Get<TrackInfo>();
	public bool HasTrack => Has();
	[PBField(14)] public RaceInfo RaceInfo => Get<RaceInfo>();
	public bool HasRaceInfo => Has();
	[PBField(15)] public int Result => Get<int>();
	[PBField(16)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(17)] public Collections NewCollections => Get<Collections>();
	public bool HasNewCollections => Has();
	[PBField(18)] public int MyPosition => Get<int>();
	public bool HasMyPosition => Has();
	/// <summary>
	/// MyCarInfo and OpponentCarInfo have no Has flag, even though the Builder can set both.
	/// </summary>
	[PBField(19)] public CarInfo MyCarInfo => Get<CarInfo>();
	[PBField(20)] public CarInfo OpponentCarInfo => Get<CarInfo>();
	[PBField(21)] public UserInfo OpponentUserInfo => Get<UserInfo>();
	public bool HasOpponentUserInfo => Has();
	[PBField(22)] public string OpponentName => Get<string>();
	public bool HasOpponentName => Has();
	[PBField(23)] public int PassengerSpecialSkill => Get<int>();
	public bool HasPassengerSpecialSkill => Has();
	[PBField(24)] public int NitroReadyNum => Get<int>();
	[PBField(25)] public RaceActionList OpponentAction => Get<RaceActionList>();
	public bool HasOpponentAction => Has();
	/// <summary>
	/// ForceWin, like NitroReadyNum, has no Has flag.
	/// </summary>
	[PBField(26)] public bool ForceWin => Get<bool>();
	[PBField(27)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();

	public sealed class Builder : PBBuilder<MsgBattleStartAns, Builder>
	{
		public Builder SetPassenger(int v) => Set(v);
		public Builder SetMyCarInfo(CarInfo v) => Set(v);
		/// <summary>
		/// This overload calls Build() on the given CarInfo.Builder and stores the built CarInfo,
		/// and the opponent overload below does the same.
		/// </summary>
		public Builder SetMyCarInfo(CarInfo.Builder v) => Set(v.Build());
		public Builder SetOpponentCarInfo(CarInfo v) => Set(v);
		public Builder SetOpponentCarInfo(CarInfo.Builder v) => Set(v.Build());
	}
}
