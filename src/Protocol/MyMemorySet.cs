/*
 * Set of MyMemoryState entries in field 1, with a count helper but no indexed getter; the builder
 * appends entries or replaces one by index. The nested MEMORY_STATE enum names only the zero
 * value, MEMORY_REWARD.
 */
using System.Collections.Generic;

public sealed class MyMemorySet : PBMessage<MyMemorySet, MyMemorySet.Builder>
{
	[PBField(1)] public IList<MyMemoryState> MemoryList => Get<IList<MyMemoryState>>();
	public int MemoryCount => MemoryList.Count;

	public static class Types
	{
		public enum MEMORY_STATE
		{
			MEMORY_REWARD = 0,
		}
	}

	public sealed class Builder : PBBuilder<MyMemorySet, Builder>
	{
		public Builder SetMemory(int i, MyMemoryState v) => SetAt(i, v);
		public Builder SetMemory(int i, MyMemoryState.Builder v) => SetAt(i, v.Build());
		public Builder AddMemory(MyMemoryState v) => Add(v);
		public Builder AddMemory(MyMemoryState.Builder v) => Add(v.Build());
	}
}
