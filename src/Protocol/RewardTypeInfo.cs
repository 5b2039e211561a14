/// <summary>
/// Wraps a single integer RewardType field in its own message.
/// </summary>
public sealed class RewardTypeInfo : PBMessage<RewardTypeInfo, RewardTypeInfo.Builder>
{
	[PBField(1)] public int RewardType => Get<int>();

	public sealed class Builder : PBBuilder<RewardTypeInfo, Builder>
	{
	}
}
