using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// Splits a simple polygon (or one whose holes are joined in by cuts walked both ways), given
	/// as points on the ground plane (x, then world z), into triangles by clipping ears. The
	/// triangles wind clockwise on that plane, so a mesh built from them with the points at
	/// (x, height, z) faces up.
	/// </summary>
	public class Triangulator
	{
		private readonly Vector2[] points;

		public Triangulator(Vector2[] points)
		{
			this.points = points;
		}

		/// <summary>
		/// Three indices into the points per triangle; fewer than three points give none.
		/// </summary>
		public int[] Triangulate()
		{
			List<int> result = new List<int>();
			int n = points.Length;
			if (n < 3)
			{
				return result.ToArray();
			}

			// Work on the outline counter-clockwise.
			List<int> v = new List<int>(n);
			bool ccw = SignedArea() > 0f;
			for (int i = 0; i < n; ++i)
			{
				v.Add(ccw ? i : n - 1 - i);
			}

			int guard = 0;
			while (v.Count > 3 && guard < n * n)
			{
				guard++;
				bool clipped = false;
				for (int i = 0, count = v.Count; i < count; ++i)
				{
					int a = v[(i + count - 1) % count];
					int b = v[i];
					int c = v[(i + 1) % count];
					if (!IsEar(v, a, b, c))
					{
						continue;
					}
					AddTriangle(result, a, b, c);
					v.RemoveAt(i);
					clipped = true;
					break;
				}
				if (!clipped)
				{
					// Only degenerate outlines get here: clip the first corner so the loop ends.
					AddTriangle(result, v[v.Count - 1], v[0], v[1]);
					v.RemoveAt(0);
				}
			}
			if (v.Count == 3)
			{
				AddTriangle(result, v[0], v[1], v[2]);
			}
			return result.ToArray();
		}

		private float SignedArea()
		{
			float area = 0f;
			for (int i = 0, n = points.Length; i < n; ++i)
			{
				Vector2 p = points[i];
				Vector2 q = points[(i + 1) % n];
				area += p.x * q.y - q.x * p.y;
			}
			return area * 0.5f;
		}

		private static float Cross(Vector2 a, Vector2 b, Vector2 c)
		{
			return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
		}

		private bool IsEar(List<int> v, int a, int b, int c)
		{
			Vector2 pa = points[a];
			Vector2 pb = points[b];
			Vector2 pc = points[c];
			if (Cross(pa, pb, pc) <= 0f)
			{
				return false;
			}
			for (int i = 0, count = v.Count; i < count; ++i)
			{
				int k = v[i];
				if (k == a || k == b || k == c)
				{
					continue;
				}
				Vector2 p = points[k];
				// A hole's joining cut walks its ends twice; their copies do not block an ear.
				if (p == pa || p == pb || p == pc)
				{
					continue;
				}
				if (Cross(pa, pb, p) >= 0f && Cross(pb, pc, p) >= 0f && Cross(pc, pa, p) >= 0f)
				{
					return false;
				}
			}
			return true;
		}

		// The corners come counter-clockwise; they are written clockwise.
		private static void AddTriangle(List<int> result, int a, int b, int c)
		{
			result.Add(a);
			result.Add(c);
			result.Add(b);
		}
	}
}
