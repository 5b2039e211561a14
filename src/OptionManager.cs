/// <summary>
/// Rendering options tuned from the debug option window: the window steps through the options
/// (omIndex), steps the shown one's value, and applies the values with OptionChanged.
/// </summary>
public static class OptionManager
{
	public static bool useSkyCylinder = true;

	public static readonly string[] optionNames = { "SkyCylinder" };
	/// <summary>Values each option can take: 0 to its count less one.</summary>
	private static readonly int[] valueCounts = { 2 };
	private static readonly int[] values = { 1 };

	public static int omMaxCount = optionNames.Length;
	public static int omIndex = 0;

	/// <summary>Moves the shown option's value by step, wrapping round, and gives it.</summary>
	public static int GetOptionValue(int step)
	{
		int count = valueCounts[omIndex];
		values[omIndex] = ((values[omIndex] + step) % count + count) % count;
		return values[omIndex];
	}

	public static void OptionChanged()
	{
		useSkyCylinder = values[0] != 0;
	}
}
