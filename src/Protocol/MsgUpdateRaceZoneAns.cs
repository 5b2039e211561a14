/*
 * Reply whose single field is a list of RaceZoneInfo; it offers no count helper and no indexed
 * getter.
 */
using System.Collections.Generic;

public sealed class MsgUpdateRaceZoneAns : PBMessage<MsgUpdateRaceZoneAns, MsgUpdateRaceZoneAns.Builder>
{
	[PBField(1)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();

	public sealed class Builder : PBBuilder<MsgUpdateRaceZoneAns, Builder>
	{
	}
}
