/*
 * Holds one race zone as a protocol message: zone flags, counters and timers, five lists of
 * RaceInfo and EventRaceRewardInfo entries, and six ScriptFlag integers. Each property carries a
 * PBField number and reads through the inherited Get. List fields come with Count and indexed Get
 * helpers. The nested Builder edits some of these fields through the inherited Set, SetAt, Add and
 * Clear calls, and reads lists back from the message it holds in Msg.
 */
using System.Collections.Generic;

public sealed class RaceZoneInfo : PBMessage<RaceZoneInfo, RaceZoneInfo.Builder>
{
	[PBField(1)] public bool Locked => Get<bool>();
	[PBField(2)] public int ZoneId => Get<int>();
	[PBField(3)] public IList<RaceInfo> RaceList => Get<IList<RaceInfo>>();
	/// <summary>
	/// These helpers wrap the IList directly, so GetRace(i) needs 0 &lt;= i &lt; RaceCount. With 2
	/// races, GetRace(2) fails in the list indexer instead of returning null as
	/// RaceZones.GetRaceZone would.
	/// </summary>
	public int RaceCount => RaceList.Count;
	public RaceInfo GetRace(int i) => RaceList[i];
	/// <summary>
	/// Fields 4 to 6 are three more RaceInfo lists, kept apart from RaceList and from each other.
	/// Each has its own count and index pair with the same bounds rule.
	/// </summary>
	[PBField(4)] public IList<RaceInfo> NewRaceList => Get<IList<RaceInfo>>();
	public int NewRaceCount => NewRaceList.Count;
	public RaceInfo GetNewRace(int i) => NewRaceList[i];
	[PBField(5)] public IList<RaceInfo> ChangeRaceList => Get<IList<RaceInfo>>();
	public int ChangeRaceCount => ChangeRaceList.Count;
	public RaceInfo GetChangeRace(int i) => ChangeRaceList[i];
	[PBField(6)] public IList<RaceInfo> DelRaceList => Get<IList<RaceInfo>>();
	public int DelRaceCount => DelRaceList.Count;
	public RaceInfo GetDelRace(int i) => DelRaceList[i];
	[PBField(7)] public IList<EventRaceRewardInfo> RewardInfoList => Get<IList<EventRaceRewardInfo>>();
	public int RewardInfoCount => RewardInfoList.Count;
	public EventRaceRewardInfo GetRewardInfo(int i) => RewardInfoList[i];
	[PBField(8)] public bool BossCleared => Get<bool>();
	[PBField(9)] public int Progress => Get<int>();
	[PBField(10)] public IList<EventRaceRewardInfo> RewardToReceiveList => Get<IList<EventRaceRewardInfo>>();
	public int RewardToReceiveCount => RewardToReceiveList.Count;
	public EventRaceRewardInfo GetRewardToReceive(int i) => RewardToReceiveList[i];
	[PBField(11)] public int CurrentPoint => Get<int>();
	[PBField(12)] public int ClearCount => Get<int>();
	[PBField(13)] public int State => Get<int>();
	[PBField(14)] public double ExpireTime => Get<double>();
	/// <summary>
	/// Only ExpireTime and DeltaProgress have a Has companion. It is answered by the inherited Has
	/// rather than by the value, so check it before treating a zero as sent.
	/// </summary>
	public bool HasExpireTime => Has();
	[PBField(15)] public int LeftTryCount => Get<int>();
	[PBField(16)] public string Name => Get<string>();
	[PBField(17)] public int ScriptFlag1 => Get<int>();
	[PBField(18)] public int ScriptFlag2 => Get<int>();
	[PBField(19)] public int ScriptFlag3 => Get<int>();
	[PBField(20)] public int ScriptFlag4 => Get<int>();
	[PBField(21)] public int ScriptFlag5 => Get<int>();
	[PBField(22)] public int ScriptFlag6 => Get<int>();
	[PBField(23)] public int DeltaProgress => Get<int>();
	public bool HasDeltaProgress => Has();
	[PBField(24)] public bool IsNew => Get<bool>();

	public sealed class Builder : PBBuilder<RaceZoneInfo, Builder>
	{
		/// <summary>
		/// Setters and adders exist only for the race and reward-info lists. Locked, the other race
		/// lists, BossCleared, RewardToReceive, DeltaProgress and IsNew can only be cleared.
		/// </summary>
		public Builder ClearLocked() => Clear();
		public IList<RaceInfo> RaceList => Msg.RaceList;
		public RaceInfo GetRace(int i) => Msg.RaceList[i];
		public Builder SetRace(int i, RaceInfo v) => SetAt(i, v);
		/// <summary>
		/// The builder overloads call Build on their argument first, then take the same SetAt or
		/// Add path as the message overloads.
		/// </summary>
		public Builder SetRace(int i, RaceInfo.Builder v) => SetAt(i, v.Build());
		public Builder AddRace(RaceInfo v) => Add(v);
		public Builder AddRace(RaceInfo.Builder v) => Add(v.Build());
		public Builder ClearRace() => Clear();
		public Builder ClearNewRace() => Clear();
		public Builder ClearChangeRace() => Clear();
		public Builder ClearDelRace() => Clear();
		public IList<EventRaceRewardInfo> RewardInfoList => Msg.RewardInfoList;
		public EventRaceRewardInfo GetRewardInfo(int i) => Msg.RewardInfoList[i];
		public Builder SetRewardInfo(int i, EventRaceRewardInfo v) => SetAt(i, v);
		public Builder SetRewardInfo(int i, EventRaceRewardInfo.Builder v) => SetAt(i, v.Build());
		public Builder AddRewardInfo(EventRaceRewardInfo v) => Add(v);
		public Builder AddRewardInfo(EventRaceRewardInfo.Builder v) => Add(v.Build());
		public Builder ClearRewardInfo() => Clear();
		public Builder ClearBossCleared() => Clear();
		public Builder ClearRewardToReceive() => Clear();
		public Builder ClearDeltaProgress() => Clear();
		public Builder ClearIsNew() => Clear();
	}
}
