/// <summary>
/// Answer carrying one MyGirlInfo with its Has flag; the builder has no setters.
/// </summary>
public sealed class MsgGirlExpansionInfoAns : PBMessage<MsgGirlExpansionInfoAns, MsgGirlExpansionInfoAns.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();

	public sealed class Builder : PBBuilder<MsgGirlExpansionInfoAns, Builder>
	{
	}
}
