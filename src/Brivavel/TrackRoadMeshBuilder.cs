/*
 * Turns track geometry ranges into flat road meshes, one GameObject per range. GetMeshCount lazily
 * fills rangeData with one entry per geometry info, adds a second shifted set for double-lane
 * themes, then welds ends to the start and end zones. CreateMesh and Generate both index
 * rangeData, so GetMeshCount must run first. CreateMesh parents each object under the node at the
 * range's middle distance and gives it a renderer and an empty mesh. Generate then fills that mesh
 * with a three-column strip per segment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Brivavel
{
	/// <summary>
	/// 트랙 로드 메쉬
	/// 
	/// 포함된 정보
	/// 
	/// 지형 Div 정보
	/// 트랙 center 정보
	/// 트랙 width 정보
	/// uv 정보
	/// 
	/// 
	/// 메시 생성 정보
	/// 
	/// 컨테이너
	///   분할된 메시
	///     트랜스폼
	///     메시 정보
	///     머터리얼
	///   
	/// UV 정보
	/// </summary>
	public class TrackRoadMeshRange
	{
		/// <summary>
		/// The three point lists run in parallel with one entry per cross-section; UV holds two
		/// along-track values per segment, at 2i and 2i+1.
		/// </summary>
		public float Start;
		public float End;
		public List<Vector3> MidPoints;
		public List<Vector3> LeftPoints;
		public List<Vector3> RightPoints;
		public List<float> UV;
	}
	
	public class TrackRoadMeshBuilder : TrackMeshBuilderBase
	{
		protected TrackThemeBase trackTheme;
		
		protected ITrackNodeAccess nodeAccess;
		
		protected ISceneLightingInfo sceneLighting;
		
		protected ITrackGeometryInfo[] geometryInfos;
		
		protected List<TrackRoadMeshRange> rangeData;
		
		public TrackRoadMeshBuilder(TrackThemeBase theme, ITrackGeometryInfo[] geomInfos, ITrackNodeAccess na, ISceneLightingInfo sl)
		{
			
			trackTheme = theme;
			
			nodeAccess = na;
			
			sceneLighting = sl;
			
			geometryInfos = geomInfos;
			
			MirrorUV = false;
		}
		
		/// <summary>
		/// When set, U goes 0, 1, 0 across the road instead of 0, 0.5, 1, so each half spans the
		/// full texture width and the right half is reflected at the centre line.
		/// </summary>
		public bool MirrorUV { get; set; }
		
		protected override string GetMeshName(int index)
		{
			return "TrackMesh " + index;
		}
		
		protected override int GetMeshCount()
		{
			// Fewer than two track points gives no meshes and leaves rangeData uncomputed.
			if (this.data.Points.Count < 2)
				return 0;
			
			// Range data is built once and cached; it is recomputed only while null or empty.
			if (this.rangeData == null || this.rangeData.Count == 0)
			{
				CalculateData();
			}
			
			return this.rangeData.Count;
		}
		
		protected override GameObject CreateMesh(GameObject parent, int index)
		{
			GameObject meshGO = new GameObject(GetMeshName(index));
			
			var range = rangeData[index];
			
			// The parent node is looked up at the range midpoint, so Start 100 and End 150 give
			// 125.
			GameObject nodeGO = nodeAccess.GetNode((range.End + range.Start) * 0.5f);
			meshGO.transform.parent = nodeGO.transform;
			
			OnMeshCreated(meshGO, index);
			
			return meshGO;
		}
		
		protected override void OnMeshCreated(GameObject meshGO, int index)
		{
			var materialName = trackTheme.Variation != null ? trackTheme.Variation.RoadMaterial : trackTheme.RoadMaterial;
			
			var meshRenderer = meshGO.AddComponent<MeshRenderer>();
			
			meshRenderer.material = ResourceManager.Instance.Load(materialName, null) as Material;
			meshRenderer.castShadows = false;
			meshRenderer.receiveShadows = true;
			
			Mesh mesh = new Mesh();
			
			MeshFilter mf = meshGO.AddComponent<MeshFilter>();
			mf.sharedMesh = mesh;
			
			meshGO.layer = LayerMask.NameToLayer("Ground");
			meshGO.isStatic = true;
		}
		
		protected override void ClearMeshes(GameObject parent)
		{
			List<GameObject> addList = new List<GameObject>();
			
			Transform parentTrans = parent.transform;
			// Matching children are collected first and destroyed afterwards, because
			// DestroyImmediate inside the index loop would shift the remaining child indexes.
			for (int i = 0, imax = parentTrans.childCount; i < imax; i++)
			{
				Transform trans = parentTrans.GetChild(i);
				
				// The prefix matches GetMeshName, so any child whose name starts this way is
				// removed.
				if (trans.gameObject.name.StartsWith("TrackMesh"))
				{
					addList.Add(trans.gameObject);
				}
			}
			
			foreach (var GO in addList)
			{
				GameObject.DestroyImmediate(GO);
			}
		}
		
		protected void CalculateData()
		{
			float width = trackTheme.RoadWidth;
			float width2 = trackTheme.RoadBlockWidth;
			float width3 = trackTheme.ExtendRoadWidth;
			float uvscale = this.data.RoadUVScale;
			
			rangeData = new List<TrackRoadMeshRange>();
			for (int i = 0; i < geometryInfos.Length; i++)
			{
				float f_left = width;
				float f_right = -width;
				ITrackGeometryInfo geomInfo = geometryInfos[i];
				float start = geomInfo.Start;
				float end = geomInfo.End;
				
				TrackRoadMeshRange trackRoadRange = new TrackRoadMeshRange();
				trackRoadRange.Start = geomInfo.Start;
				trackRoadRange.End = geomInfo.End;
				trackRoadRange.MidPoints = geomInfo.GetPointList(0);
				this.YBias(trackRoadRange.MidPoints, trackTheme.RoadBias);
				trackRoadRange.LeftPoints = geomInfo.GetPointList(f_left);
				this.YBias(trackRoadRange.LeftPoints, trackTheme.RoadBias);
				trackRoadRange.RightPoints = geomInfo.GetPointList(f_right);
				this.YBias(trackRoadRange.RightPoints, trackTheme.RoadBias);
				trackRoadRange.UV = geomInfo.GetUVList(20);
				
				rangeData.Add(trackRoadRange);
			}
			
			// Double lane appends a second set after the first, doubling the count; ranges i and
			// i+geometryInfos.Length come from the same geometry info.
			if (trackTheme.RoadType == TrackRoadMeshType.DoubleLane)
			{
				for (int i = 0; i < geometryInfos.Length; i++)
				{
					// The second lane centre sits at -(2*RoadWidth + RoadBlockWidth +
					// 2*ExtendRoadWidth), with edges one RoadWidth either side. Widths 5, 1 and 2
					// give centre -15, left -10 and right -20.
					float f_mid = -width * 2 - width2 - width3 * 2;
					float f_left = width - (width * 2) - width2 - width3 * 2;
					float f_right = -width - (width * 2) - width2 - width3 * 2;
					ITrackGeometryInfo geomInfo = geometryInfos[i];
					float start = geomInfo.Start;
					float end = geomInfo.End;
					
					TrackRoadMeshRange trackRoadRange = new TrackRoadMeshRange();
					trackRoadRange.Start = geomInfo.Start;
					trackRoadRange.End = geomInfo.End;
					trackRoadRange.MidPoints = geomInfo.GetPointList(f_mid);
					this.YBias(trackRoadRange.MidPoints, trackTheme.RoadBias);
					trackRoadRange.LeftPoints = geomInfo.GetPointList(f_left);
					this.YBias(trackRoadRange.LeftPoints, trackTheme.RoadBias);
					trackRoadRange.RightPoints = geomInfo.GetPointList(f_right);
					this.YBias(trackRoadRange.RightPoints, trackTheme.RoadBias);
					trackRoadRange.UV = geomInfo.GetUVList(20);
					
					rangeData.Add(trackRoadRange);
				}
			}
			
			ApplyWeldingPoint();
		}
		
		private void ApplyWeldingPoint()
		{
			bool hasStart = null != trackTheme.StartZoneWeldingPoint;
			bool hasEnd = null != trackTheme.EndZoneWeldingPoint;
			if (!hasEnd && !hasStart)
				return;
			
			for (int i = 0, imax = rangeData.Count; i < imax; i++)
			{
				var range = rangeData[i];
				
				// A range touches the start zone when its Start is within 0.5 of the welding
				// distance. Only its first cross-section is replaced, using offsets 0, +RoadWidth
				// and -RoadWidth for the centre and edges.
				if (hasStart && Mathf.Abs(range.Start - trackTheme.StartZoneWeldingPoint.Distance) < 0.5f)
				{
					range.MidPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.MidPoints[0], 0);
					range.LeftPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.LeftPoints[0], trackTheme.RoadWidth);
					range.RightPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.RightPoints[0], -trackTheme.RoadWidth);
				}
				
				// The same test is applied to End, replacing the last cross-section.
				if (hasEnd && Mathf.Abs(range.End - trackTheme.EndZoneWeldingPoint.Distance) < 0.5f)
				{
					range.MidPoints[range.MidPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.MidPoints[range.MidPoints.Count - 1], 0);
					range.LeftPoints[range.LeftPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.LeftPoints[range.LeftPoints.Count - 1], trackTheme.RoadWidth);
					range.RightPoints[range.RightPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.RightPoints[range.RightPoints.Count - 1], -trackTheme.RoadWidth);
				}
			}
		}
		
		/// <summary>
		/// Each segment gets its own six vertices (left, mid and right at i and i+1) and four
		/// triangles, so neighbouring segments share no vertices and every normal points up. The
		/// vertices are then recentered on their bounds center, which becomes the object's local
		/// position.
		/// </summary>
		protected override void Generate(GameObject GO, int index)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> triangles = new List<int>();
			List<Color> colors = new List<Color>();
			
			var rd = rangeData[index];
			
			Color cleft = Color.white;
			Color cmid = Color.white;
			Color cright = Color.white;
			Color cmidlast = (cleft + cright) * 0.5f;
			
			for (int i = 0, imax = rd.MidPoints.Count - 1; i < imax; i++)
			{
				Vector3 positionLeft = rd.LeftPoints[i];
				Vector3 positionMid = rd.MidPoints[i];
				Vector3 positionRight = rd.RightPoints[i];
				Vector3 positionLeftNext = rd.LeftPoints[i + 1];
				Vector3 positionMidNext = rd.MidPoints[i + 1];
				Vector3 positionRightNext = rd.RightPoints[i + 1];
				
				// vertex
				int currentIndex = vertices.Count;
				vertices.Add(positionLeft);
				vertices.Add(positionMid);
				vertices.Add(positionRight);
				vertices.Add(positionLeftNext);
				vertices.Add(positionMidNext);
				vertices.Add(positionRightNext);
				
				// normal
				for (int k = 0; k < 6; k++)
					normals.Add(Vector3.up);
				
				// uv
				float uv1_0 = rd.UV[i * 2];
				float uv2_0 = rd.UV[i * 2 + 1];
				
				float left2_uv = 0f;
				float mid2_uv = 0.5f;
				float right2_uv = 1f;
				
				if (MirrorUV)
				{
					left2_uv = 0f;
					mid2_uv = 1f;
					right2_uv = 0f;
				}
				
				// 처음
				uvs.Add(new Vector2(left2_uv, uv1_0));
				uvs.Add(new Vector2(mid2_uv, uv1_0));
				uvs.Add(new Vector2(right2_uv, uv1_0));
				
				// 페어링
				uvs.Add(new Vector2(left2_uv, uv2_0));
				uvs.Add(new Vector2(mid2_uv, uv2_0));
				uvs.Add(new Vector2(right2_uv, uv2_0));
				
				// triangle
				triangles.Add(currentIndex);
				triangles.Add(currentIndex + 1);
				triangles.Add(currentIndex + 3);
				
				triangles.Add(currentIndex + 1);
				triangles.Add(currentIndex + 4);
				triangles.Add(currentIndex + 3);
				
				triangles.Add(currentIndex + 1);
				triangles.Add(currentIndex + 2);
				triangles.Add(currentIndex + 4);
				
				triangles.Add(currentIndex + 2);
				triangles.Add(currentIndex + 5);
				triangles.Add(currentIndex + 4);
				
				// color
				colors.Add(cleft);
				colors.Add(cmidlast);
				colors.Add(cmid);

				cleft = RandomColor(0f, 1f);
				cmid = RandomColor(0f, 1f);
				cmidlast = (cleft + cmid) * 0.5f;
				
				// The last segment's far row is forced to white so the range ends on white as it
				// began.
				if (i != imax - 1)
				{
					colors.Add(cleft);
					colors.Add(cmidlast);
					colors.Add(cmid);
				}
				else
				{
					colors.Add(Color.white);
					colors.Add(Color.white);
					colors.Add(Color.white);
				}
			}
			
			Transform t = GO.transform;
			Bounds b = TrackMeshBuilderBase.CalclulateBounds(vertices);
			Vector3 absCenter = b.center;
			t.localPosition = b.center;
			
			for (int i = 0; i < vertices.Count; i++)
			{
				vertices[i] = vertices[i] - absCenter;
			}
			
			// mesh
			MeshFilter mf = GO.GetComponent<MeshFilter>();
			Mesh mesh = mf.sharedMesh;
			
			mesh.Clear(false);
			
			mesh.vertices = vertices.ToArray();
			mesh.normals = normals.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.colors = colors.ToArray();
			
			mesh.RecalculateBounds();
		}
		
		/// <summary>
		/// Returns grey x squared for x drawn uniformly in [low, high]; x of 0.5 gives 0.25, so
		/// darker shades are more likely, and alpha stays 1.
		/// </summary>
		private Color RandomColor(float low, float high)
		{
			float x = UnityEngine.Random.Range(low, high);
			return new Color(x * x, x * x, x * x);
		}
	}
}
