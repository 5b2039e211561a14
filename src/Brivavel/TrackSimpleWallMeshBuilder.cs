/*
 * Builds thin walls along both sides of the track as a set of separate mesh pieces. GetMeshCount
 * fills rangeData lazily through CalculateData, which stores each piece's track range, centre-line
 * points, side points, height and UV pairs; every other method indexes rangeData and relies on
 * that having run first. CreateMesh and OnMeshCreated make one GameObject per piece, with a
 * renderer and an empty mesh, parented under the track node at the piece's mid distance, and
 * Generate then fills that mesh. Right-side pieces come before left-side ones in rangeData.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brivavel
{
	/// <summary>
	/// TrackSimpleWallMeshBuilder
	/// </summary>
	public class TrackSimpleWallMeshBuilder : TrackMeshBuilderBase
	{
		protected TrackThemeBase trackTheme;
		protected ITrackNodeAccess nodeAccess;

		protected List<TrackSimpleWallMeshRange> rangeData;
		
		/// <summary>
		/// Looked up when each builder is constructed; callers can overwrite it before meshes are
		/// created.
		/// </summary>
		public int Layer = LayerMask.NameToLayer("OcclusionCullee");
		
		public TrackSimpleWallMeshBuilder(TrackThemeBase theme, ITrackNodeAccess na)
		{
			trackTheme = theme;
			nodeAccess = na;
		}
		
		public Material MaterialInstance { get; set; }
		public string Material { get; set; }
		
		public float Offset { get; set; }		// [m] Offset the position of mesh.
		public float Height { get; set; }		// [m] wall height is this and 2 meter more.

		protected override string GetMeshName(int index)
		{
			return "SWall " + index;
		}
		
		protected override int GetMeshCount()
		{
			// With fewer than two points there is no segment to build, so no data is calculated.
			if (data.Points.Count < 2)
				return 0;

			// (for debug) resume wall metadata built in Unity Editor.
			if (rangeData == null || rangeData.Count == 0)
				CalculateData();
			
			return rangeData.Count;
		}
		
		protected override GameObject CreateMesh(GameObject parent, int index)
		{
			GameObject meshGO = new GameObject(GetMeshName(index));
			TrackSimpleWallMeshRange range = rangeData[index];
			// @NOTE: LODButteler の子にはしない。軽くて済むので、常に表示
			GameObject node = nodeAccess.GetNode((range.End + range.Start) * 0.5f);
			meshGO.transform.parent = node.transform;
			OnMeshCreated(meshGO, index);
			return meshGO;
		}
		
		protected override void OnMeshCreated(GameObject meshGO, int index)
		{
			TrackSimpleWallMeshRange range = rangeData[index];
			
			MeshRenderer renderer = meshGO.AddComponent<MeshRenderer>();
			
			Material mat = null;
			
			// A supplied MaterialInstance wins; otherwise the material is loaded by its name and
			// its shader reassigned.
			if (MaterialInstance != null)
			{
				mat = MaterialInstance;
			}
			else
			{
				mat = ResourceManager.Instance.Load(Material) as Material;
				Utility.ReassignShader(mat);				// hack
			}
			
			renderer.material = mat;
			renderer.castShadows = false;
			renderer.receiveShadows = true;

			Mesh mesh = new Mesh();
			MeshFilter filter = meshGO.AddComponent<MeshFilter>();
			filter.sharedMesh = mesh;

			meshGO.layer = Layer;
			meshGO.isStatic = true;
		}
		
		protected override void ClearMeshes(GameObject parent)
		{
			// Matches are collected first and destroyed afterwards, because destroying during the
			// index loop would shift the remaining children and skip some.
			List<GameObject> garbage = new List<GameObject>();

			Transform trans = parent.transform;
			int count = trans.childCount;
			for (int i = 0; i < count; ++i)
			{
				Transform child = trans.GetChild(i);
				// The prefix matches the names GetMeshName produces.
				if (child.gameObject.name.StartsWith("SWall"))
					garbage.Add(child.gameObject);
			}
			
			foreach (GameObject g in garbage)
				MonoBehaviour.DestroyImmediate(g);
		}
			
		/// <summary>
		/// (一時対処)ウォールの座標と高さの計算結果をキャッシュのために保存する。
		/// </summary>
		protected void CalculateData()
		{			
			rangeData = new List<TrackSimpleWallMeshRange>();
			
			float roadWidth = trackTheme.RoadWidth;
			float extendWidth = trackTheme.ExtendRoadWidth;
			float roadblockWidth = trackTheme.RoadBlockWidth;
			
			float offset = Offset;
			// Negated here so that YBias below receives RoadBias itself.
			float baseHeight = -trackTheme.RoadBias;
			
			bool useNoSidewalls = true;
			// Example: RoadWidth 5, ExtendRoadWidth 1, RoadBlockWidth 0.4 and Offset 0.5 give 6.7
			// on the right and -6.7 on the left.
			float wallOffset = roadWidth + extendWidth + roadblockWidth * 0.5f + offset;
			CalculateWall(wallOffset, baseHeight, TrackHWWallOrientation.RIGHT, useNoSidewalls);
			
			// The left side mirrors the right about the centre line.
			wallOffset = -roadWidth - extendWidth - roadblockWidth * 0.5f - offset;
			CalculateWall(wallOffset, baseHeight, TrackHWWallOrientation.LEFT, useNoSidewalls);
					
		}
		
		private void CalculateWall(float offset, float baseHeight, 
		                              TrackHWWallOrientation orient, bool bNoSideWalls)
		{
			// This is the signed offset from the centre line, so left walls use a negative value.
			float roadWidth = offset;
			float wallHeight = Height;
			// With step 0.25, V advances one unit for every 4 m of centre line.
			float uvSection = 4;
						
			TrackRange allRangeList = trackTheme.GetRoadRanges();			// empty or all.
			TrackRange rangeList = SplitRanges(allRangeList);
			
			for(int i = 0; i < allRangeList.Ranges.Count; i++)
			{
				/* 分割を解決した上で、左右のジオメトリ座標を計算する*/
				float s = allRangeList.Ranges[i].Start;
				float e = allRangeList.Ranges[i].End;
				
				List<Vector3> fullpoints;
				data.GenerateRangedMidPoints(out fullpoints, s, e);
				YBias(fullpoints, -baseHeight);
						
				// Points at the signed offset beside the centre line; these form the wall's base
				// line on either side.
				List<Vector3> leftPoints = data.GenerateSidePoints(fullpoints, roadWidth, true);
				
				List<float> uv = new List<float>();
				
				float last = 0;		// going to be 0
				float step = 1.0f / uvSection;
				
				for(int k = 0; k < fullpoints.Count - 1; k++)
				{
					Vector3 vStart = fullpoints[k];
					Vector3 vEnd = fullpoints[k + 1];
					float len = (vStart - vEnd).magnitude;
					// Example: a 6 m segment starting at V 0 ends at 1.5, and the next segment
					// starts at 0.5.
					float uvEnd = last + len * step;
					
					// Two entries per segment, so uv holds 2 × (points − 1) values, which the
					// slice below relies on.
					uv.Add(last);
					uv.Add(uvEnd);
					
					// fractional part
					last = uvEnd - Mathf.Floor(uvEnd);
					
				}
				
				
				/* 分割後の区間ごとの手続きを行う */
				for(int j = 0; j < rangeList.Ranges.Count; j++)
				{
					TrackRange.Range r = rangeList.Ranges[j];
					
					// 一部区間でも含んでいれば実処理に移る
					if(r.Start > s && r.End < e
						|| (r.End > s && r.Start < e))
					{
						int trim_s, trim_e;
						data.CalculateRangeIndex(fullpoints, s, e, r.Start, r.End, out trim_s, out trim_e);
						
						TrackSimpleWallMeshRange meshRange = new TrackSimpleWallMeshRange();			
						meshRange.Orientation = orient;
						meshRange.Start = rangeList.Ranges[j].Start;
						meshRange.End = rangeList.Ranges[j].End;
						meshRange.WallHeight = wallHeight;
							
						meshRange.isLeft = orient == TrackHWWallOrientation.LEFT ? true : false;
						
						// Indices are inclusive: trim_s 3 and trim_e 7 give 5 points, 4 segments,
						// and a UV slice of 8 values starting at 6.
						int count = trim_e - trim_s + 1;
						meshRange.MidPoints = fullpoints.GetRange(trim_s, count);
						meshRange.LeftPoints = leftPoints.GetRange(trim_s, count);					
						meshRange.UV = uv.GetRange(trim_s * 2,(count - 1) * 2);
						
						rangeData.Add(meshRange);
					}
				}
			}					
		}
		
		/// <summary>
		/// Create the mesh for Wall
		/// </summary>
		/// <param name="GO"></param>
		/// <param name="index"></param>
		protected override void Generate(GameObject GO, int index)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> indices = new List<int>();
			List<Color> colors = new List<Color>();
			List<Vector3> points = new List<Vector3>();
			
			TrackSimpleWallMeshRange range = rangeData[index];
						
			// Each segment becomes one vertical quad: bottom and top at point i, then bottom and
			// top at point i + 1.
			for(int i = 0; i < range.LeftPoints.Count - 1; i++)
			{
				Vector3 vL1 = range.LeftPoints[i];
				Vector3 vL2 = vL1 + new Vector3(0, range.WallHeight, 0);
				
				Vector3 vR1 = range.LeftPoints[i + 1];
				Vector3 vR2 = vR1 + new Vector3(0, range.WallHeight, 0);
				
				int o = vertices.Count;
				
				vertices.Add(vL1);
				vertices.Add(vL2);
				vertices.Add(vR1);
				vertices.Add(vR2);
				
				float v0 = range.UV[i * 2];
				float v1 = range.UV[i * 2 + 1];
				
				// U runs from bottom (0) to top (1) and V runs along the track.
				uvs.Add(new Vector2(0, v0));
				uvs.Add(new Vector2(1, v0));
				uvs.Add(new Vector2(0, v1));
				uvs.Add(new Vector2(1, v1));
				
				// The winding is reversed for left walls so the front face flips with the mirrored
				// side.
				if (!range.isLeft)
				{
					indices.Add(o);
					indices.Add(o + 2);
					indices.Add(o + 1);
					indices.Add(o + 1);
					indices.Add(o + 2);
					indices.Add(o + 3);
				}
				else
				{
					indices.Add(o);
					indices.Add(o + 1);
					indices.Add(o + 2);
					indices.Add(o + 1);
					indices.Add(o + 3);
					indices.Add(o + 2);
				}
				
				for (int ic = 0; ic < 4; ic++)
				{
					colors.Add(Color.white);
				}
			}

			Transform trans = GO.transform;
			Bounds b = CalclulateBounds(vertices);
			Vector3 center = b.center;
			// Vertices are shifted so the mesh origin sits at its bounds centre, and the object is
			// moved there to keep the wall in place.
			trans.localPosition = b.center;
			for (int i = 0; i < vertices.Count; i++)
			{
				vertices[i] = vertices[i] - center;
			}
			
			Mesh mesh = GO.GetComponent<MeshFilter>().sharedMesh;
			
			// Clearing first lets the new vertex array be set before triangles that index into it.
			mesh.Clear(false);
			mesh.vertices = vertices.ToArray();
			mesh.triangles = indices.ToArray();
			mesh.uv = uvs.ToArray();
			
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
		}
	}
}
