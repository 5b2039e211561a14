/*
 * Read-only wrapper around the list of VConst entries, with no lookup by Name.
 */
using System.Collections.Generic;

public sealed class VConstTable : PBMessage<VConstTable, VConstTable.Builder>
{
	[PBField(1)] public IList<VConst> VconstList => Get<IList<VConst>>();

	public sealed class Builder : PBBuilder<VConstTable, Builder>
	{
	}
}
