/// <summary>
/// Holds a clear result: a flag, an optional RewardInfo and a grade, each paired with a Has member.
/// The Builder declares no setters.
/// </summary>
public sealed class ClearInfo : PBMessage<ClearInfo, ClearInfo.Builder>
{
	[PBField(1)] public int Flag => Get<int>();
	public bool HasFlag => Has();
	[PBField(2)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(3)] public int Grade => Get<int>();
	public bool HasGrade => Has();

	public static class Types
	{
		/// <summary>
		/// Grade is read as a plain int. Compare it with these values, which run from SSS at 0 to B
		/// at 4.
		/// </summary>
		public enum EnumClearGrade
		{
			SSS = 0,
			SS = 1,
			S = 2,
			A = 3,
			B = 4,
		}
	}

	public sealed class Builder : PBBuilder<ClearInfo, Builder>
	{
	}
}
