/*
 * Builds one dashed drift-line mesh and its bump props for each drift region of the track. The
 * base builder's flow, as seen here, runs through CreateMesh, which names the object "DriftArea
 * n", parents it under the node for the region's midpoint and lets OnMeshCreated attach a renderer
 * and an empty shared mesh. Generate then fills that mesh and adds four bumps. GenerateDriftArea
 * must run after OnMeshCreated, because it writes into the MeshFilter's shared mesh. The shadowed
 * subclass builds the same dashes as quads and has them cut against nearby shadow polygons before
 * they become the mesh.
 */
namespace Brivavel {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	using UnityEngine;

    public class TrackDriftLineMeshBuilder : TrackMeshBuilderBase {
		/// <summary>
		/// Collects parallel vertex, normal, uv, triangle and color lists, one quad per Add call,
		/// and writes them into a mesh in Finish.
		/// </summary>
		private class LineBuilder {
			public List<Vector3> verts = new List<Vector3>();
			public List<Vector3> normals = new List<Vector3>();
			public List<Vector2> uvs = new List<Vector2>();
			public List<int> tris = new List<int>();
			public List<Color> colors = new List<Color>();
			/// <summary>
			/// Every vertex is lowered by this amount before it is stored.
			/// </summary>
			Vector3 yBias = new Vector3(0f, -0.09f, 0f);

			TrackData data;

			public LineBuilder(TrackData Data) {
				data = Data;
			}
			/// <summary>
			/// lowD and highD are distances along the track; left and right are side offsets from
			/// the centre line. uvIndex 0 maps to the lower texture band (v 0.05 to 0.45) and any
			/// other value to the upper band (v 0.55 to 0.95).
			/// </summary>
			public void Add(float lowD, float highD, float left, float right, Color color, int uvIndex) {
                Vector3 lowLeft = data.CanvasToWorld(data.SidePointAtDistanceFromStart(lowD, left)) + yBias;
                Vector3 lowRight = data.CanvasToWorld(data.SidePointAtDistanceFromStart(lowD, right)) + yBias;
                Vector3 hiLeft = data.CanvasToWorld(data.SidePointAtDistanceFromStart(highD, left)) + yBias;
                Vector3 hiRight = data.CanvasToWorld(data.SidePointAtDistanceFromStart(highD, right)) + yBias;

                // Triangle indices are offsets from the vertex count before this quad, so quads
                // can be added in any number.
                int vertStart = verts.Count;
                verts.Add(lowLeft);
                verts.Add(lowRight);
                verts.Add(hiLeft);
                verts.Add(hiRight);
                normals.Add(Vector3.up);
                normals.Add(Vector3.up);
                normals.Add(Vector3.up);
                normals.Add(Vector3.up);

                if (uvIndex == 0) {
                    uvs.Add(new Vector2(1f, 0.05f));
                    uvs.Add(new Vector2(0f, 0.05f));
                    uvs.Add(new Vector2(1f, 0.45f));
                    uvs.Add(new Vector2(0f, 0.45f));
                }
                else {
                    uvs.Add(new Vector2(1f, 0.55f));
                    uvs.Add(new Vector2(0f, 0.55f));
                    uvs.Add(new Vector2(1f, 0.95f));
                    uvs.Add(new Vector2(0f, 0.95f));
                }

                // Two triangles (0,1,2) and (1,3,2) cover the quad, with lowLeft, lowRight, hiLeft
                // and hiRight in that order.
                tris.Add(vertStart);
                tris.Add(vertStart + 1);
                tris.Add(vertStart + 2);
                tris.Add(vertStart + 1);
                tris.Add(vertStart + 3);
                tris.Add(vertStart + 2);

                colors.Add(color);
                colors.Add(color);
                colors.Add(color);
                colors.Add(color);
            }
            /// <summary>
            /// Moves the object to the centre of the vertex bounds and shifts every vertex by the
            /// same amount, so the mesh is stored around its own origin. It expects OnMeshCreated
            /// to have already attached a MeshFilter with a shared mesh.
            /// </summary>
            public void Finish(GameObject GO) {
                Transform tf = GO.transform;
                Bounds bounds = CalclulateBounds(verts);
                Vector3 center = bounds.center;
                tf.localPosition = bounds.center;

                for (int i = 0; i < verts.Count; ++i) {
                    verts[i] -= center;
                }

                Mesh mesh = GO.GetComponent<MeshFilter>().sharedMesh;
                // Clearing first keeps stale triangles from pointing past the end of the new
                // vertex array.
                mesh.Clear(false);
                mesh.vertices = verts.ToArray();
                mesh.normals = normals.ToArray();
                mesh.triangles = tris.ToArray();
                mesh.colors = colors.ToArray();
                mesh.uv = uvs.ToArray();
                mesh.RecalculateBounds();
            }
        }

        public Color DriftStartColor = Color.yellow;
        public Color DriftEndColor = Color.yellow;
		public Color DriftNormalColor = Color.white;
		protected TrackThemeBase trackTheme;
		protected ITrackNodeAccess nodeAccess;

		public TrackDriftLineMeshBuilder(TrackThemeBase theme, ITrackNodeAccess na) {
			trackTheme = theme;
			nodeAccess = na;
		}

		protected override string GetMeshName(int index) {
			return "DriftArea " + index;
		} 

        protected override GameObject CreateMesh(GameObject parent, int index) {
            GameObject driftAreaGO = new GameObject(GetMeshName(index));
			float start = data.DriftRegions[index].Start;
			float end = data.DriftRegions[index].End;
			// The drift object is parented under the node returned for the region's midpoint
			// distance.
			GameObject node = nodeAccess.GetNode((start + end) * 0.5f);
			driftAreaGO.transform.parent = node.transform;

			OnMeshCreated(driftAreaGO, index);
			return driftAreaGO;
		}

		/// <summary>
		/// The given rotation is applied on top of the prefab's own local rotation, and the scale
		/// multiplies the prefab's scale axis by axis.
		/// </summary>
		protected void InstantiateObject(string name, string prefab, Vector3 pos, Quaternion rot, Vector3 scl, Transform parent) {
            GameObject gridGO = (GameObjectBrivavel.InstantiateShared(ResourceManager.Instance.Load(prefab)) as GameObject);

            gridGO.name = name;
            gridGO.transform.position = pos;
            gridGO.transform.rotation = rot * gridGO.transform.localRotation;
            gridGO.transform.localScale = new Vector3(gridGO.transform.localScale.x * scl.x, gridGO.transform.localScale.y * scl.y, gridGO.transform.localScale.z * scl.z);
            gridGO.isStatic = true;

            gridGO.transform.parent = parent;
        }

       	/// <summary>
       	/// Matching children are gathered first and destroyed afterwards, because DestroyImmediate
       	/// removes each child at once and would shift the indices of the loop.
       	/// </summary>
       	protected override void ClearMeshes(GameObject parent) {
			List<GameObject> children = new List<GameObject>();
            Transform tf = parent.transform;
			for (int i = 0, count = tf.childCount ; i < count ; ++i) {
				Transform meshTf = tf.GetChild(i);
                if (meshTf.gameObject.name.StartsWith("DriftArea"))
					children.Add(meshTf.gameObject);
			}
			foreach (var child in children) {
				UnityEngine.Object.DestroyImmediate(child);
			}
		}

        protected override void Generate(GameObject GO, int index) {
			GenerateDriftArea(GO, index);

			// Places one bump at each road edge (plus and minus half the road width) at the
			// region's start and again at its end, four in all, each facing along the track.
			String prefab = "Track/Common/Props/DriftBump";

			Vector3 scl = new Vector3(0.5f, 0.5f, 0.5f);

			float distAlong = data.DriftRegions[index].Start;
			Vector3 start = data.CanvasToWorld(data.SidePointAtDistanceFromStart(distAlong, data.RoadWidth * 0.5f)) + new Vector3(0, -0.035f, 0);
			Quaternion rot = Quaternion.LookRotation(data.CanvasToWorld(data.DirectionAtDistanceFromStart(distAlong)));
			InstantiateObject("BUMP_START", prefab, start, rot, scl, GO.transform);

			distAlong = data.DriftRegions[index].Start;
			start = data.CanvasToWorld(data.SidePointAtDistanceFromStart(distAlong, -data.RoadWidth * 0.5f)) + new Vector3(0, -0.035f, 0);
			rot = Quaternion.LookRotation(data.CanvasToWorld(data.DirectionAtDistanceFromStart(distAlong)));
			InstantiateObject("BUMP_START", prefab, start, rot, scl, GO.transform);

			distAlong = data.DriftRegions[index].End;
			start = data.CanvasToWorld(data.SidePointAtDistanceFromStart(distAlong , data.RoadWidth * 0.5f)) + new Vector3(0, -0.035f, 0);
			rot = Quaternion.LookRotation(data.CanvasToWorld(data.DirectionAtDistanceFromStart(distAlong)));
			InstantiateObject("BUMP_END", prefab, start, rot, scl, GO.transform);

			distAlong = data.DriftRegions[index].End;
			start = data.CanvasToWorld(data.SidePointAtDistanceFromStart(distAlong, -data.RoadWidth * 0.5f)) + new Vector3(0, -0.035f, 0);
			rot = Quaternion.LookRotation(data.CanvasToWorld(data.DirectionAtDistanceFromStart(distAlong)));
			InstantiateObject("BUMP_END", prefab, start, rot, scl, GO.transform);
		}

		protected override int GetMeshCount() {
			return data.DriftRegions.Count;
		}

        protected override void OnMeshCreated(GameObject meshGO, int index) {
            MeshRenderer mr = meshGO.AddComponent<MeshRenderer>();

			string material = "Track/common/Materials/DriftLine";
			// A theme variation, when present, replaces the default drift-line material.
			if (trackTheme.Variation != null)
				material = trackTheme.Variation.DriftLineMaterial;

            Material mat = ResourceManager.Instance.Load(material) as Material;
			Utility.ReassignShader (mat);
			mr.material = mat;
            mr.receiveShadows = true;
            mr.castShadows = false;
            // The mesh starts empty; Finish, or the shadowed GenerateDriftArea, fills it later.
            Mesh mesh = new Mesh();
            meshGO.AddComponent(typeof(MeshFilter));
            meshGO.GetComponent<MeshFilter>().sharedMesh = mesh;
            meshGO.layer = LayerMask.NameToLayer("Ground");
			meshGO.isStatic = true;
        }

		/// <summary>
		/// Lays dashes of 3.0 along the region, starting 0.6 past its start, with a 0.1 gap between
		/// dashes. Dashes alternate sides: even ones span offsets from lineWidth minus 1, halved,
		/// down to 0, and odd ones from 0 to the negative of that value. With RoadWidth 4,
		/// lineWidth is 8, so the spans are 3.5 to 0 and 0 to -3.5.
		/// </summary>
		protected virtual void GenerateDriftArea(GameObject GO, int index) {
            float start = data.DriftRegions[index].Start;
            float end = data.DriftRegions[index].End;

            LineBuilder lineBuilder = new LineBuilder(data);
			float firstDash = 0.5f;
			float dashLength = 3.0f;
			float gap = 0.1f;
			float lineWidth = data.RoadWidth * 2;
			float accum = start + firstDash + gap;
			int count = 0;

			// A dash is added only if it and the gap after it end before the region does. For
			// start 0 and end 10, the dashes are 0.6 to 3.6, 3.7 to 6.7 and 6.8 to 9.8, and the
			// loop stops at 9.9 because 9.9 + 3.1 exceeds 10. A region shorter than 3.7 gets no
			// dashes and an empty mesh.
			while (accum + dashLength + gap < end) {
				// ind alternates 0 and 1, which picks both the side and the texture band.
				int ind = count++ % 2;
				float lflt = (ind == 0 ? (lineWidth - 1) * 0.5f : 0.0f);
				float rgt = (ind == 0 ? 0.0f : -(lineWidth - 1) * 0.5f);

				lineBuilder.Add(accum, accum + dashLength, lflt, rgt, DriftNormalColor, ind);
				accum += dashLength + gap;
			}
			lineBuilder.Finish(GO);
		}
	}

    public class TrackDriftLineShadowedMeshBuilder : TrackDriftLineMeshBuilder {
		protected ISceneLightingInfo sceneLighting;

		public TrackDriftLineShadowedMeshBuilder(TrackThemeBase theme, ITrackNodeAccess na, ISceneLightingInfo sl) : base(theme, na) {
			sceneLighting = sl;
		}
		/// <summary>
		/// Builds the same dash layout as the base class, but as quads that are passed through the
		/// shadow cutter into a geometry collector before they become the mesh.
		/// </summary>
		protected override void GenerateDriftArea(GameObject GO, int index) {
            float start = data.DriftRegions[index].Start;
            float end = data.DriftRegions[index].End;
			TrackGeometryCollector gc = new TrackGeometryCollector();

			// The quads sit just above the road, 0.01 over the negated road bias. Their points are
			// taken without the LineBuilder's downward offset.
			float groundHeight = -trackTheme.RoadBias + 0.01f;

			// Only shadow polygons that pass the distance test for the region widened by 20 on
			// each side are given to the cutter.
			List<IShadowPolygon> shadows = sceneLighting.ShadowPolygons.Where(shadow => shadow.TestDistance(start-20, end+20)).ToList();
			ITrackShadowCutter SC = new TrackShadowCutter(shadows, TrackShadowCutter.UVDirection.Vertical, false);
			float firstDash = 0.5f;
			float dashLength = 3.0f;
			float gap = 0.1f;
			float lineWidth = data.RoadWidth * 2;
			float accum = start + firstDash + gap;
			int count = 0;
			List<TrackPolygonQuad> lines = new List<TrackPolygonQuad>();

			while (accum + dashLength + gap < end) {
				int ind = count++ % 2;
				float lflt = (ind == 0 ? (lineWidth - 1) * 0.5f : 0.0f);
				float rgt = (ind == 0 ? 0.0f : -(lineWidth - 1) * 0.5f);
				TrackPolygonQuad quad = new TrackPolygonQuad();
				quad.QuadIndex = ind;
				// The v range runs from the band's high value at min to its low value at max,
				// within the same bands LineBuilder uses.
				quad.QuadUVMin = ind == 0 ? new Vector2(0f, 0.45f) : new Vector2(0f, 0.95f);
				quad.QuadUVMax = ind == 0 ? new Vector2(1f, 0.05f) : new Vector2(1f, 0.55f);
				quad.QuadPts = new Vector3[] { 
						data.CanvasToWorld(data.SidePointAtDistanceFromStart(accum, lflt)),
						data.CanvasToWorld(data.SidePointAtDistanceFromStart(accum, rgt)),
						data.CanvasToWorld(data.SidePointAtDistanceFromStart(accum + dashLength, lflt)),
						data.CanvasToWorld(data.SidePointAtDistanceFromStart(accum + dashLength, rgt)),
				  };
				quad.Height = groundHeight;
				lines.Add(quad);
				accum += dashLength + gap;
			}
			SC.Process(lines, gc);

			// Recentres the collected vertices on their bounds, as LineBuilder.Finish does for the
			// unshadowed mesh.
			Transform tf = GO.transform;
			Bounds bounds = CalclulateBounds(gc.vertices);
			Vector3 center = bounds.center;
			tf.localPosition = bounds.center;
			for (int i = 0; i < gc.vertices.Count; ++i) {
				gc.vertices[i] -= center;
			}
			
			Mesh mesh = GO.GetComponent<MeshFilter>().sharedMesh;
			mesh.Clear(false);
			mesh.vertices = gc.vertices.ToArray();
			mesh.normals = gc.normals.ToArray();
			mesh.triangles = gc.triangles.ToArray();
            mesh.uv = gc.uv.ToArray();
            mesh.colors = gc.colors.ToArray();
            mesh.RecalculateBounds();
        }
	}
}
