/// <summary>
/// Answer carrying a WorldTourInfo, two WorldTourRecord fields and a WorldTourResult; only the
/// first three have Has flags.
/// </summary>
public sealed class MsgOpenWorldTourAns : PBMessage<MsgOpenWorldTourAns, MsgOpenWorldTourAns.Builder>
{
	[PBField(1)] public WorldTourInfo WorldTour => Get<WorldTourInfo>();
	public bool HasWorldTour => Has();
	[PBField(2)] public WorldTourRecord MyWorldTour => Get<WorldTourRecord>();
	public bool HasMyWorldTour => Has();
	/// <summary>
	/// MyWorldTourResult shares the WorldTourRecord type with field 2 and is told apart only by
	/// field number 3.
	/// </summary>
	[PBField(3)] public WorldTourRecord MyWorldTourResult => Get<WorldTourRecord>();
	public bool HasMyWorldTourResult => Has();
	[PBField(4)] public WorldTourResult WorldTourResult => Get<WorldTourResult>();

	public sealed class Builder : PBBuilder<MsgOpenWorldTourAns, Builder>
	{
	}
}
