/// <summary>
/// Pairs an ItemInfo with a RecommendNum count and a RewardName string. Its Builder adds no
/// setters.
/// </summary>
public sealed class RecommendRewardInfo : PBMessage<RecommendRewardInfo, RecommendRewardInfo.Builder>
{
	[PBField(1)] public ItemInfo ItemInfo => Get<ItemInfo>();
	[PBField(2)] public int RecommendNum => Get<int>();
	[PBField(3)] public string RewardName => Get<string>();

	public sealed class Builder : PBBuilder<RecommendRewardInfo, Builder>
	{
	}
}
