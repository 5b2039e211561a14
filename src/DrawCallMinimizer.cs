/*
 * Merges the enabled static meshes under a root into new combined meshes, one per material and
 * layer pair and up to MaxVertices each, and switches off the renderers it took. Build walks the
 * hierarchy through Collect, which passes each mesh to Add in the root's local space. Build then
 * creates a child of the root at identity for each batch, so the geometry stays where it was.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cuts draw calls under a root: the static meshes below it that share a material are merged into
/// one mesh per material under the root, and their own renderers are turned off. Objects the
/// exclusion rule accepts, and everything below them, are left as they are.
/// </summary>
public class DrawCallMinimizer
{
	public delegate bool ApplyExclusionRule(GameObject GO);
	public ApplyExclusionRule ApplyExclusionRuleDelegate;

	/// <summary>
	/// Meshes over this many vertices are split into several merged meshes.
	/// </summary>
	public int MaxVertices = 65000;

	private class Batch
	{
		public Material material;
		public int layer;
		public List<Vector3> vertices = new List<Vector3>();
		public List<Vector3> normals = new List<Vector3>();
		public List<Vector2> uv = new List<Vector2>();
		public List<Color> colors = new List<Color>();
		public List<int> triangles = new List<int>();
	}

	public void Build(GameObject root)
	{
		Matrix4x4 toRoot = root.transform.worldToLocalMatrix;
		List<Batch> batches = new List<Batch>();
		Collect(root, root, toRoot, batches);
		for (int i = 0; i < batches.Count; ++i)
		{
			Batch b = batches[i];
			GameObject go = new GameObject("Combined " + i);
			go.layer = b.layer;
			go.transform.parent = root.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			Mesh mesh = new Mesh();
			mesh.vertices = b.vertices.ToArray();
			mesh.normals = b.normals.ToArray();
			mesh.uv = b.uv.ToArray();
			mesh.colors = b.colors.ToArray();
			mesh.triangles = b.triangles.ToArray();
			mesh.RecalculateBounds();
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<MeshRenderer>().sharedMaterial = b.material;
		}
	}

	private void Collect(GameObject root, GameObject go, Matrix4x4 toRoot, List<Batch> batches)
	{
		// The root itself is never excluded. Returning here skips the whole subtree below an
		// excluded object.
		if (go != root && ApplyExclusionRuleDelegate != null && ApplyExclusionRuleDelegate(go))
			return;

		MeshFilter filter = go.GetComponent<MeshFilter>();
		MeshRenderer renderer = go.GetComponent<MeshRenderer>();
		if (filter != null && renderer != null && renderer.enabled && filter.sharedMesh != null && renderer.sharedMaterial != null)
		{
			Add(filter.sharedMesh, renderer.sharedMaterial, go.layer, toRoot * go.transform.localToWorldMatrix, batches);
			// Turning the source renderer off hides the original, and it also keeps a second Build
			// from merging the same mesh again.
			renderer.enabled = false;
		}

		Transform t = go.transform;
		for (int i = 0, n = t.childCount; i < n; ++i)
			Collect(root, t.GetChild(i).gameObject, toRoot, batches);
	}

	private void Add(Mesh mesh, Material material, int layer, Matrix4x4 m, List<Batch> batches)
	{
		Vector3[] v = mesh.vertices;
		Batch b = null;
		foreach (Batch candidate in batches)
		{
			// The first batch with the same material and layer and enough room takes the mesh. A
			// batch at 60000 vertices cannot take an 8000-vertex mesh, so another batch is opened.
			if (candidate.material == material && candidate.layer == layer && candidate.vertices.Count + v.Length <= MaxVertices)
			{
				b = candidate;
				break;
			}
		}
		if (b == null)
		{
			b = new Batch { material = material, layer = layer };
			batches.Add(b);
		}

		Vector3[] n = mesh.normals;
		Vector2[] uv = mesh.uv;
		Color[] c = mesh.colors;
		int start = b.vertices.Count;
		for (int i = 0; i < v.Length; ++i)
		{
			b.vertices.Add(m.MultiplyPoint3x4(v[i]));
			// Channels the source lacks get defaults (up for normals, zero for uv, white for
			// colors), so every list keeps one entry per vertex.
			b.normals.Add(n.Length == v.Length ? m.MultiplyVector(n[i]).normalized : Vector3.up);
			b.uv.Add(uv.Length == v.Length ? uv[i] : Vector2.zero);
			b.colors.Add(c.Length == v.Length ? c[i] : Color.white);
		}
		// Indices shift by the number of vertices already in the batch: for a mesh added after 24
		// vertices, index 0 is stored as 24.
		foreach (int index in mesh.triangles)
			b.triangles.Add(start + index);
	}
}
