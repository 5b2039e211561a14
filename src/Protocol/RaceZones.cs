/*
 * Wraps a list of RaceZoneInfo messages with a count and an index lookup. Its Builder sets, adds
 * and reads zones through Msg.
 */
using System.Collections.Generic;

public sealed class RaceZones : PBMessage<RaceZones, RaceZones.Builder>
{
	[PBField(1)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();
	public int RaceZoneCount => RaceZoneList.Count;
	/// <summary>
	/// Returns null instead of failing when i is past the end: with 3 zones, GetRaceZone(3) is
	/// null. A negative index still reaches the indexer, and the builder's GetRaceZone has no such
	/// check.
	/// </summary>
	public RaceZoneInfo GetRaceZone(int i) => i < RaceZoneList.Count ? RaceZoneList[i] : null;

	public sealed class Builder : PBBuilder<RaceZones, Builder>
	{
		public int RaceZoneCount => Msg.RaceZoneList.Count;
		public RaceZoneInfo GetRaceZone(int i) => Msg.RaceZoneList[i];
		public Builder SetRaceZone(int i, RaceZoneInfo v) => SetAt(i, v);
		public Builder SetRaceZone(int i, RaceZoneInfo.Builder v) => SetAt(i, v.Build());
		public Builder AddRaceZone(RaceZoneInfo v) => Add(v);
		public Builder AddRaceZone(RaceZoneInfo.Builder v) => Add(v.Build());
	}
}
