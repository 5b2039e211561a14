/// <summary>
/// Current season info: an optional IsPreSeason flag, Month, Year, Season, SeasonId, and an EndDate
/// held as an int, unlike the double dates elsewhere.
/// </summary>
public sealed class WorldTourInfo : PBMessage<WorldTourInfo, WorldTourInfo.Builder>
{
	[PBField(1)] public bool IsPreSeason => Get<bool>();
	public bool HasIsPreSeason => Has();
	[PBField(2)] public int Month => Get<int>();
	[PBField(3)] public int Year => Get<int>();
	[PBField(4)] public int Season => Get<int>();
	[PBField(5)] public int EndDate => Get<int>();
	[PBField(6)] public int SeasonId => Get<int>();

	public sealed class Builder : PBBuilder<WorldTourInfo, Builder>
	{
	}
}
