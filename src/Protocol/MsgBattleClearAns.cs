/*
 * Answers a battle clear with optional user, girl, car, property and reward data, plus repeated
 * girl updates, call scripts and race zones. Each optional object pairs a getter with a Has flag
 * that tells whether it was sent. The Builder adds no setters, so nothing here can fill these
 * fields.
 */
using System.Collections.Generic;

public sealed class MsgBattleClearAns : PBMessage<MsgBattleClearAns, MsgBattleClearAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MyGirlInfo UnlockGirlInfo => Get<MyGirlInfo>();
	public bool HasUnlockGirlInfo => Has();
	[PBField(3)] public CarInfo MyCarInfo => Get<CarInfo>();
	public bool HasMyCarInfo => Has();
	[PBField(4)] public IList<MyGirlInfo> UpdateGirlInfoList => Get<IList<MyGirlInfo>>();
	/// <summary>
	/// UpdateGirlInfoCount reads the list's Count, and GetUpdateGirlInfo(i) indexes the same list,
	/// so i must be in the range 0 to Count-1.
	/// </summary>
	public int UpdateGirlInfoCount => UpdateGirlInfoList.Count;
	public MyGirlInfo GetUpdateGirlInfo(int i) => UpdateGirlInfoList[i];
	/// <summary>
	/// GgraphPatch has no Has companion, so its presence cannot be checked through this type.
	/// </summary>
	[PBField(5)] public GGraph GgraphPatch => Get<GGraph>();
	[PBField(6)] public CharPropertySet PropertySet => Get<CharPropertySet>();
	public bool HasPropertySet => Has();
	[PBField(7)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(8)] public IList<CallScript> CallScriptList => Get<IList<CallScript>>();
	public int CallScriptCount => CallScriptList.Count;
	public CallScript GetCallScript(int i) => CallScriptList[i];
	/// <summary>
	/// RaceZoneList has no Count or indexed helper, so callers work with the IList directly.
	/// </summary>
	[PBField(9)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();

	public sealed class Builder : PBBuilder<MsgBattleClearAns, Builder>
	{
	}
}
