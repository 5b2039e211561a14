/*
 * Builds strips of billboard quads along both sides of the track, one mesh per geometry range.
 * CreateMesh makes a GameObject under the track node at the middle of its range, and OnMeshCreated
 * gives it a renderer, a material and an empty shared mesh. Generate then fills that mesh through
 * a BillboardBuilder, which collects vertices, UVs, triangles and colours for each quad and writes
 * them in Finish. ClearMeshes removes every child whose name begins with Billboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace Brivavel
{
    public class TrackBillboardMeshBuilder : TrackMeshBuilderBase
    {
        private class BillboardBuilder
        {
            TrackData data;
            public List<Vector3> verts = new List<Vector3>();
            public List<Vector3> normals = new List<Vector3>();
            public List<Vector2> uvs = new List<Vector2>();
            public List<int> tris = new List<int>();
            public List<Color> colors = new List<Color>();

            public BillboardBuilder(TrackData Data)
            {
                data = Data;
            }

            /// <summary>
            /// Adds one upright quad from lowD to highD along the track at the given side offset,
            /// lifted by baseHeight and height tall. The bottom pair of vertices goes first, then
            /// the top pair above them.
            /// </summary>
            public void Add(float lowD, float highD, float baseHeight, float height, float offset, Color color)
            {
                Vector3 heightoffset = new Vector3(0, baseHeight, 0);

                Vector3 p0 = data.CanvasToWorld(data.SidePointAtDistanceFromStart(lowD, offset)) + heightoffset;
                Vector3 p1 = data.CanvasToWorld(data.SidePointAtDistanceFromStart(highD, offset)) + heightoffset;
                Vector3 p2 = p0 + new Vector3(0, height, 0);
                Vector3 p3 = p1 + new Vector3(0, height, 0);

                int startIndex = verts.Count;

                verts.Add(p0);
                verts.Add(p1);
                verts.Add(p2);
                verts.Add(p3);

                // The int Range excludes its upper bound, so the first texture region is chosen
                // for 51 of its 100 values (0 to 50).
                if (UnityEngine.Random.Range(0, 100) <= 50)  // Left or Right
                {
                    uvs.Add(new Vector2(0.5019531f, 0.703125f));
                    uvs.Add(new Vector2(0.3935547f, 0.703125f));
                    uvs.Add(new Vector2(0.5019531f, 0.7363281f));
                    uvs.Add(new Vector2(0.3935547f, 0.7363281f));
                }
                else
                {
                    uvs.Add(new Vector2(0.61035156f, 0.703125f));
                    uvs.Add(new Vector2(0.5029297f, 0.703125f));
                    uvs.Add(new Vector2(0.61035156f, 0.7363281f));
                    uvs.Add(new Vector2(0.5029297f, 0.7363281f));
                }

                // The two triangles, p0 p1 p2 and p1 p3 p2, share the diagonal p1–p2 and wind the
                // same way.
                tris.Add(startIndex); tris.Add(startIndex + 1); tris.Add(startIndex + 2);
                tris.Add(startIndex + 1); tris.Add(startIndex + 3); tris.Add(startIndex + 2);

                colors.Add(color);
                colors.Add(color);
                colors.Add(color);
                colors.Add(color);
            }

            public void Finish(GameObject GO)
            {
                Transform xform = GO.transform;

                // Moves the object to the centre of the vertex bounds and shifts every vertex back
                // by the same amount, so the mesh data sits around the object's origin.
                Bounds bounds = CalclulateBounds(verts);
                Vector3 center = bounds.center;
                xform.localPosition = bounds.center;

                for (int i = 0; i < verts.Count; i++)
                {
                    verts[i] -= center;
                }

                // Relies on the MeshFilter and shared mesh that OnMeshCreated adds.
                Mesh tempMesh = GO.GetComponent<MeshFilter>().sharedMesh;
                tempMesh.Clear(false);
                tempMesh.vertices = verts.ToArray();
                tempMesh.normals = normals.ToArray();
                tempMesh.triangles = tris.ToArray();
                tempMesh.colors = colors.ToArray();
                tempMesh.uv = uvs.ToArray();
                // Normals come from the triangles here, since Add never fills the normals list.
                tempMesh.RecalculateNormals();


                tempMesh.RecalculateBounds();
            }
        }

        protected TrackThemeBase trackTheme;
        protected ITrackNodeAccess nodeAccess;
        protected ITrackGeometryInfo[] geometryInfos;

        /// <summary>
        /// Each quad spans 4 units of track distance and stands 1 unit tall.
        /// </summary>
        float BBLength = 4.0f;
        float BBHeight = 1.0f;

        public TrackBillboardMeshBuilder(TrackThemeBase theme, ITrackGeometryInfo[] geomInfos, ITrackNodeAccess na)
        {
            trackTheme = theme;
            nodeAccess = na;
            geometryInfos = geomInfos;
        }


        protected override string GetMeshName(int index)
        {
            return "Billboard " + index;
        }

        protected override GameObject CreateMesh(GameObject parent, int index)
        {
            GameObject GO = new GameObject(GetMeshName(index));

            ITrackGeometryInfo geomInfo = geometryInfos[index];
            float start = geomInfo.Start;
            float end = geomInfo.End;

            GameObject node = nodeAccess.GetNode((start + end) * 0.5f);


            GO.transform.parent = node.transform;
            OnMeshCreated(GO, index);


            return GO;
        }

        protected override void OnMeshCreated(GameObject meshGO, int index)
        {
            MeshRenderer renderer = meshGO.AddComponent<MeshRenderer>();

            string path = "Track/CI/CI_V1/Billboard_Circuit_CI01";
            renderer.material = ResourceManager.Instance.Load(path) as Material;

            renderer.receiveShadows = true;
            renderer.castShadows = false;

            Mesh M2 = new Mesh();
            meshGO.AddComponent(typeof(MeshFilter));
            meshGO.GetComponent<MeshFilter>().sharedMesh = M2;

            meshGO.layer = LayerMask.NameToLayer("Default");
            meshGO.isStatic = true;
        }

        protected override void ClearMeshes(GameObject parent)
        {
            // Children are collected first and destroyed afterwards. Destroying them during the
            // index loop would shift the remaining children and skip some.
            List<GameObject> toRemove = new List<GameObject>();
            Transform xfrom = parent.transform;

            for (int ic = xfrom.childCount, i = 0; i < ic; ++i)
            {
                Transform child = xfrom.GetChild(i);
                if (child.gameObject.name.StartsWith("Billboard"))
                {
                    toRemove.Add(child.gameObject);
                }
            }
            foreach (GameObject go in toRemove)
            {
                GameObject.DestroyImmediate(go);
            }
        }

        protected override void Generate(GameObject GO, int index)
        {
            ITrackGeometryInfo geomInfo = geometryInfos[index];
            float start = geomInfo.Start;
            float end = geomInfo.End;

            float DistanceOffset = 0;

            BillboardBuilder BC = new BillboardBuilder(data);

            // Quads follow end to end, with NextOffset now and then inserting a gap. With start
            // 100, end 120 and no gaps, they start at 100, 104, 108, 112 and 116. The last one may
            // reach past end, since only its start is checked.
            for (float i = start + NextOffset(); i < end; i += BBLength + NextOffset())
            {
                BC.Add(i, i + BBLength, DistanceOffset, BBHeight, trackTheme.RoadWidth + trackTheme.ExtendRoadWidth - 3.5f, Color.white);
            }

            // The second side draws its own random gaps, so its quads need not line up with the
            // first side's. It passes the ends swapped and the offset negated.
            for (float i = start + NextOffset(); i < end; i += BBLength + NextOffset())
            {
                BC.Add(i + BBLength, i, DistanceOffset, BBHeight, -(trackTheme.RoadWidth + trackTheme.ExtendRoadWidth - 3.5f), Color.white);
            }
            BC.Finish(GO);
        }

        private float NextOffset()
        {
            // About 85 of every 100 calls return no gap; the rest return a gap of 50 to 200 units.
            if (UnityEngine.Random.Range(0.0f, 100.0f) <= (100.0f - 15.0f))
                return 0.0f;

            return UnityEngine.Random.Range(50.0f, 200.0f);
        }
        protected override int GetMeshCount()
        {
            return geometryInfos.Length;
        }
    }
}
