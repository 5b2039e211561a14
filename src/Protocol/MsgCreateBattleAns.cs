/*
 * Returns a repeated RaceZoneInfo list with no count or index helpers and no Builder setters.
 */
using System.Collections.Generic;

public sealed class MsgCreateBattleAns : PBMessage<MsgCreateBattleAns, MsgCreateBattleAns.Builder>
{
	[PBField(1)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();

	public sealed class Builder : PBBuilder<MsgCreateBattleAns, Builder>
	{
	}
}
