/// <summary>
/// Holds the same first four fields as WorldTourInfo (IsPreSeason, Month, Year and Season) but has
/// no EndDate or SeasonId.
/// </summary>
public sealed class WorldTourResult : PBMessage<WorldTourResult, WorldTourResult.Builder>
{
	[PBField(1)] public bool IsPreSeason => Get<bool>();
	public bool HasIsPreSeason => Has();
	[PBField(2)] public int Month => Get<int>();
	[PBField(3)] public int Year => Get<int>();
	[PBField(4)] public int Season => Get<int>();

	public sealed class Builder : PBBuilder<WorldTourResult, Builder>
	{
	}
}
