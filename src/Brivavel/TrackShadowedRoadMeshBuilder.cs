/*
 * Builds shadow-aware road surface meshes, one per range. GetMeshCount lazily fills rangeData with
 * centre and edge points for one or two lanes and welds the ends, and it must run before
 * CreateMesh or Generate index that data. Generate runs ProcessTriangles, which hands one
 * left-to-right quad per segment to a shadow cutter writing into a fresh geomCollector. It then
 * recenters those vertices and uploads them into the object's shared mesh. The material's shader
 * goes through Utility.ReassignShader before assignment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivavel
{
	public class TrackShadowedRoadMeshBuilder : TrackMeshBuilderBase
	{
		protected TrackThemeBase trackTheme;
		
		protected ITrackNodeAccess nodeAccess;
		
		protected ISceneLightingInfo sceneLighting;
		
		protected ITrackGeometryInfo[] geometryInfos;
		
		protected List<TrackRoadMeshRange> rangeData;
		
		protected TrackGeometryCollector geomCollector;
		
		public TrackShadowedRoadMeshBuilder(TrackThemeBase theme, ITrackGeometryInfo[] geomInfos, ITrackNodeAccess na, ISceneLightingInfo sl)
		{
			
			trackTheme = theme;
			
			nodeAccess = na;
			
			sceneLighting = sl;
			
			geometryInfos = geomInfos;
			
		}
		
		protected override string GetMeshName(int index)
		{
			return "TrackMesh " + index;
		}
		
		protected override int GetMeshCount()
		{
			// With under two track points there is nothing to mesh; otherwise rangeData is
			// computed once and reused.
			if (this.data.Points.Count < 2)
				return 0;
			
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
			
			// The node is taken at the range midpoint, so 100 to 150 gives 125.
			GameObject nodeGO = nodeAccess.GetNode((range.End + range.Start) * 0.5f);
			meshGO.transform.parent = nodeGO.transform;
			
			OnMeshCreated(meshGO, index);
			
			return meshGO;
		}
		
		protected override void OnMeshCreated(GameObject meshGO, int index)
		{
			var materialName = trackTheme.Variation != null ? trackTheme.Variation.RoadMaterial : trackTheme.RoadMaterial;
			
			var meshRenderer = meshGO.AddComponent<MeshRenderer>();
			
			var material = ResourceManager.Instance.Load(materialName, null) as Material;
			Utility.ReassignShader(material);
			
			meshRenderer.material = material;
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
			
			// The second lane is centred at -(2*RoadWidth + RoadBlockWidth + 2*ExtendRoadWidth)
			// with edges RoadWidth either side; its ranges follow the first lane's, doubling the
			// count.
			if (trackTheme.RoadType == TrackRoadMeshType.DoubleLane)
			{
				for (int i = 0; i < geometryInfos.Length; i++)
				{
					float f_mid = -width * 2 - width2 - width3 * 2;
					float f_left = width - (width * 2) - width2 - width3 * 2;
					float f_right = -width - (width * 2) - width2 - width3 * 2;
					ITrackGeometryInfo geomInfo = geometryInfos[i];
					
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
				
				// The start test compares against StartZoneDistance and the end test against
				// EndZoneWeldingPoint.Distance. Each replaces only the first or last cross-section
				// when within 0.5.
				if (hasStart && Mathf.Abs(range.Start - trackTheme.StartZoneDistance) < 0.5f)
				{
					range.MidPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.MidPoints[0], 0);
					range.LeftPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.LeftPoints[0], trackTheme.RoadWidth);
					range.RightPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.RightPoints[0], -trackTheme.RoadWidth);
				}
				
				if (hasEnd && Mathf.Abs(range.End - trackTheme.EndZoneWeldingPoint.Distance) < 0.5f)
				{
					range.MidPoints[range.MidPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.MidPoints[range.MidPoints.Count - 1], 0);
					range.LeftPoints[range.LeftPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.LeftPoints[range.LeftPoints.Count - 1], trackTheme.RoadWidth);
					range.RightPoints[range.RightPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.RightPoints[range.RightPoints.Count - 1], -trackTheme.RoadWidth);
				}
			}
		}
		
		/// <summary>
		/// Replaces geomCollector with the cut surface of rangeData[index]. The shadows used are
		/// those whose TestDistance accepts the range widened by 20 each way, so 100 to 150 is
		/// tested as 80 to 170.
		/// </summary>
		public void ProcessTriangles(int index)
		{
			TrackRoadMeshRange rd = rangeData[index];
			var shadows = sceneLighting.ShadowPolygons.Where(shadow => shadow.TestDistance(rd.Start - 20, rd.End + 20)).ToList();
			ITrackShadowCutter cutter = new TrackShadowCutter(shadows, TrackShadowCutter.UVDirection.Vertical, false);
			
			List<TrackPolygonQuad> list = new List<TrackPolygonQuad>();
			for (int i = 0, imax = rd.MidPoints.Count - 1; i < imax; i++)
			{
				TrackPolygonQuad quad = new TrackPolygonQuad();
				quad.QuadIndex = i;
				// U bounds span 0 at the left edge to 1 at the right, and V takes segment i's two
				// along-track values, so N cross-sections give N-1 quads reading UV up to index
				// 2N-3.
				quad.QuadUVMin = new Vector2(0, rd.UV[i * 2]);
				quad.QuadUVMax = new Vector2(1, rd.UV[i * 2 + 1]);
				
				quad.QuadPts = new Vector3[] { rd.LeftPoints[i], rd.RightPoints[i], rd.LeftPoints[i + 1], rd.RightPoints[i + 1] };
				
				// Height is the negated road bias, the same value the guard builder gives its
				// extended strips.
				quad.Height = -trackTheme.RoadBias;
				list.Add(quad);
			}
			
			geomCollector = new TrackGeometryCollector();
			cutter.Process(list, geomCollector);
		}
		
		protected override void Generate(GameObject GO, int index)
		{
			this.ProcessTriangles(index);
			
			// Only a null collector stops generation here; an empty one still reaches the bounds
			// and mesh assignment.
			if (geomCollector == null || geomCollector.vertices == null) return;
			
			Transform t = GO.transform;
			Bounds b = CalclulateBounds(geomCollector.vertices);
			Vector3 absCenter = b.center;
			// The bounds center moves into localPosition and the vertices are left relative to it.
			t.localPosition = b.center;
			
			for (int i = 0, imax = geomCollector.vertices.Count; i < imax; i++)
			{
				geomCollector.vertices[i] = geomCollector.vertices[i] - absCenter;
			}
			
			// mesh
			MeshFilter mf = GO.GetComponent<MeshFilter>();
			Mesh mesh = mf.sharedMesh;
			
			// Clearing first lets the new vertex count differ from the previous one; vertices go
			// in before the triangles that index them.
			mesh.Clear(false);
			
			mesh.vertices = geomCollector.vertices.ToArray();
			mesh.triangles = geomCollector.triangles.ToArray();
			mesh.uv = geomCollector.uv.ToArray();
			mesh.colors = geomCollector.colors.ToArray();
			mesh.normals = geomCollector.normals.ToArray();
			mesh.RecalculateBounds();
		}
		
		private Color RandomColor(float low, float high)
		{
			float x = UnityEngine.Random.Range(low, high);
			return new Color(x * x, x * x, x * x);
		}
	}
	
	/// <summary>
	/// One segment quad handed to a shadow cutter. QuadPts holds two edge points at segment i, then
	/// the same pair at i+1. QuadUVMin and QuadUVMax bound its texture coordinates, QuadIndex is
	/// the segment number, and Height is passed along with the quad.
	/// </summary>
	public class TrackPolygonQuad
	{
		public int QuadIndex;
		public Vector2 QuadUVMin;
		public Vector2 QuadUVMax;
		public Vector3[] QuadPts;
		public float Height;
	}
}
