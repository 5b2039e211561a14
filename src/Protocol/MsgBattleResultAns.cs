/*
 * Answers a finished race with everything the race can change: rewards, unlocked or updated girls,
 * graph patch, script state, collections, world race and tour records, dating zone, cars, items,
 * and the times and speeds both sides reached. Most object fields come with a Has flag that
 * separates a sent value from an absent one, while plain numbers and a few objects have none.
 * Repeated fields are IList values, some with Count and indexed helpers. The Builder adds no
 * setters, so code here only reads this type.
 */
using System.Collections.Generic;

public sealed class MsgBattleResultAns : PBMessage<MsgBattleResultAns, MsgBattleResultAns.Builder>
{
	/// <summary>
	/// RaceType is field 1 here as an int, while the request sends its RaceType as field 2.
	/// </summary>
	[PBField(1)] public int RaceType => Get<int>();
	[PBField(2)] public MyGirlInfo UnlockGirlInfo => Get<MyGirlInfo>();
	public bool HasUnlockGirlInfo => Has();
	[PBField(3)] public GNode Appeared => Get<GNode>();
	public bool HasAppeared => Has();
	[PBField(4)] public GNode Passenger => Get<GNode>();
	public bool HasPassenger => Has();
	[PBField(5)] public GGraph GgraphPatch => Get<GGraph>();
	[PBField(6)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(7)] public ClearInfo ClearRec => Get<ClearInfo>();
	public bool HasClearRec => Has();
	[PBField(8)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	/// <summary>
	/// IsPlayerWin, like IsSubDriver below, has no Has companion, so this type offers no way to
	/// tell an unsent value apart from the value Get returns.
	/// </summary>
	[PBField(9)] public bool IsPlayerWin => Get<bool>();
	[PBField(10)] public RaceInfo Race => Get<RaceInfo>();
	public bool HasRace => Has();
	[PBField(11)] public int NewGirl => Get<int>();
	public bool HasNewGirl => Has();
	[PBField(12)] public TrackInfo Track => Get<TrackInfo>();
	public bool HasTrack => Has();
	[PBField(13)] public IList<CallScript> CallScriptList => Get<IList<CallScript>>();
	public int CallScriptCount => CallScriptList.Count;
	/// <summary>
	/// GetCallScript(i) indexes CallScriptList directly, so i must be in the range 0 to
	/// CallScriptCount-1.
	/// </summary>
	public CallScript GetCallScript(int i) => CallScriptList[i];
	[PBField(14)] public ScriptSet Script => Get<ScriptSet>();
	public bool HasScript => Has();
	[PBField(15)] public ScriptState State => Get<ScriptState>();
	[PBField(16)] public Collections NewCollections => Get<Collections>();
	public bool HasNewCollections => Has();
	[PBField(17)] public WRaceSet WraceSet => Get<WRaceSet>();
	public bool HasWraceSet => Has();
	[PBField(18)] public MyWRaceRec MyWRaceRec => Get<MyWRaceRec>();
	public bool HasMyWRaceRec => Has();
	[PBField(19)] public WorldTourRecord MyWorldTour => Get<WorldTourRecord>();
	public bool HasMyWorldTour => Has();
	[PBField(20)] public DatingZoneInfo DateZone => Get<DatingZoneInfo>();
	public bool HasDateZone => Has();
	[PBField(21)] public CarInfo MyCarInfo => Get<CarInfo>();
	public bool HasMyCarInfo => Has();
	[PBField(22)] public IList<MyGirlInfo> UpdateGirlInfoList => Get<IList<MyGirlInfo>>();
	public int UpdateGirlInfoCount => UpdateGirlInfoList.Count;
	public MyGirlInfo GetUpdateGirlInfo(int i) => UpdateGirlInfoList[i];
	[PBField(23)] public bool Withdraw => Get<bool>();
	public bool HasWithdraw => Has();
	[PBField(24)] public CharPropertySet PropertySet => Get<CharPropertySet>();
	public bool HasPropertySet => Has();
	[PBField(25)] public bool IsSubDriver => Get<bool>();
	[PBField(26)] public UpdateData UpdateData => Get<UpdateData>();
	public bool HasUpdateData => Has();
	[PBField(27)] public RaceActionList RaceAction => Get<RaceActionList>();
	public bool HasRaceAction => Has();
	[PBField(28)] public CarInfo OpponentCarInfo => Get<CarInfo>();
	public bool HasOpponentCarInfo => Has();
	[PBField(29)] public UserInfo OpponentUserInfo => Get<UserInfo>();
	public bool HasOpponentUserInfo => Has();
	/// <summary>
	/// DeltaInfo has no Has check, unlike the object fields around it.
	/// </summary>
	[PBField(30)] public DeltaInfo DeltaInfo => Get<DeltaInfo>();
	/// <summary>
	/// LeftBoost and BoostCompensation are plain ints with no Has flag, and the request reports
	/// LeftBoost as its field 7.
	/// </summary>
	[PBField(31)] public int LeftBoost => Get<int>();
	[PBField(32)] public int BoostCompensation => Get<int>();
	/// <summary>
	/// Among the time and speed numbers, only OpponentTimeRecord has a Has flag and can be checked
	/// before use. MyTimeRecord and the four speeds cannot be checked.
	/// </summary>
	[PBField(33)] public double OpponentTimeRecord => Get<double>();
	public bool HasOpponentTimeRecord => Has();
	[PBField(34)] public double MyTimeRecord => Get<double>();
	/// <summary>
	/// The four speed fields are floats and the time records are doubles, the same types as the
	/// request's LinearMaxSpeed, CornerMaxSpeed and TimeRecord.
	/// </summary>
	[PBField(35)] public float MyMaxSpeed => Get<float>();
	[PBField(36)] public float MyMaxDriftSpeed => Get<float>();
	[PBField(37)] public float OppMaxSpeed => Get<float>();
	[PBField(38)] public float OppMaxDriftSpeed => Get<float>();
	[PBField(39)] public int RetryFuel => Get<int>();
	[PBField(40)] public int RewardWinPoint => Get<int>();
	/// <summary>
	/// RaceZoneList has no count or index helper, unlike the three lists after it, which each offer
	/// only a Count.
	/// </summary>
	[PBField(41)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();
	[PBField(42)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	[PBField(43)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	public int GirlItemInfoCount => GirlItemInfoList.Count;
	[PBField(44)] public IList<SpotSaleInfo> SpotSaleList => Get<IList<SpotSaleInfo>>();
	public int SpotSaleCount => SpotSaleList.Count;

	public sealed class Builder : PBBuilder<MsgBattleResultAns, Builder>
	{
	}
}
