/*
 * Builds one shadow-aware road-guard mesh per range. ProcessTriangles fills a fresh collector in
 * two ways. The guard top strip and any left or right extended road strips go to a shadow cutter
 * as quads. The vertical left and right guard faces are appended directly by AddCurb. Generate
 * then recenters that collector's vertices on their bounds center and uploads them into the
 * object's shared mesh. The geomCollector field carries the result between the two calls, and an
 * exception while building leaves it null so Generate skips the mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brivavel
{
	public class TrackRoadGuardShadowedBuilder : TrackRoadGuardBuilder
	{
		protected ISceneLightingInfo sceneLighting;
		
		protected TrackGeometryCollector geomCollector;
		
		public TrackRoadGuardShadowedBuilder(TrackRoadGuardParameter param, ITrackGeometryInfo[] geomInfos, ITrackNodeAccess na, ISceneLightingInfo sl) : base(param, geomInfos, na)
		{
			sceneLighting = sl;
		}
		
		/// <summary>
		/// Every strip reads the same point lists, so N mid points give N-1 quads per strip and UV
		/// indexes 0 through 2N-3; the upper, edge and extend lists need at least N entries.
		/// </summary>
		public void ProcessTriangles(int index)
		{
			float bias = -parameter.theme.RoadBias;
			
			geomCollector = new TrackGeometryCollector();
			TrackRoadGuardMeshRange rd = rangeData[index];
			// Only shadows that pass TestDistance for the range widened by 20 at both ends reach
			// the cutter; a range from 100 to 150 is tested as 80 to 170.
			var shadows = sceneLighting.ShadowPolygons.Where(shadow => shadow.TestDistance(rd.Start - 20, rd.End + 20)).ToList();
			ITrackShadowCutter cutter = new TrackShadowCutter(shadows, TrackShadowCutter.UVDirection.Horizontal, false);
			try
			{
				List<TrackPolygonQuad> list_horizontal = new List<TrackPolygonQuad>();
				for (int i = 0, imax = rd.MidPoints.Count - 1; i < imax; i++)
				{
					TrackPolygonQuad quad = new TrackPolygonQuad();
					quad.QuadIndex = i;
					quad.QuadUVMin = new Vector2(rd.UV[i * 2], parameter.GuardHorizontalUV.x);
					quad.QuadUVMax = new Vector2(rd.UV[i * 2 + 1], parameter.GuardHorizontalUV.y);
					
					quad.QuadPts = new Vector3[] { rd.RightUpperPoints[i], rd.LeftUpperPoints[i], rd.RightUpperPoints[i + 1], rd.LeftUpperPoints[i + 1] };
					quad.Height = parameter.theme.RoadBlockHeight - parameter.theme.RoadBias;
					list_horizontal.Add(quad);
				}
				
				cutter.Process(list_horizontal, geomCollector);
				
				if (null != rd.LeftExtendPoints && rd.LeftExtendPoints.Count > 0)
				{
					List<TrackPolygonQuad> list_left = new List<TrackPolygonQuad>();
					for (int i = 0, imax = rd.MidPoints.Count - 1; i < imax; i++)
					{
						TrackPolygonQuad quad = new TrackPolygonQuad();
						quad.QuadIndex = i;
						// V bounds are taken y then x here but x then y on the right strip, so the
						// two extended strips map the texture in opposite directions across their
						// width.
						quad.QuadUVMin = new Vector2(rd.UV[i * 2], parameter.ExtendRoadUV.y);
						quad.QuadUVMax = new Vector2(rd.UV[i * 2 + 1], parameter.ExtendRoadUV.x);
						
						quad.QuadPts = new Vector3[] { rd.LeftPoints[i], rd.LeftExtendPoints[i], rd.LeftPoints[i + 1], rd.LeftExtendPoints[i + 1] };
						quad.Height = bias;
						list_left.Add(quad);
					}
					
					cutter.Process(list_left, geomCollector);
				}
				
				if (null != rd.RightExtendPoints && rd.RightExtendPoints.Count > 0)
				{
					List<TrackPolygonQuad> list_right = new List<TrackPolygonQuad>();
					for (int i = 0, imax = rd.MidPoints.Count - 1; i < imax; i++)
					{
						TrackPolygonQuad quad = new TrackPolygonQuad();
						quad.QuadIndex = i;
						quad.QuadUVMin = new Vector2(rd.UV[i * 2], parameter.ExtendRoadUV.x);
						quad.QuadUVMax = new Vector2(rd.UV[i * 2 + 1], parameter.ExtendRoadUV.y);
						
						quad.QuadPts = new Vector3[] { rd.RightExtendPoints[i], rd.RightPoints[i], rd.RightExtendPoints[i + 1], rd.RightPoints[i + 1] };
						quad.Height = bias;
						list_right.Add(quad);
					}
					
					cutter.Process(list_right, geomCollector);
				}
				
				Context ctx = new Context();
				Context ctx_inv = new Context();
				ctx_inv.collector = geomCollector;
				ctx_inv.Height = parameter.Height;
				// One corner array is reused for every segment; AddCurb copies its Vector3 values
				// into the collector, so overwriting it on the next pass leaves earlier quads
				// intact.
				ctx_inv.QuadPts = new Vector3[4];
				for (int i = 0, imax = rd.MidPoints.Count - 1; i < imax; i++)
				{
					ctx_inv.QuadUVMin = new Vector2(rd.UV[i * 2], parameter.GuardVerticalUV.y);
					ctx_inv.QuadUVMax = new Vector2(rd.UV[i * 2 + 1], parameter.GuardVerticalUV.x);
					
					ctx_inv.QuadPts[0] = rd.LeftPoints[i];
					ctx_inv.QuadPts[1] = rd.LeftUpperPoints[i];
					ctx_inv.QuadPts[2] = rd.LeftPoints[i + 1];
					ctx_inv.QuadPts[3] = rd.LeftUpperPoints[i + 1];
					
					AddCurb(ctx_inv);
				}
				
				Context ctx_non_inv = new Context();
				ctx_non_inv.collector = geomCollector;
				ctx_non_inv.Height = parameter.Height;
				ctx_non_inv.QuadPts = new Vector3[4];
				for (int i = 0, imax = rd.MidPoints.Count - 1; i < imax; i++)
				{
					// Starting at the upper edge reverses the winding and normal AddCurb produces,
					// so this face points opposite to the left one. Swapping both UV bounds keeps
					// V per edge the same as on the left, while U runs from UV[2i+1] back to
					// UV[2i].
					ctx_non_inv.QuadUVMin = new Vector2(rd.UV[i * 2 + 1], parameter.GuardVerticalUV.x);
					ctx_non_inv.QuadUVMax = new Vector2(rd.UV[i * 2], parameter.GuardVerticalUV.y);
					
					ctx_non_inv.QuadPts[0] = rd.RightUpperPoints[i];
					ctx_non_inv.QuadPts[1] = rd.RightPoints[i];
					ctx_non_inv.QuadPts[2] = rd.RightUpperPoints[i + 1];
					ctx_non_inv.QuadPts[3] = rd.RightPoints[i + 1];
					
					AddCurb(ctx_non_inv);
				}
			}
			catch (Exception)
			{
				// Any exception discards the partial result; Generate treats a null collector as
				// nothing to draw.
				geomCollector = null;
			}
		}
		
		
		private class Context
		{
			public int QuadIndex;
			public Vector2 QuadUVMin;
			public Vector2 QuadUVMax;
			public Vector3[] QuadPts;
			public TrackGeometryCollector collector;
			public float Height;
		}
		
		/// <summary>
		/// Appends one quad as four unshared vertices with a single flat normal, two triangles,
		/// corner UVs from QuadUVMin/QuadUVMax and opaque white colors. Indices are offset by the
		/// collector's current vertex count, so the quad can follow cutter output already in the
		/// lists.
		/// </summary>
		private void AddCurb(Context ctx)
		{
			var collector = ctx.collector;
			
			int current = collector.vertices.Count;
			collector.vertices.Add(ctx.QuadPts[0]);
			collector.vertices.Add(ctx.QuadPts[1]);
			collector.vertices.Add(ctx.QuadPts[2]);
			collector.vertices.Add(ctx.QuadPts[3]);
			
			Vector3 vec0 = ctx.QuadPts[1] - ctx.QuadPts[0];
			Vector3 vec1 = ctx.QuadPts[2] - ctx.QuadPts[0];
			// Cross of the edge toward corner 2 with the edge toward corner 1; swapping the
			// operands or the corner order turns the face the other way.
			Vector3 nor = Vector3.Cross(vec1, vec0);
			Vector3 nornor = nor.normalized;
			
			for (int i = 0; i < 4; i++)
			{
				collector.normals.Add(nornor);
			}
			
			// Triangles (0,2,1) and (1,2,3) split the quad along the 1-2 diagonal; with 8 vertices
			// already present they become 8,10,9 and 9,10,11.
			collector.triangles.Add(current);
			collector.triangles.Add(current + 2);
			collector.triangles.Add(current + 1);
			collector.triangles.Add(current + 1);
			collector.triangles.Add(current + 2);
			collector.triangles.Add(current + 3);
			
			collector.uv.Add(new Vector2(ctx.QuadUVMin.x, ctx.QuadUVMin.y));
			collector.uv.Add(new Vector2(ctx.QuadUVMin.x, ctx.QuadUVMax.y));
			collector.uv.Add(new Vector2(ctx.QuadUVMax.x, ctx.QuadUVMin.y));
			collector.uv.Add(new Vector2(ctx.QuadUVMax.x, ctx.QuadUVMax.y));
			
			bool XX = false;
			var color = XX == true ? new Color(1, 1, 1, 0) : new Color(1, 1, 1, 1);
			for (int i = 0; i < 4; i++)
			{
				collector.colors.Add(color);
			}
		}
		
		protected override void Generate(GameObject GO, int index)
		{
			ProcessTriangles(index);
			if (geomCollector == null || geomCollector.vertices == null || geomCollector.vertices.Count == 0)
			{
				return;
			}
			
			Transform t = GO.transform;
			Bounds b = CalclulateBounds(geomCollector.vertices);
			Vector3 absCenter = b.center;
			t.localPosition = b.center;
			
			for (int i = 0, imax = geomCollector.vertices.Count; i < imax; i++)
			{
				geomCollector.vertices[i] = geomCollector.vertices[i] - absCenter;
			}
			
			// mesh
			MeshFilter mf = GO.GetComponent<MeshFilter>();
			Mesh mesh = mf.sharedMesh;
			// Clearing first lets the new vertex count differ from the last build; vertices are
			// set before the triangles that index them.
			mesh.Clear(false);
			
			mesh.vertices = geomCollector.vertices.ToArray();
			mesh.triangles = geomCollector.triangles.ToArray();
			mesh.uv = geomCollector.uv.ToArray();
			mesh.colors = geomCollector.colors.ToArray();
			mesh.normals = geomCollector.normals.ToArray();
			mesh.RecalculateBounds();
		}
	}
}
