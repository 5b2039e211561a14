/*
 * Builds the same dashed line pieces as TrackLineMeshBuilder, but its Generate passes the dash
 * quads to a shadow cutter instead of emitting them directly. The cutter splits the quads against
 * nearby scene shadow polygons and writes the result into a geometry collector. Range data, mesh
 * objects and materials all come from the base class.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Brivavel
{
	public class TrackLineShadowedMeshBuilder : TrackLineMeshBuilder
	{
		protected ISceneLightingInfo sceneLighting;

		TrackGeometryCollector geomCollector;

		public TrackLineShadowedMeshBuilder(TrackThemeBase theme,
		                                    ITrackGeometryInfo[] geomInfos,
		                                    ITrackNodeAccess na,
		                                    ISceneLightingInfo sl) : base(theme, geomInfos, na)
		{
			sceneLighting = sl;
		}

		protected override void Generate(GameObject GO, int index)
		{
			// This is the negation of the base class's RoadBias minus 0.05 lowering, and it is
			// handed to each quad for the cutter.
			float height = -trackTheme.RoadBias + 0.05f;

			TrackLineMeshRange range = rangeData[index];

			// A piece with no dash gets no regenerated mesh here, so its mesh keeps
			// whatever it held before.
			if (range.StartIndices == null || range.StartIndices.Count == 0)
				return;

			// Only shadows that pass TestDistance for the piece widened by 20 units each way are
			// used, so a piece from 400 to 800 tests 380 to 820.
			List<IShadowPolygon> shadows = sceneLighting.ShadowPolygons
				.Where(shadow => shadow.TestDistance(range.Start - 20, range.End + 20))
					.ToList();

			ITrackShadowCutter cutter = new TrackShadowCutter(shadows, TrackShadowCutter.UVDirection.Vertical, false);

			// Each segment becomes one quad from its left and right corners only, so the midline
			// points are not used. quadIndex keeps counting across all dashes of the piece.
			List<TrackPolygonQuad> inputQuads = new List<TrackPolygonQuad>();
			int quadIndex = 0;
			for (int j = 0, jend = range.StartIndices.Count; j < jend; j++)
			{
				int start = range.StartIndices[j].Key;
				int end = j == range.StartIndices.Count - 1 ? range.MidPoints.Count : range.StartIndices[j + 1].Key;

				int uv_start = range.StartIndices[j].Value;

				for (int i = start; i < end - 1; i++)
				{
					/*
				 *   _ul_ _ur_
				 *  |     |     |
				 *  |     |     |
				 *   --ll- -lr--
				 * */
					float u0 = range.UV[uv_start + (i - start) * 2];
					float u1 = range.UV[uv_start + (i - start) * 2 + 1];
					float v0 = 0f;
					float v2 = 1f;
					
					TrackPolygonQuad polygonQuad = new TrackPolygonQuad();
					// U comes from the stored segment pair, and V spans the full 0 to 1 across the
					// line.
					polygonQuad.QuadUVMin = new Vector2(u0, v0);
					polygonQuad.QuadUVMax = new Vector2(u1, v2);;
					polygonQuad.QuadIndex = quadIndex++;
					polygonQuad.QuadPts = new Vector3[]
					{
						range.LeftPoints[i], range.RightPoints[i],
						range.LeftPoints[i + 1], range.RightPoints[i + 1]
					};
					polygonQuad.Height = height;

					inputQuads.Add(polygonQuad);
				}
			}

			// A fresh collector is made on each call, so nothing carries over from the previous
			// piece.
			geomCollector = new TrackGeometryCollector();

			cutter.Process(inputQuads, geomCollector);

			if (geomCollector == null || geomCollector.vertices == null)
				return;

			//centralize the points, distribute the vertex
			Transform T = GO.transform;
			Bounds newBounds = CalclulateBounds(geomCollector.vertices);
			Vector3 center = newBounds.center;
			T.localPosition = newBounds.center;

			for (int j = 0, jend = geomCollector.vertices.Count; j < jend; j++)
			{
				geomCollector.vertices[j] -= center;
			}

			Mesh m = GO.GetComponent<MeshFilter>().sharedMesh;
			m.Clear(false);
			m.vertices = geomCollector.vertices.ToArray();
			m.triangles = geomCollector.triangles.ToArray();
			m.uv = geomCollector.uv.ToArray();
			m.colors = geomCollector.colors.ToArray();
			m.normals = geomCollector.normals.ToArray();

			m.RecalculateBounds();
		}
	}
}
