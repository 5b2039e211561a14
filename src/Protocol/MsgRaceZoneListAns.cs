/// <summary>
/// Answer with no fields; its builder has no setters either.
/// </summary>
public sealed class MsgRaceZoneListAns : PBMessage<MsgRaceZoneListAns, MsgRaceZoneListAns.Builder>
{
	public sealed class Builder : PBBuilder<MsgRaceZoneListAns, Builder>
	{
	}
}
