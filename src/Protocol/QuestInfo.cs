/// <summary>
/// One quest with State, Girlid and Questtype as ints, Max and Cur, and four reward amounts. Max
/// and each reward have a Has check, while Cur and the first three fields do not. The builder can
/// change only State, which is an int compared against QuestState after a cast.
/// </summary>
public sealed class QuestInfo : PBMessage<QuestInfo, QuestInfo.Builder>
{
	[PBField(1)] public int State => Get<int>();
	[PBField(2)] public int Girlid => Get<int>();
	[PBField(3)] public int Questtype => Get<int>();
	[PBField(4)] public int Max => Get<int>();
	public bool HasMax => Has();
	[PBField(5)] public int Cur => Get<int>();
	[PBField(6)] public int RewardXP => Get<int>();
	public bool HasRewardXP => Has();
	[PBField(7)] public int RewardCr => Get<int>();
	public bool HasRewardCr => Has();
	[PBField(8)] public int RewardCash => Get<int>();
	public bool HasRewardCash => Has();
	[PBField(9)] public int RewardFamiliarity => Get<int>();
	public bool HasRewardFamiliarity => Has();

	public static class Types
	{
		public enum QuestState
		{
			/// <summary>
			/// Only 1 and 3 have names; a State of 2 cast to this enum prints as the number.
			/// </summary>
			PROCEEDING = 1,
			SUCCESS = 3,
		}

		/// <summary>
		/// This enum declares no members, so any Questtype value cast to it prints as a bare
		/// number.
		/// </summary>
		public enum QuestType
		{
		}
	}

	public sealed class Builder : PBBuilder<QuestInfo, Builder>
	{
		public Builder SetState(int v) => Set(v);
	}
}
