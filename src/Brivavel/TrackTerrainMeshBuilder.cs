/*
 * Builds a single flat ground mesh from the shared quadtree: each node at level 3 or deeper that
 * holds objects becomes one square at height 0. OnMeshCreated adds the terrain material, an empty
 * mesh and the Ground layer, and Generate fills that mesh. Because GetMeshCount is 1, only the
 * child named "Terrain 0" is created and cleared. The quadtree is expected to be populated by
 * other builders and scatterers before Generate runs.
 */
using UnityEngine;
using System.Collections.Generic;
using QuadTree;

namespace Brivavel
{
	/// <summary>
	/// TrackTerrainMeshBuilder
	/// </summary>
	public class TrackTerrainMeshBuilder : TrackMeshBuilderBase
	{
		protected TrackThemeBase trackTheme;
		private TrackData trackData;
		private TrackQuadTree trackQuadtree;
		
		public TrackTerrainMeshBuilder(TrackThemeBase theme, TrackData data, TrackQuadTree quadtree)
		{
			trackTheme = theme;
			trackData = data;
			trackQuadtree = quadtree;
		}
		
		protected override string GetMeshName(int index)
		{
			return "Terrain " + index;
		}
	
		protected override void Generate(GameObject GO, int index)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> indices = new List<int>();
			List<Color> colors = new List<Color>();
			
			GenerateTerrainGeometry(vertices, uvs, indices, colors);
			
			Mesh mesh = GO.GetComponent<MeshFilter>().sharedMesh;			
			mesh.Clear(false);
			mesh.vertices = vertices.ToArray();
			mesh.triangles = indices.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.colors = colors.ToArray();
			
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
		}
		
		protected override void ClearMeshes(GameObject parent)
		{
			// Only this one child is removed, matching the single mesh this builder creates.
			Transform t = parent.transform.FindChild(GetMeshName(0));
			if (t != null)
				MonoBehaviour.DestroyImmediate(t.gameObject);
		}
		
		protected override int GetMeshCount()
		{
			return 1;
		}
		
		protected override void OnMeshCreated(GameObject meshGO, int index)
		{
			string terrain = trackTheme.TerrainMaterial;

			MeshRenderer renderer = meshGO.AddComponent<MeshRenderer>();
			renderer.material = ResourceManager.Instance.Load(terrain) as Material;
			renderer.castShadows = false;
			renderer.receiveShadows = true;

			Mesh mesh = new Mesh();
			MeshFilter filter = meshGO.AddComponent<MeshFilter>();
			filter.sharedMesh = mesh;
			meshGO.layer = LayerMask.NameToLayer("Ground");
			meshGO.isStatic = true;
		}
		
		private void GenerateTerrainGeometry(List<Vector3> verts,
		                                     List<Vector2> uvs, List<int> tris, List<Color> colors)
		{
			float height = 0.0f;
			
			List<QuadNode> allChildren = trackQuadtree.GetAllNodes();
			
			int count = allChildren.Count;
			// Capacity is an upper bound, since skipped nodes add nothing.
			verts.Capacity = count * 4;
			uvs.Capacity = count * 4;
			tris.Capacity = count * 6;
			colors.Capacity = count * 4;
			
			foreach (QuadNode child in allChildren)
			{
				if (child.Level < 3)
					continue;
				
				// target at leaf only.
				if (child.Objects == null || child.Objects.Count == 0)
					continue;
				
				int quadVertCount = verts.Count;
				// The rectangle's x maps to world X and its y to world Z.
				Rect boundRect = child.Bounds;
				
				verts.Add(new Vector3(boundRect.xMin, height, boundRect.yMin));
				verts.Add(new Vector3(boundRect.xMax, height, boundRect.yMin));
				verts.Add(new Vector3(boundRect.xMin, height, boundRect.yMax));
				verts.Add(new Vector3(boundRect.xMax, height, boundRect.yMax));
				
				// Every quad maps the full texture, so it repeats once per node.
				uvs.Add(new Vector2(0, 0));
				uvs.Add(new Vector2(1, 0));
				uvs.Add(new Vector2(0, 1));
				uvs.Add(new Vector2(1, 1));
				
				// Wound so the quad faces up in Unity's clockwise convention: quadVertCount 8
				// gives triangles 8, 10, 9 and 10, 11, 9.
				tris.Add(quadVertCount);
				tris.Add(quadVertCount + 2);
				tris.Add(quadVertCount + 1);
				tris.Add(quadVertCount+ 2);
				tris.Add(quadVertCount + 3);
				tris.Add(quadVertCount+ 1);
				
				colors.Add(Color.white);
				colors.Add(Color.white);
				colors.Add(Color.white);
				colors.Add(Color.white);
			}
		}
	}
}
