/// <summary>
/// Game-wide constants.
/// </summary>
public static class GameDefine
{
	/// <summary>
	/// The battle tips, 0-based: TIP_1 is the tip page named "Tip1".
	/// </summary>
	public enum TIP_TYPE
	{
		TIP_1,
		TIP_2,
		TIP_3,
		TIP_4,
		TIP_5,
		TIP_6,
		TIP_7,
	}

	/// <summary>
	/// Bits of a race's clear record: a bonus reached before (low bits) and reached for the first
	/// time in this race (high bits). The result screens read the same bits.
	/// </summary>
	public enum RACE_CLEAR_FLAG
	{
		NoAccident = 1 << 0,
		NoDamage = 1 << 1,
		TimeLimit = 1 << 2,
		BestAccident = 1 << 6,
		BestDamage = 1 << 7,
		BestTime = 1 << 8,
	}
}
