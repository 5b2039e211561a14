using System.Collections.Generic;

/// <summary>Static data file S_PlayerLevelTable.pb: the player levels, in order.</summary>
public sealed class S_PlayerLevelTable : PBMessage<S_PlayerLevelTable, S_PlayerLevelTable.Builder>
{
	[PBField(1)] public IList<S_PlayerLevel> LevelList => Get<IList<S_PlayerLevel>>();
	public int LevelCount => LevelList.Count;
	public S_PlayerLevel GetLevel(int i) => LevelList[i];

	public sealed class Builder : PBBuilder<S_PlayerLevelTable, Builder>
	{
	}
}
