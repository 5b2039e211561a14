/*
 * Carries a list of ints, with a count and an indexer that go straight to the list. The Builder
 * adds nothing.
 */
using System.Collections.Generic;

public sealed class Collections : PBMessage<Collections, Collections.Builder>
{
	[PBField(1)] public IList<int> CollectionList => Get<IList<int>>();
	public int CollectionCount => CollectionList.Count;
	public int GetCollection(int i) => CollectionList[i];

	public sealed class Builder : PBBuilder<Collections, Builder>
	{
	}
}
