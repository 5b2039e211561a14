/*
 * Read-only wrapper around the repeated CallScript list, with no count or index helpers.
 */
using System.Collections.Generic;

public sealed class ScriptSet : PBMessage<ScriptSet, ScriptSet.Builder>
{
	[PBField(1)] public IList<CallScript> CallScriptList => Get<IList<CallScript>>();

	public sealed class Builder : PBBuilder<ScriptSet, Builder>
	{
	}
}
