/*
 * Collects S_Collection, S_StoryCollection and S_GirlMemory lists. Collections and memories have
 * count and index helpers. Story collections have only a count, so single entries are read through
 * StoryCollectionList itself.
 */
using System.Collections.Generic;

public sealed class S_GirlMemoryTable : PBMessage<S_GirlMemoryTable, S_GirlMemoryTable.Builder>
{
	[PBField(1)] public IList<S_Collection> CollectionList => Get<IList<S_Collection>>();
	public int CollectionCount => CollectionList.Count;
	public S_Collection GetCollection(int i) => CollectionList[i];
	[PBField(2)] public IList<S_StoryCollection> StoryCollectionList => Get<IList<S_StoryCollection>>();
	public int StoryCollectionCount => StoryCollectionList.Count;
	[PBField(3)] public IList<S_GirlMemory> GirlMemoryList => Get<IList<S_GirlMemory>>();
	public int GirlMemoryCount => GirlMemoryList.Count;
	public S_GirlMemory GetGirlMemory(int i) => GirlMemoryList[i];

	public sealed class Builder : PBBuilder<S_GirlMemoryTable, Builder>
	{
	}
}
