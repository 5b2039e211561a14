/*
 * Builds the raised shoulder strips beside the track as static Unity meshes. CalculateData splits
 * the track through TrackCurveGeomery and stores each piece's sampled point lists in rangeData. It
 * picks the road side from the drift regions and parameter.Side, and BothSides yields two ranges
 * per piece. GetMeshCount fills that cache lazily and returns its size, so it must run before
 * CreateMesh and Generate, which index rangeData. CreateMesh makes one child object per range with
 * a renderer and an empty mesh. Generate fills that mesh with a start cap plus three faces per
 * segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brivavel
{
    /// <summary>
    /// 賽道邊緣部位的 Mesh 建構
    /// 總體部分
    /// </summary>
    public class TrackShoulderMeshBuilder : TrackMeshBuilderBase
    {
        /// <summary>
        /// Mesh 生成所需的參數
        /// </summary>
        public TrackShoulderParameter parameter;

        /// <summary>
        /// 賽道節點存取介面
        /// </summary>
        protected ITrackNodeAccess nodeAccess;

        /// <summary>
        /// Cached ranges, one or two per track split; the list index is the mesh index used by
        /// CreateMesh and Generate.
        /// </summary>
        protected List<TrackShouldMeshRange> rangeData;

        public TrackShoulderMeshBuilder(ITrackNodeAccess na)
        {
            nodeAccess = na;
        }

        /// <summary>
        /// 取得指定的 GameObject 名稱，區分不同ID的部分
        /// </summary>
        /// <param name="index">在生成群組裡的ID</param>
        /// <returns>指定的 GameObject 名稱</returns>
        protected override string GetMeshName(int index)
        {
            return "Shoulder " + index;
        }

        /// <summary>
        /// 依頂點數量，取得這個賽道部位能分成幾個 (Mesh) 群組
        /// </summary>
        /// <returns>要分成的群組數量</returns>
        protected override int GetMeshCount()
        {
            // 如果少於兩個節點就不分了
            if (data.Points.Count < 2)
            {
                return 0;
            }

            // Computed once and then reused, so later changes to data or parameter are ignored
            // while the cache holds entries.
            if (null == rangeData || rangeData.Count == 0)
            {
                CalculateData();
            }
            return rangeData.Count;
        }

        /// <summary>
        /// 生成 GameObject 資訊
        /// </summary>
        /// <param name="parent">GameObject 參照名</param>
        /// <param name="index">在生成群組裡的ID</param>
        /// <returns>GameObject</returns>
        protected override GameObject CreateMesh(GameObject parent, int index)
        {
            // The "Shoulder" name prefix is what ClearMesh looks for.
            GameObject go = new GameObject(GetMeshName(index));
            TrackShouldMeshRange range = rangeData[index];
            // Parented to the node nodeAccess returns for the range midpoint; for example, Start
            // 10 and End 30 ask for 20.
            GameObject node = nodeAccess.GetNode((range.End + range.Start) * 0.5f);
            go.transform.parent = node.transform;
            // Adds the renderer and an empty mesh now; Generate later writes into that sharedMesh.
            OnMeshCreated(go, index);
            return go;
        }

        /// <summary>
        /// 頂點設置好後，為其加入 MeshFilter 和 MeshRenderer
        /// 然後設定材質、Layer，為其賦予 static 屬性
        /// </summary>
        /// <param name="meshGO">Mesh的物件</param>
        /// <param name="index">在生成群組裡的ID</param>
        protected override void OnMeshCreated(GameObject meshGO, int index)
        {
            string mname = parameter.Material;
            MeshRenderer mr = meshGO.AddComponent<MeshRenderer>();
            // Material is loaded by name and passed through ReassignShader before being assigned.
            Material mat = ResourceManager.Instance.Load(mname) as Material;
            Utility.ReassignShader(mat);
            mr.material = mat;
            // Shoulders receive shadows but cast none.
            mr.castShadows = false;
            mr.receiveShadows = true;

            // Left empty here; Generate clears and fills it.
            Mesh mesh = new Mesh();
            MeshFilter mf = meshGO.AddComponent<MeshFilter>();
            mf.sharedMesh = mesh;

            string layerName = parameter.Layer;
            // An empty layer name falls back to "Default".
            if(string.IsNullOrEmpty(layerName))
            {
                layerName = "Default";
            }
            meshGO.layer = LayerMask.NameToLayer(layerName);
            meshGO.isStatic = true;
        }

        /// <summary>
        /// 清除之前產生的 Mesh
        /// </summary>
        /// <param name="parent">所屬父容器參考名</param>
        public void ClearMesh(GameObject parent)
        {
            // Children are collected first and destroyed afterwards, because destroying while
            // looping by index would shift the remaining children and skip some.
            List<GameObject> lst = new List<GameObject>();

            Transform TF = parent.transform;

            int count = TF.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform child = TF.GetChild(i);
                // Matches every child whose name starts with "Shoulder", as produced by
                // GetMeshName.
                if (child.gameObject.name.StartsWith("Shoulder"))
                {
                    lst.Add(child.gameObject);
                }
            }
            foreach (GameObject one in lst)
            {
                GameObject.DestroyImmediate(one);
            }
        }

        protected override void ClearMeshes(GameObject parent)
        {
        }

        /// <summary>
        /// 先行生成各段範圍資料
        /// </summary>
        protected void CalculateData()
        {
            // RoadWidth + Offset is the strip's inner distance, and adding Width gives its outer
            // distance. roadBias is passed to YBias for every sampled list.
            float roadWidth = parameter.theme.RoadWidth;
            float roadBias = parameter.theme.RoadBias;
            float UVScale = parameter.UVScale;
            float height = parameter.Height;
            float offset = parameter.Offset;
            float width = parameter.Width;

            rangeData = new List<TrackShouldMeshRange>();

            List<DriftArea> driftRegions = data.DriftRegions;

            // Each split becomes one range, or two with BothSides.
            TrackCurveGeomery info = new TrackCurveGeomery(data, data.GetDriftRanges());

            for (int iii = 0; iii < info.splitInfos.Length; iii++)
            {
                ITrackGeometryInfo splitInfo = info.splitInfos[iii];

                bool bLeft = true;
                // The split midpoint decides the side. The last drift region that strictly
                // contains it wins: LEFT_180_0, LEFT_90_00 and LEFT_90_01 count as left, any other
                // type as right, and no matching region keeps left.
                float v = (splitInfo.Start + splitInfo.End) * 0.5f;
                for (int ii = 0; ii < driftRegions.Count; ii++)
                {
                    DriftArea DA = driftRegions[ii];
                    if (DA.Start < v && v < DA.End)
                    {
                        if (DA.Type == DRIFT_TYPE.LEFT_180_0 ||
                            DA.Type == DRIFT_TYPE.LEFT_90_00 ||
                            DA.Type == DRIFT_TYPE.LEFT_90_01)
                            bLeft = true;
                        else
                            bLeft = false;
                    }
                }
                // Example: RoadWidth 5, Offset 0.5 and Width 1 give a = 5.5 and b = 6.5.
                float a = roadWidth + offset;
                float b = roadWidth + offset + width;
                // Left with Inside, or right with Outside, mirrors the strip to the negative side:
                // a = −6.5, b = −5.5, still with a < b. With BothSides neither case matches, so
                // this first range stays positive.
                if ((bLeft == true && parameter.Side == TrackShoulderParameter.SideType.Inside) ||
                    (bLeft == false && parameter.Side == TrackShoulderParameter.SideType.Outside))
                {
                    float t = a;
                    a = -b;
                    b = -t;
                }

                TrackShouldMeshRange mr0 = new TrackShouldMeshRange();
                mr0.Start = splitInfo.Start;
                mr0.End = splitInfo.End;
                // MidPoints are sampled at offset 0, LeftPoints at a and RightPoints at b, so the
                // "Left" lists always hold the lower offset.
                mr0.MidPoints = splitInfo.GetPointList(0);
                YBias(mr0.MidPoints, roadBias);
                mr0.LeftPoints = splitInfo.GetPointList(a);
                YBias(mr0.LeftPoints, roadBias);
                // Upper lists are built from the already biased points, raised by height.
                mr0.LeftUpperPoints = YOffset(height, mr0.LeftPoints);
                mr0.RightPoints = splitInfo.GetPointList(b);
                YBias(mr0.RightPoints, roadBias);
                mr0.RightUpperPoints = YOffset(height, mr0.RightPoints);
                // Generate reads two UV values per segment, so this list needs 2 ×
                // (MidPoints.Count − 1) entries.
                mr0.UV = splitInfo.GetUVList(UVScale);
                rangeData.Add(mr0);

                if (parameter.Side == TrackShoulderParameter.SideType.BothSides)
                {
                    bLeft = !bLeft;
                    float c = roadWidth + offset;
                    float d = roadWidth + offset + width;
                    // && binds tighter than ||, and Side is BothSides here, so this is always
                    // true. c and d become −6.5 and −5.5 in the example, putting the second range
                    // on the negative side whatever bLeft is.
                    if ((bLeft == true && parameter.Side == TrackShoulderParameter.SideType.Inside) ||
                        (bLeft == false && parameter.Side == TrackShoulderParameter.SideType.Outside || parameter.Side == TrackShoulderParameter.SideType.BothSides))
                    {
                        float t = c;
                        c = -d;
                        d = -t;
                    }

                    TrackShouldMeshRange mr1 = new TrackShouldMeshRange();
                    mr1.Start = splitInfo.Start;
                    mr1.End = splitInfo.End;
                    mr1.MidPoints = splitInfo.GetPointList(0);
                    YBias(mr1.MidPoints, roadBias);
                    mr1.LeftPoints = splitInfo.GetPointList(c);
                    YBias(mr1.LeftPoints, roadBias);
                    mr1.LeftUpperPoints = YOffset(height, mr1.LeftPoints);
                    mr1.RightPoints = splitInfo.GetPointList(d);
                    YBias(mr1.RightPoints, roadBias);
                    mr1.RightUpperPoints = YOffset(height, mr1.RightPoints);
                    mr1.UV = splitInfo.GetUVList(UVScale);
                    // For each split, rangeData holds the positive-side range first, then the
                    // negative-side one.
                    rangeData.Add(mr1);
                }
            }
        }

        /// <summary>
        /// 生成賽道輪廓
        /// </summary>
        /// <param name="GO"></param>
        /// <param name="index"></param>
        protected override void Generate(GameObject GO, int index)
        {
            // Everything is built locally and written to the mesh at the end; triangle entries
            // index into points.
            List<UnityEngine.Vector3> points = new List<UnityEngine.Vector3>();
            List<Vector2> uvs = new List<UnityEngine.Vector2>();
            List<int> triangle = new List<int>();
            List<Color> colors = new List<Color>();

            // Normal List (Share)
            List<UnityEngine.Vector3> normalList = new List<UnityEngine.Vector3>();

            // All point lists are read at the same sample index, so each needs at least
            // MidPoints.Count entries, and at least one.
            TrackShouldMeshRange range = rangeData[index];
            // 開頭
            int beginIndex = points.Count;
            // The start cap uses the first sample: lower-left, upper-left, upper-right and
            // lower-right corners closed by triangles (0,1,2) and (0,2,3).
            int midPointIndex = 0;
            Vector3 LUP = range.LeftUpperPoints[midPointIndex];
            Vector3 LOP = range.LeftPoints[midPointIndex];
            Vector3 RUP = range.RightUpperPoints[midPointIndex];
            Vector3 ROP = range.RightPoints[midPointIndex];
            points.Add(LOP);
            points.Add(LUP);
            points.Add(RUP);
            points.Add(ROP);

            //calcluate normal for begin point
            Vector3 L = (LUP - LOP).normalized;
            Vector3 R = (LUP - RUP).normalized;
            // Cap normal is the cross product of the left edge's upward direction and the top edge
            // direction.
            Vector3 normal = Vector3.Cross(L, R).normalized;
            for (int a = 0; a < 4; a++) {
                normalList.Add(normal);
            }

            triangle.Add(beginIndex);
            triangle.Add(beginIndex + 1);
            triangle.Add(beginIndex + 2);

            triangle.Add(beginIndex);
            triangle.Add(beginIndex + 2);
            triangle.Add(beginIndex + 3);

            // Every cap corner gets UV (0,0).
            for (int i = 0; i < 4; i++)
            {
                uvs.Add(new Vector2(0, 0));
            }

            for (int i = 0; i < 4; i++)
            {
                colors.Add(UnityEngine.Color.white);
            }

            // Consecutive sample pairs form segments, so n samples give n − 1 segments and 4 +
            // 12(n − 1) vertices; for example, 5 samples give 52.
            for (int i = 0, nRange = range.MidPoints.Count - 1; i < nRange; i++)
            {
                Vector3 lup = range.LeftUpperPoints[i];
                Vector3 lop = range.LeftPoints[i];
                Vector3 lup2 = range.LeftUpperPoints[i + 1];
                Vector3 lop2 = range.LeftPoints[i + 1];
                Vector3 rup = range.RightUpperPoints[i];
                Vector3 rop = range.RightPoints[i];
                Vector3 rup2 = range.RightUpperPoints[i + 1];
                Vector3 rop2 = range.RightPoints[i + 1];

                // Each segment adds 12 vertices for three faces (left wall, top, right wall): two
                // at sample i and two at i + 1 per face. Shared corners such as lup are duplicated
                // so each face keeps its own normal and UV.
                int lastIndex = points.Count;

                // Inner (Left)
                points.Add(lop);
                points.Add(lup);

                points.Add(lup);
                points.Add(rup);

                points.Add(rup);
                points.Add(rop);

                // Inner (Mid)
                points.Add(lop2);
                points.Add(lup2);

                points.Add(lup2);
                points.Add(rup2);

                points.Add(rup2);
                points.Add(rop2);

                // Calculate the normal
                Vector3 normalLeft = (lup - rup).normalized;
                // Wall normals follow the top edge direction, one way for the left wall and
                // negated for the right wall; the top uses straight up.
                Vector3 normalRgiht = (lup2 - rup2).normalized;
                normalList.Add(normalLeft);
                normalList.Add(normalLeft);

                normalList.Add(new Vector3(0f, 1f, 0f));
                normalList.Add(new Vector3(0f, 1f, 0f));

                normalList.Add(-normalLeft);
                normalList.Add(-normalLeft);


                normalList.Add(normalRgiht);
                normalList.Add(normalRgiht);

                normalList.Add(new Vector3(0f, 1f, 0f));
                normalList.Add(new Vector3(0f, 1f, 0f));

                normalList.Add(-normalRgiht);
                normalList.Add(-normalRgiht);

                // U comes from this segment's two UV entries. V comes from InnerVerticalUV for the
                // walls and InnerHorizontalUV for the top.
                float uvLeft = range.UV[i * 2];
                float uvRight = range.UV[i * 2 + 1];

                // UV Mapping
                uvs.Add(new Vector2(uvLeft, parameter.InnerVerticalUV.x));
                uvs.Add(new Vector2(uvLeft, parameter.InnerVerticalUV.y));
                uvs.Add(new Vector2(uvLeft, parameter.InnerHorizontalUV.x));
                uvs.Add(new Vector2(uvLeft, parameter.InnerHorizontalUV.y));
                uvs.Add(new Vector2(uvLeft, parameter.InnerVerticalUV.y));
                uvs.Add(new Vector2(uvLeft, parameter.InnerVerticalUV.x));

                uvs.Add(new Vector2(uvRight, parameter.InnerVerticalUV.x));
                uvs.Add(new Vector2(uvRight, parameter.InnerVerticalUV.y));
                uvs.Add(new Vector2(uvRight, parameter.InnerHorizontalUV.x));
                uvs.Add(new Vector2(uvRight, parameter.InnerHorizontalUV.y));
                uvs.Add(new Vector2(uvRight, parameter.InnerVerticalUV.y));
                uvs.Add(new Vector2(uvRight, parameter.InnerVerticalUV.x));

                // Box down point to upper point (Left)
                triangle.Add(lastIndex + 1);
                // Face k (0 to 2) uses offsets 2k and 2k+1 at sample i and 2k+6 and 2k+7 at sample
                // i+1, giving triangles (2k+1, 2k, 2k+6) and (2k+7, 2k+1, 2k+6).
                triangle.Add(lastIndex);
                triangle.Add(lastIndex + 6);
                triangle.Add(lastIndex + 7);
                triangle.Add(lastIndex + 1);
                triangle.Add(lastIndex + 6);

                // Box upper point to upper point (Left->over road->Right)
                triangle.Add(lastIndex + 3);
                triangle.Add(lastIndex + 2);
                triangle.Add(lastIndex + 8);
                triangle.Add(lastIndex + 9);
                triangle.Add(lastIndex + 3);
                triangle.Add(lastIndex + 8);

                // Box upper point to down point (Right)
                triangle.Add(lastIndex + 5);
                triangle.Add(lastIndex + 4);
                triangle.Add(lastIndex + 10);
                triangle.Add(lastIndex + 11);
                triangle.Add(lastIndex + 5);
                triangle.Add(lastIndex + 10);

                for (int ls = 0; ls < 12; ls++)
                {
                    colors.Add(UnityEngine.Color.white);
                }
            }

            // 計算中心點；點、UV一併調整
            Transform tf = GO.transform;
            // The object moves to the bounds centre and every vertex shifts back by it. Positions
            // relative to the parent stay the same, while the mesh sits around its own origin.
            Bounds br = CalclulateBounds(points);
            Vector3 center = br.center;
            tf.localPosition = br.center;
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = points[i] - center;
            }

            Mesh mesh = GO.GetComponent<MeshFilter>().sharedMesh;
            // Cleared before the new arrays are set, so old triangle indices never point past the
            // new vertex count.
            mesh.Clear(false);
            mesh.vertices = points.ToArray();
            mesh.triangles = triangle.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.normals = normalList.ToArray();
            mesh.bounds = new Bounds(Vector3.zero, br.size);
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
        }
    }
}
