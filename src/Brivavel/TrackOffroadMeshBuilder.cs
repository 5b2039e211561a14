/*
 * Builds the off-road strip meshes on either side of the road, with one mesh per geometry range on
 * each side. CalculateData samples each left and right geometry info at five offsets into
 * TrackOffroadMeshRange records, using the opposite sign for the right side. It then snaps range
 * ends that meet the theme's welding points. GetMeshCount fills that list lazily. CreateMesh,
 * OnMeshCreated and Generate then use the same index into the list to parent, set up and fill each
 * mesh. Generate stitches each pair of consecutive cross-sections into eight triangles and
 * re-centres the vertices on the mesh object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel {
	/// <summary>
	/// One side's sampled rows for a single geometry range. The five point lists are read in step,
	/// so they need equal lengths. UV holds two v values per segment.
	/// </summary>
	public class TrackOffroadMeshRange {
		public float Start;
		public float End;
		public bool isLeft;
		public List<Vector3> Points;
		public List<Vector3> OffRoadPoints;
		public List<Vector3> UpperPoints;
		public List<Vector3> NearOffRoadPoints;
		public List<Vector3> MidOffRoadPoints;
		public List<float> UV;
	}

	public class TrackOffroadMeshBuilder : TrackMeshBuilderBase {

		protected TrackThemeBase trackTheme;
		/// <summary>
		/// Holds one entry per mesh index, with all left ranges first and then all right ranges. It
		/// stays null until CalculateData runs.
		/// </summary>
		protected List<TrackOffroadMeshRange> rangeData;
		protected ITrackNodeAccess nodeAccess;

		/// <summary>
		/// The left infos are sampled with positive offsets and the right infos with the same
		/// offsets negated.
		/// </summary>
		protected ITrackGeometryInfo[] leftGeometryInfos;
		protected ITrackGeometryInfo[] rightGeometryInfos;

		public TrackOffroadMeshBuilder(TrackThemeBase theme, ITrackGeometryInfo[] leftGeomInfos, ITrackGeometryInfo[] rightGeomInfos, ITrackNodeAccess na) {
			trackTheme = theme;
			nodeAccess = na;
			leftGeometryInfos = leftGeomInfos;
			rightGeometryInfos = rightGeomInfos;
		}

		protected override string GetMeshName(int index) {
			return "OffRoadMesh " + index;
		}

		/// <summary>
		/// The mesh is parented under the node found for the range's mid-distance. With
		/// TrackNodeAccess that is the 400-unit slice containing the midpoint, e.g. a range from
		/// 700 to 900 lands in slice 2. With TrackNodeAccessSingle it is always the one parent.
		/// </summary>
		protected override GameObject CreateMesh(GameObject parent, int index) {
			GameObject go = new GameObject(GetMeshName(index));

			var range = rangeData[index];
			GameObject node = nodeAccess.GetNode((range.End + range.Start) * 0.5f);
			go.transform.parent = node.transform;

			OnMeshCreated(go, index);
	
			return go;
		}

		/// <summary>
		/// Prefers the active variation's material path over the theme's own path, then loads it
		/// and has its shader reassigned. This runs once per mesh.
		/// </summary>
		Material GetMaterial() {
			string path = trackTheme.Variation != null ? trackTheme.Variation.OffRoadMaterial : trackTheme.OffroadMaterial;
			Material mat = ResourceManager.Instance.Load(path) as Material;
			Utility.ReassignShader(mat);
			return mat;
		}

		/// <summary>
		/// Adds a renderer that receives shadows but casts none. It also adds an empty shared mesh
		/// that Generate later fills through the MeshFilter, and puts the object on the Ground
		/// layer as static.
		/// </summary>
		protected override void OnMeshCreated(GameObject meshGO, int index) {
			MeshRenderer renderer = meshGO.AddComponent<MeshRenderer>();
			renderer.material = GetMaterial();

            renderer.castShadows = false;
            renderer.receiveShadows = true;

			Mesh mesh = new Mesh();
			MeshFilter filter = meshGO.AddComponent<MeshFilter>();
			filter.sharedMesh = mesh;

			//Set layer
			meshGO.layer = LayerMask.NameToLayer("Ground");
			meshGO.isStatic = true;
		}

		/// <summary>
		/// The children are collected first and destroyed afterwards, because destroying inside the
		/// loop would shift the child indices being walked. Only direct children whose names start
		/// with "OffRoadMesh" are removed.
		/// </summary>
		protected override void ClearMeshes(GameObject parent) {
			List<GameObject> objs = new List<GameObject>();
			var pt = parent.transform;
			int count = pt.childCount;
			for (int i = 0; i < count; i++) {
				Transform child = pt.GetChild(i);
				if (child.gameObject.name.StartsWith("OffRoadMesh")) {
					objs.Add(child.gameObject);
				}
			}

			foreach (var o in objs) {
				GameObject.DestroyImmediate(o);
			}
		}

		/// <summary>
		/// With fewer than two track points there is nothing to build and zero meshes are reported.
		/// Otherwise the range list is computed on first use. If both geometry arrays are empty,
		/// the list stays empty and every call recomputes it.
		/// </summary>
		protected override int GetMeshCount() {
			if (data.Points.Count < 2) {
				return 0;
			}

			if (rangeData == null || rangeData.Count == 0) {
				CalculateData();
			}

			return rangeData.Count;
		}

		/// <summary>
		/// Example offsets with RoadWidth 10, OffRoadWidth 20 and OffRoadHeight 1: Points and
		/// UpperPoints sit at 10, NearOffRoadPoints at 12, MidOffRoadPoints at 18 and OffRoadPoints
		/// at 30. The right side uses -10, -12, -18 and -30.
		/// </summary>
		protected void CalculateData() {
			// data from theme
			float rwidth = trackTheme.RoadWidth;
			float owidth = trackTheme.OffRoadWidth;
			float oheight = trackTheme.OffRoadHeight;
			float ouvscale = data.OffroadUVScale;

			// Each call rebuilds the list from scratch and replaces any earlier ranges.
			rangeData = new List<TrackOffroadMeshRange>();
			// generate left
			for (int i = 0, count = leftGeometryInfos.Length; i < count; i++) {
				var gi = leftGeometryInfos[i];

				var range = new TrackOffroadMeshRange();
				range.isLeft = true;
				range.Start = gi.Start;
				range.End = gi.End;
				range.Points = gi.GetPointList(rwidth);
				// Only Points gets the plain RoadBias. The other four rows all get RoadBias minus
				// OffRoadHeight, so Points and UpperPoints share an offset but differ in height
				// bias.
				YBias(range.Points, trackTheme.RoadBias);

				range.UpperPoints = gi.GetPointList(rwidth);
				YBias(range.UpperPoints, trackTheme.RoadBias - oheight);

				range.OffRoadPoints = gi.GetPointList(rwidth + owidth);
				YBias(range.OffRoadPoints, trackTheme.RoadBias - oheight);

				range.NearOffRoadPoints = gi.GetPointList(rwidth + oheight * 2.0f);
				YBias(range.NearOffRoadPoints, trackTheme.RoadBias - oheight);

				range.MidOffRoadPoints = gi.GetPointList(rwidth + oheight * 2.0f + 6.0f);
				YBias(range.MidOffRoadPoints, trackTheme.RoadBias - oheight);

				// The UV list is read as two entries per segment in Generate. It must therefore
				// hold at least 2 × (Points.Count − 1) values.
				range.UV = gi.GetUVList(ouvscale);

				rangeData.Add(range);
			}

			// generate right
			for (int i = 0, count = rightGeometryInfos.Length; i < count; i++) {
				var gi = rightGeometryInfos[i];

				var range = new TrackOffroadMeshRange();
				range.isLeft = false;
				range.Start = gi.Start;
				range.End = gi.End;
				range.Points = gi.GetPointList(-rwidth);
				YBias(range.Points, trackTheme.RoadBias);

				range.UpperPoints = gi.GetPointList(-rwidth);
				YBias(range.UpperPoints, trackTheme.RoadBias - oheight);

				range.OffRoadPoints = gi.GetPointList(-(rwidth + owidth));
				YBias(range.OffRoadPoints, trackTheme.RoadBias - oheight);

				range.NearOffRoadPoints = gi.GetPointList(-(rwidth + oheight * 2.0f));
				YBias(range.NearOffRoadPoints, trackTheme.RoadBias - oheight);

				range.MidOffRoadPoints = gi.GetPointList(-(rwidth + oheight * 2.0f + 6.0f));
				YBias(range.MidOffRoadPoints, trackTheme.RoadBias - oheight);

				range.UV = gi.GetUVList(ouvscale);

				rangeData.Add(range);
			}

			// Welding has to run after both sides are filled, since it edits the first and last
			// points of the finished lists.
			ApplyWeldingPoint();
		}

		/// <summary>
		/// Each range whose Start is within 0.5 of the start welding point's Distance has index 0
		/// of all five lists passed through Weld. Each range whose End is that close to the end
		/// welding point has its last index welded. For example, Distance 100 matches Start 100.3
		/// but not 100.6. The two checks are independent, so one range can be welded at both ends.
		/// </summary>
		private void ApplyWeldingPoint() {
			bool doStart = trackTheme.StartZoneWeldingPoint != null;
			bool doEnd = trackTheme.EndZoneWeldingPoint != null;
			if (!doStart && !doEnd) {
				return;
			}
			const float threshold = 0.5f;

			// These widths come from data, not from the theme values CalculateData used, and are
			// passed to Weld with the same offset pattern and sign per side.
			float roadWidth = data.RoadWidth;
			float offRoadWidth = data.OffRoadWidth;
			float offRoadHeight = data.OffRoadHeight;

			int count = rangeData.Count;
			for (int index = 0; index < count; index++) {
				TrackOffroadMeshRange range = rangeData[index];
				if (doStart && Mathf.Abs(range.Start - trackTheme.StartZoneWeldingPoint.Distance) < threshold) {
					// Points[0], UpperPoints[0], OffRoadPoints[0], NearOffRoadPoints[0], MidOffRoadPoints[0]
					if (range.isLeft) {
						range.Points[0] = trackTheme.StartZoneWeldingPoint.Weld(range.Points[0], roadWidth);
						range.UpperPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.UpperPoints[0], roadWidth);
						range.OffRoadPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.OffRoadPoints[0], roadWidth + offRoadWidth);
						range.NearOffRoadPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.NearOffRoadPoints[0], roadWidth + offRoadHeight * 2.0f);
						range.MidOffRoadPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.MidOffRoadPoints[0], roadWidth + offRoadHeight * 2.0f + 6.0f);
					} else {
						range.Points[0] = trackTheme.StartZoneWeldingPoint.Weld(range.Points[0], -roadWidth);
						range.UpperPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.UpperPoints[0], -roadWidth);
						range.OffRoadPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.OffRoadPoints[0], -(roadWidth + offRoadWidth));
						range.NearOffRoadPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.NearOffRoadPoints[0], -(roadWidth + offRoadHeight * 2.0f));
						range.MidOffRoadPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.MidOffRoadPoints[0], -(roadWidth + offRoadHeight * 2.0f + 6.0f));
					}
				}

				if (doEnd && Mathf.Abs(range.End - trackTheme.EndZoneWeldingPoint.Distance) < threshold) {
					if (range.isLeft) {
						range.Points[range.Points.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.Points[range.Points.Count - 1], roadWidth);
						range.UpperPoints[range.UpperPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.UpperPoints[range.UpperPoints.Count - 1], roadWidth);
						range.OffRoadPoints[range.OffRoadPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.OffRoadPoints[range.OffRoadPoints.Count - 1], roadWidth + offRoadWidth);
						range.NearOffRoadPoints[range.NearOffRoadPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.NearOffRoadPoints[range.NearOffRoadPoints.Count - 1], roadWidth + offRoadHeight * 2.0f);
						range.MidOffRoadPoints[range.MidOffRoadPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.MidOffRoadPoints[range.MidOffRoadPoints.Count - 1], roadWidth + offRoadHeight * 2.0f + 6.0f);
					} else {
						range.Points[range.Points.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.Points[range.Points.Count - 1], -roadWidth);
						range.UpperPoints[range.UpperPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.UpperPoints[range.UpperPoints.Count - 1], -roadWidth);
						range.OffRoadPoints[range.OffRoadPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.OffRoadPoints[range.OffRoadPoints.Count - 1], -(roadWidth + offRoadWidth));
						range.NearOffRoadPoints[range.NearOffRoadPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.NearOffRoadPoints[range.NearOffRoadPoints.Count - 1], -(roadWidth + offRoadHeight * 2.0f));
						range.MidOffRoadPoints[range.MidOffRoadPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(range.MidOffRoadPoints[range.MidOffRoadPoints.Count - 1], -(roadWidth + offRoadHeight * 2.0f + 6.0f));
					}
				}
			}
		}

		/// <summary>
		/// For each segment between cross-sections i and i+1, six vertices are added per section in
		/// the order OffRoad, Mid, Near, Upper, Upper again, Points. The duplicated Upper vertex
		/// lets the flat part, whose normals point up, and the edge strip, with its own normal,
		/// meet at a hard crease. For example, 5 points give 4 segments, 48 vertices and 96
		/// triangle indices.
		/// </summary>
		protected override void Generate(GameObject GO, int index) {
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> indexes = new List<int>();
			List<Color> colors = new List<Color>();
			List<Vector3> normals = new List<Vector3>();

			TrackOffroadMeshRange range = rangeData[index];
			for (int i = 0, count = range.Points.Count - 1; i < count; i++) {
				Vector3 iopTop = range.OffRoadPoints[i];
				Vector3 iupointTop = range.UpperPoints[i];
				Vector3 ipointTop = range.Points[i];
				Vector3 inoffpointTop = range.NearOffRoadPoints[i];
				Vector3 imoffpointTop = range.MidOffRoadPoints[i];

				Vector3 i1opTop = range.OffRoadPoints[i + 1];
				Vector3 i1upointTop = range.UpperPoints[i + 1];
				Vector3 i1pointTop = range.Points[i + 1];
				Vector3 i1noffpointTop = range.NearOffRoadPoints[i + 1];
				Vector3 i1moffpointTop = range.MidOffRoadPoints[i + 1];

				// vi is the first vertex of this segment. Offsets 0 to 5 are section i and offsets
				// 6 to 11 are section i+1, which the triangle indices below rely on.
				int vi = verts.Count;
				verts.Add(iopTop);
				verts.Add(imoffpointTop);
				verts.Add(inoffpointTop);
				verts.Add(iupointTop);
				verts.Add(iupointTop);
				verts.Add(ipointTop);

				verts.Add(i1opTop);
				verts.Add(i1moffpointTop);
				verts.Add(i1noffpointTop);
				verts.Add(i1upointTop);
				verts.Add(i1upointTop);
				verts.Add(i1pointTop);


				// The edge strip's normal is the normalised direction from the OffRoad point to
				// the Upper point at the same section. It is applied to both the second Upper copy
				// and the Points vertex.
				Vector3 pupNormal = (iupointTop - iopTop).normalized;
				Vector3 upNormal = (i1upointTop - i1opTop).normalized;

				normals.Add(Vector3.up);
				normals.Add(Vector3.up);
				normals.Add(Vector3.up);
				normals.Add(Vector3.up);
				normals.Add(pupNormal);
				normals.Add(pupNormal);

				normals.Add(Vector3.up);
				normals.Add(Vector3.up);
				normals.Add(Vector3.up);
				normals.Add(Vector3.up);
				normals.Add(upNormal);
				normals.Add(upNormal);

				float v0 = range.UV[i * 2];
				float v1 = range.UV[i * 2 + 1];

				// Across the section, u runs from 6 at the outer edge to 0 at the mid row, then to
				// 0.94 at the near row and 1 at the upper row. It returns to 0.94 at the Points
				// row across the edge strip. v comes from the range's UV list.
				uvs.Add(new Vector2(6.0f, v0));
				uvs.Add(new Vector2(0f, v0));
				uvs.Add(new Vector2(0.94f, v0));
				uvs.Add(new Vector2(1f, v0));
				uvs.Add(new Vector2(1f, v0));
				uvs.Add(new Vector2(0.94f, v0));

				uvs.Add(new Vector2(6.0f, v1));
				uvs.Add(new Vector2(0f, v1));
				uvs.Add(new Vector2(0.94f, v1));
				uvs.Add(new Vector2(1f, v1));
				uvs.Add(new Vector2(1f, v1));
				uvs.Add(new Vector2(0.94f, v1));

				// This forms four quads, each split into two triangles: outer to mid, mid to near,
				// near to upper, and the edge strip from the second Upper copy to Points. The
				// duplicate at offset 3 belongs to the flat quads and the copy at offset 4 belongs
				// to the edge strip.
				if (range.isLeft) {
					indexes.Add(vi + 0);
					indexes.Add(vi + 1);
					indexes.Add(vi + 6);

					indexes.Add(vi + 1);
					indexes.Add(vi + 7);
					indexes.Add(vi + 6);

					indexes.Add(vi + 1);
					indexes.Add(vi + 2);
					indexes.Add(vi + 7);

					indexes.Add(vi + 2);
					indexes.Add(vi + 8);
					indexes.Add(vi + 7);

					indexes.Add(vi + 2);
					indexes.Add(vi + 3);
					indexes.Add(vi + 8);

					indexes.Add(vi + 3);
					indexes.Add(vi + 9);
					indexes.Add(vi + 8);

					indexes.Add(vi + 4);
					indexes.Add(vi + 5);
					indexes.Add(vi + 10);

					indexes.Add(vi + 5);
					indexes.Add(vi + 11);
					indexes.Add(vi + 10);
				} else {
					// The same quads as on the left, with each triangle's winding reversed because
					// the right strip is mirrored.
					indexes.Add(vi + 0);
					indexes.Add(vi + 6);
					indexes.Add(vi + 1);

					indexes.Add(vi + 1);
					indexes.Add(vi + 6);
					indexes.Add(vi + 7);

					indexes.Add(vi + 1);
					indexes.Add(vi + 7);
					indexes.Add(vi + 2);

					indexes.Add(vi + 2);
					indexes.Add(vi + 7);
					indexes.Add(vi + 8);


					indexes.Add(vi + 2);
					indexes.Add(vi + 8);
					indexes.Add(vi + 3);

					indexes.Add(vi + 3);
					indexes.Add(vi + 8);
					indexes.Add(vi + 9);

					indexes.Add(vi + 4);
					indexes.Add(vi + 10);
					indexes.Add(vi + 5);

					indexes.Add(vi + 5);
					indexes.Add(vi + 10);
					indexes.Add(vi + 11);
				}

				for (int ci = 0; ci < 12; ci++) {
					colors.Add(Color.white);
				}
			}

			// calculate mesh bounds
			Bounds bounds = TrackMeshBuilderBase.CalclulateBounds(verts);
			Vector3 center = bounds.center;
            GO.transform.localPosition = bounds.center;
			for (int i = 0; i < verts.Count; i++) {
				verts[i] = verts[i] - center;
			}

			// build mesh
			Mesh mesh = GO.GetComponent<MeshFilter>().sharedMesh;
			// The reused shared mesh is cleared first so that old triangles never index past a
			// shorter new vertex array during reassignment.
			mesh.Clear(false);
			mesh.vertices = verts.ToArray();
			mesh.triangles = indexes.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.normals = normals.ToArray();
			mesh.RecalculateBounds();
		}
	}
}
