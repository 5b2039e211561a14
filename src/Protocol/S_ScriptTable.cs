using System.Collections.Generic;

/// <summary>Static data file S_ScriptTable.pb: the lines of the girls' scripts.</summary>
public sealed class S_ScriptTable : PBMessage<S_ScriptTable, S_ScriptTable.Builder>
{
	[PBField(1)] public IList<S_Script> ScriptList => Get<IList<S_Script>>();
	public int ScriptCount => ScriptList.Count;
	public S_Script GetScript(int i) => ScriptList[i];

	public sealed class Builder : PBBuilder<S_ScriptTable, Builder>
	{
		public Builder AddScript(S_Script v) => Add(v);
	}
}
