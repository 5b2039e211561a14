/*
 * Read-only list of disabled int ids, with count and index helpers that go back to the list
 * through Get on each call.
 */
using System.Collections.Generic;

public sealed class StoreSet : PBMessage<StoreSet, StoreSet.Builder>
{
	[PBField(1)] public IList<int> DisabledList => Get<IList<int>>();
	public int DisabledCount => DisabledList.Count;
	public int GetDisabled(int i) => DisabledList[i];

	public sealed class Builder : PBBuilder<StoreSet, Builder>
	{
	}
}
