/*
 * Groups S_GirlExpansionCrit entries under one TargetRarity with an ExpansionCoin value.
 * GetSGirlExpansionCrit(i) needs 0 <= i < SGirlExpansionCritCount.
 */
using System.Collections.Generic;

public sealed class S_GirlExpansionCritSet : PBMessage<S_GirlExpansionCritSet, S_GirlExpansionCritSet.Builder>
{
	[PBField(1)] public int TargetRarity => Get<int>();
	[PBField(2)] public IList<S_GirlExpansionCrit> SGirlExpansionCritList => Get<IList<S_GirlExpansionCrit>>();
	public int SGirlExpansionCritCount => SGirlExpansionCritList.Count;
	public S_GirlExpansionCrit GetSGirlExpansionCrit(int i) => SGirlExpansionCritList[i];
	[PBField(3)] public int ExpansionCoin => Get<int>();

	public sealed class Builder : PBBuilder<S_GirlExpansionCritSet, Builder>
	{
	}
}
