/// <summary>
/// How each battle car effect changes the value it is applied to.
/// </summary>
public static class CarEffectProc
{
	public delegate void Proc(MyCarEffect effect, ref float value);

	/// <summary>
	/// A GREAT drift charges the booster more by the effect's percent.
	/// </summary>
	public static void GreatNitroProc(MyCarEffect effect, ref float value)
	{
		value *= 1f + effect.Percent / 100f;
	}

	/// <summary>
	/// The PERFECT window is widened by the effect's percent. It is applied on every drift input,
	/// so it works from the window first seen rather than from the already widened one.
	/// </summary>
	public static void CrazyRangeProc(MyCarEffect effect, ref float value)
	{
		if (!effect.HasBaseValue)
		{
			effect.BaseValue = value;
			effect.HasBaseValue = true;
		}
		value = effect.BaseValue * (1f + effect.Percent / 100f);
	}
}
