/*
 * Holds GirlMemory records in one list. The Builder can only append, and the message reads the
 * count and entries straight from the list.
 */
using System.Collections.Generic;

public sealed class GirlMemorySet : PBMessage<GirlMemorySet, GirlMemorySet.Builder>
{
	[PBField(1)] public IList<GirlMemory> GirlMemoryList => Get<IList<GirlMemory>>();
	public int GirlMemoryCount => GirlMemoryList.Count;
	public GirlMemory GetGirlMemory(int i) => GirlMemoryList[i];

	public sealed class Builder : PBBuilder<GirlMemorySet, Builder>
	{
		public Builder AddGirlMemory(GirlMemory v) => Add(v);
		public Builder AddGirlMemory(GirlMemory.Builder v) => Add(v.Build());
	}
}
