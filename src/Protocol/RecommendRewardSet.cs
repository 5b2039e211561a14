/*
 * Holds a list of RecommendRewardInfo entries with a count and an index getter.
 * GetRecommendRewardInfo(i) needs 0 <= i < RecommendRewardInfoCount.
 */
using System.Collections.Generic;

public sealed class RecommendRewardSet : PBMessage<RecommendRewardSet, RecommendRewardSet.Builder>
{
	[PBField(1)] public IList<RecommendRewardInfo> RecommendRewardInfoList => Get<IList<RecommendRewardInfo>>();
	public int RecommendRewardInfoCount => RecommendRewardInfoList.Count;
	public RecommendRewardInfo GetRecommendRewardInfo(int i) => RecommendRewardInfoList[i];

	public sealed class Builder : PBBuilder<RecommendRewardSet, Builder>
	{
	}
}
