/*
 * Answers a finished date with the changes it caused: user info, updated girls, girl memories,
 * dating zone, girl info, graph patch, collections, property set, update data and call scripts.
 * Every object field except GgraphPatch has a Has check, and both lists have Count and indexed
 * getters. The Builder offers no setters.
 */
using System.Collections.Generic;

public sealed class MsgDateResultAns : PBMessage<MsgDateResultAns, MsgDateResultAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public IList<MyGirlInfo> UpdateGirlInfoList => Get<IList<MyGirlInfo>>();
	public int UpdateGirlInfoCount => UpdateGirlInfoList.Count;
	/// <summary>
	/// GetUpdateGirlInfo(i) indexes the list directly, so i must be in the range 0 to
	/// UpdateGirlInfoCount-1.
	/// </summary>
	public MyGirlInfo GetUpdateGirlInfo(int i) => UpdateGirlInfoList[i];
	[PBField(3)] public GirlMemorySet GirlMemorySet => Get<GirlMemorySet>();
	public bool HasGirlMemorySet => Has();
	[PBField(4)] public DatingZoneInfo DateZone => Get<DatingZoneInfo>();
	public bool HasDateZone => Has();
	[PBField(5)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();
	[PBField(6)] public GGraph GgraphPatch => Get<GGraph>();
	[PBField(7)] public Collections NewCollections => Get<Collections>();
	public bool HasNewCollections => Has();
	[PBField(8)] public CharPropertySet PropertySet => Get<CharPropertySet>();
	public bool HasPropertySet => Has();
	[PBField(9)] public UpdateData UpdateData => Get<UpdateData>();
	public bool HasUpdateData => Has();
	[PBField(10)] public IList<CallScript> CallScriptList => Get<IList<CallScript>>();
	public int CallScriptCount => CallScriptList.Count;
	public CallScript GetCallScript(int i) => CallScriptList[i];

	public sealed class Builder : PBBuilder<MsgDateResultAns, Builder>
	{
	}
}
