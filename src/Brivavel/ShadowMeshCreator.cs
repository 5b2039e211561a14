using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// Makes the mesh a shadow volume is drawn from: every triangle gets its own corners carrying
	/// the face normal, and every edge two triangles share gets a quad of zero area joining their
	/// corners. The volume shader pushes corners whose normal faces away from the light, which
	/// stretches those quads into the volume's sides.
	/// </summary>
	public static class ShadowMeshCreator
	{
		/// <summary>
		/// offset moves every corner along its face normal, to keep the volume off the surface.
		/// </summary>
		public static Mesh CalculateShadowMesh(Mesh source, float offset)
		{
			Vector3[] v = source.vertices;
			int[] t = source.triangles;
			List<Vector3> verts = new List<Vector3>(t.Length);
			List<Vector3> normals = new List<Vector3>(t.Length);
			List<int> tris = new List<int>(t.Length * 3);

			// Corners are matched by position, so seams of the source mesh do not open the volume.
			// Each open edge keeps the corners of the first face that ran it.
			Dictionary<long, int[]> edges = new Dictionary<long, int[]>();
			Dictionary<Vector3, int> ids = new Dictionary<Vector3, int>();
			for (int f = 0; f + 2 < t.Length; f += 3)
			{
				Vector3 a = v[t[f]], b = v[t[f + 1]], c = v[t[f + 2]];
				Vector3 n = Vector3.Cross(b - a, c - a).normalized;
				int start = verts.Count;
				foreach (Vector3 p in new Vector3[] { a, b, c })
				{
					verts.Add(p + n * offset);
					normals.Add(n);
				}
				tris.Add(start);
				tris.Add(start + 1);
				tris.Add(start + 2);

				for (int e = 0; e < 3; ++e)
				{
					int i0 = Id(ids, v[t[f + e]]);
					int i1 = Id(ids, v[t[f + (e + 1) % 3]]);
					int p0 = start + e, p1 = start + (e + 1) % 3;
					int[] first;
					// The neighbour runs the same edge the other way round: its corners p0, p1 sit
					// at the first face's q1, q0.
					if (edges.TryGetValue(Key(i1, i0), out first))
					{
						edges.Remove(Key(i1, i0));
						int q0 = first[0], q1 = first[1];
						tris.Add(p0); tris.Add(p1); tris.Add(q0);
						tris.Add(p0); tris.Add(q0); tris.Add(q1);
					}
					else
					{
						edges[Key(i0, i1)] = new int[] { p0, p1 };
					}
				}
			}

			Mesh mesh = new Mesh();
			mesh.name = source.name + " shadow";
			mesh.vertices = verts.ToArray();
			mesh.normals = normals.ToArray();
			mesh.triangles = tris.ToArray();
			mesh.RecalculateBounds();
			return mesh;
		}

		private static int Id(Dictionary<Vector3, int> ids, Vector3 p)
		{
			int id;
			if (!ids.TryGetValue(p, out id))
			{
				id = ids.Count;
				ids.Add(p, id);
			}
			return id;
		}

		private static long Key(int a, int b)
		{
			return ((long)a << 32) | (uint)b;
		}
	}
}
