/*
 * Read-only list of WRace entries with count and index helpers, plus an optional EndDate stored as
 * a double and a WSeasonId.
 */
using System.Collections.Generic;

public sealed class WRaceSet : PBMessage<WRaceSet, WRaceSet.Builder>
{
	[PBField(1)] public IList<WRace> WRaceList => Get<IList<WRace>>();
	public int WRaceCount => WRaceList.Count;
	public WRace GetWRace(int i) => WRaceList[i];
	[PBField(2)] public double EndDate => Get<double>();
	public bool HasEndDate => Has();
	[PBField(3)] public int WSeasonId => Get<int>();

	public sealed class Builder : PBBuilder<WRaceSet, Builder>
	{
	}
}
