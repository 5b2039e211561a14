// Stand-in for the Unity engine (UnityEngine): Mesh, keeping its arrays and computing normals and bounds
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Vector2[] m_uv2 = new Vector2[0];
		Color[] m_colors = new Color[0];
		readonly List<int[]> m_subMeshes = new List<int[]> { new int[0] };
		Bounds m_bounds;

		public Mesh() { name = ""; }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices
		{
			get { return Copy(m_vertices); }
			set
			{
				m_vertices = Copy(value);
				if (m_normals.Length != m_vertices.Length) m_normals = new Vector3[0];
				if (m_uv.Length != m_vertices.Length) m_uv = new Vector2[0];
				if (m_uv2.Length != m_vertices.Length) m_uv2 = new Vector2[0];
				if (m_colors.Length != m_vertices.Length) m_colors = new Color[0];
			}
		}
		public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Checked(value, "normals"); } }
		public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Checked(value, "uv"); } }
		// The second texture coordinates (the old name)
		public Vector2[] uv1 { get { return Copy(m_uv2); } set { m_uv2 = Checked(value, "uv1"); } }
		public Color[] colors { get { return Copy(m_colors); } set { m_colors = Checked(value, "colors"); } }

		T[] Checked<T>(T[] a, string what)
		{
			a = Copy(a);
			if (a.Length != 0 && a.Length != m_vertices.Length)
			{
				Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return new T[0];
			}
			return a;
		}

		// All sub-meshes' triangles; setting makes one sub-mesh and recalculates the bounds
		public int[] triangles
		{
			get
			{
				var all = new List<int>();
				foreach (int[] s in m_subMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set
			{
				int[] t = CheckedTriangles(value);
				if (t == null) return;
				m_subMeshes.Clear();
				m_subMeshes.Add(t);
				RecalculateBounds();
			}
		}

		int[] CheckedTriangles(int[] t)
		{
			t = Copy(t);
			if (t.Length % 3 != 0)
			{
				Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
				return null;
			}
			foreach (int i in t)
			{
				if (i < 0 || i >= m_vertices.Length)
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
					return null;
				}
			}
			return t;
		}

		public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

		public void Clear() { Clear(true); }
		/// <summary>
		/// keepVertexLayout is ignored here, so every array, the sub-meshes and the bounds are
		/// reset the same way either way. In Unity the flag decides whether the vertex attribute
		/// layout is kept.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_uv = new Vector2[0];
			m_uv2 = new Vector2[0];
			m_colors = new Color[0];
			m_subMeshes.Clear();
			m_subMeshes.Add(new int[0]);
			m_bounds = new Bounds();
		}

		/// <summary>
		/// This stub has an empty body. In Unity it marks the mesh as one that will be updated
		/// often, so its buffers are set up for that.
		/// </summary>
		public void MarkDynamic() { }

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			var b = new Bounds();
			b.SetMinMax(min, max);
			m_bounds = b;
		}

		// Each vertex gets the sum of its triangles' normals weighted by their area, normalized
		public void RecalculateNormals()
		{
			var n = new Vector3[m_vertices.Length];
			foreach (int[] tris in m_subMeshes)
			{
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					int a = tris[i], b = tris[i + 1], c = tris[i + 2];
					Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
					n[a] += face;
					n[b] += face;
					n[c] += face;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_normals = n;
		}
	}
}
