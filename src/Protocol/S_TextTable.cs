using System.Collections.Generic;

/// <summary>Static data file S_TextTable.pb: the game's texts and the words names may not hold.</summary>
public sealed class S_TextTable : PBMessage<S_TextTable, S_TextTable.Builder>
{
	[PBField(1)] public IList<S_Text> GameTextList => Get<IList<S_Text>>();
	[PBField(2)] public IList<S_Text> ContentTextList => Get<IList<S_Text>>();
	[PBField(3)] public IList<string> ForbiddenList => Get<IList<string>>();

	public sealed class Builder : PBBuilder<S_TextTable, Builder>
	{
	}
}
