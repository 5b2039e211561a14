/// <summary>
/// Answer carrying a WRaceSet and a MyWRaceRec, each with its own Has flag; the builder adds no
/// setters.
/// </summary>
public sealed class MsgGetWRaceInfoAns : PBMessage<MsgGetWRaceInfoAns, MsgGetWRaceInfoAns.Builder>
{
	[PBField(1)] public WRaceSet WraceSet => Get<WRaceSet>();
	public bool HasWraceSet => Has();
	[PBField(2)] public MyWRaceRec MyWRaceRec => Get<MyWRaceRec>();
	public bool HasMyWRaceRec => Has();

	public sealed class Builder : PBBuilder<MsgGetWRaceInfoAns, Builder>
	{
	}
}
