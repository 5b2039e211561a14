/*
 * Holds an FmBoostStartRarity int and a list of BoostFamiliarity ints, with a count and an indexer
 * that go straight to the list.
 */
using System.Collections.Generic;

public sealed class FmBoostInfo : PBMessage<FmBoostInfo, FmBoostInfo.Builder>
{
	[PBField(1)] public int FmBoostStartRarity => Get<int>();
	[PBField(2)] public IList<int> BoostFamiliarityList => Get<IList<int>>();
	public int BoostFamiliarityCount => BoostFamiliarityList.Count;
	public int GetBoostFamiliarity(int i) => BoostFamiliarityList[i];

	public sealed class Builder : PBBuilder<FmBoostInfo, Builder>
	{
	}
}
