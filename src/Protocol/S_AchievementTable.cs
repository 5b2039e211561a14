/*
 * Exposes its achievements only as the raw list, with no count or index helpers, so callers read
 * AchievementList directly.
 */
using System.Collections.Generic;

/// <summary>Static data file S_AchievementTable.pb: the achievements.</summary>
public sealed class S_AchievementTable : PBMessage<S_AchievementTable, S_AchievementTable.Builder>
{
	[PBField(1)] public IList<S_Achievement> AchievementList => Get<IList<S_Achievement>>();

	public sealed class Builder : PBBuilder<S_AchievementTable, Builder>
	{
	}
}
