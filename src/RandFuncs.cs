using System.Collections.Generic;

/// <summary>Random numbers from one shared generator.</summary>
public static class RandFuncs
{
	private static readonly System.Random random = new System.Random();

	/// <summary>A number in [0, 1).</summary>
	public static float Rnd()
	{
		return (float)random.NextDouble();
	}

	/// <summary>A whole number in [min, max).</summary>
	public static int RndRange(int min, int max)
	{
		return random.Next(min, max);
	}

	/// <summary>Puts the elements in a random order (Fisher-Yates).</summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; --i)
		{
			int j = random.Next(i + 1);
			T t = list[i];
			list[i] = list[j];
			list[j] = t;
		}
	}
}
