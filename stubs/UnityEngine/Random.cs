// Stand-in for the Unity engine (UnityEngine): Random (a seeded generator shared by the game)
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_rng = new System.Random();


		// Integer range: min inclusive, max exclusive (min when max <= min)
		public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
		// Float range: both ends inclusive
		public static float Range(float min, float max) { return min + (max - min) * (float)s_rng.NextDouble(); }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
