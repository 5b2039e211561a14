/// <summary>
/// Read-only row of ints giving a Reward and Amount for a Rank in a Season, keyed by Rid; it has no
/// setters.
/// </summary>
public sealed class S_WorldTourReward : PBMessage<S_WorldTourReward, S_WorldTourReward.Builder>
{
	[PBField(1)] public int Reward => Get<int>();
	[PBField(2)] public int Amount => Get<int>();
	[PBField(3)] public int Rid => Get<int>();
	[PBField(4)] public int Season => Get<int>();
	[PBField(5)] public int Rank => Get<int>();

	public sealed class Builder : PBBuilder<S_WorldTourReward, Builder>
	{
	}
}
