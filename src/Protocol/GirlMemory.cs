/*
 * Holds the memory states for one Girlid as a list of MemoryState entries. The Builder sets the id
 * and appends entries through AddMemory, building a MemoryState.Builder at call time when given
 * one.
 */
using System.Collections.Generic;

public sealed class GirlMemory : PBMessage<GirlMemory, GirlMemory.Builder>
{
	[PBField(1)] public int Girlid => Get<int>();
	[PBField(2)] public IList<MemoryState> MemoryList => Get<IList<MemoryState>>();
	public int MemoryCount => MemoryList.Count;
	public MemoryState GetMemory(int i) => MemoryList[i];

	public sealed class Builder : PBBuilder<GirlMemory, Builder>
	{
		public Builder SetGirlid(int v) => Set(v);
		public Builder AddMemory(MemoryState v) => Add(v);
		public Builder AddMemory(MemoryState.Builder v) => Add(v.Build());
	}
}
