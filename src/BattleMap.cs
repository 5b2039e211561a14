/// <summary>Race zones of the battle map.</summary>
public static class BattleMap
{
	/// <summary>The first zone after the episodes.</summary>
	public const int Epilogue = 100;

	public enum RaceIndex
	{
		/// <summary>The boss race of a zone comes after its normal races.</summary>
		Boss = 100,
	}
}
