/*
 * Splits flat track quads into lit and shadowed pieces and appends them as mesh data. The
 * constructor merges the shadow outlines once into shadowPolygons. Each Process call turns the
 * input quads into Clipper polygons and runs three clip passes. One pass subtracts the shadows
 * from all quads to get lit areas; two passes intersect alternating quads with the shadows to get
 * shadowed areas. AddPolygon triangulates every result and writes vertices, up-facing normals,
 * colours whose alpha marks lit (1) or shadowed (0), triangle indices and UVs into the collector.
 * The UVs come from the source quad that contains each triangle, and collector is set only while
 * Process runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ClipperLib;
using UnityEngine;
using Polygon = System.Collections.Generic.List<ClipperLib.IntPoint>;
using Polygons = System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>>;

namespace Brivavel
{
    /// <summary>
    /// Track shadow cutter: 將賽道根據陰影多邊形切割
    /// </summary>
    public class TrackShadowCutter : ITrackShadowCutter
    {
        /// 陰影的頂點列表，用於切割原始賽道
        private List<Polygon> shadowPolygons;

        /// <summary>
        /// Per-quad record kept during Process so AddPolygon can find which input quad a clipped
        /// vertex came from and read that quad's corners, UV rectangle and height.
        /// </summary>
        private class QuadInfo
        {
            /// <summary>
            /// Corners in input order; AddPolygon passes them to InterpolateQuadrilateralUV as
            /// qpts[1], qpts[0], qpts[2], qpts[3].
            /// </summary>
            public Vector3[] QuadPts;
            /// <summary>
            /// Clipper-space corners in the order p1, p0, p2, p3, used only for the point-in-quad
            /// test in AddPolygon.
            /// </summary>
            public IntPoint[] Points;
            public IntPoint Center;
            /// <summary>
            /// UVMin and UVMax bound the UV rectangle that the interpolated 0..1 quad coordinates
            /// are scaled into.
            /// </summary>
            public Vector2 UVMin;
            public Vector2 UVMax;
            /// <summary>
            /// Only ctx[0].Height is read, so every output vertex of one Process call gets the
            /// first quad's height.
            /// </summary>
            public float Height;
        }

        /// <summary>
        /// Target for generated mesh data; Process sets it at the start and resets it to null at
        /// the end, so AddPolygon works only while Process runs.
        /// </summary>
        private ITrackGeometryCollector collector;

        /// <summary>
        /// 切割賽道要使用的紋理和色階方向
        /// </summary>
        public enum UVDirection
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Decides in AddPolygon whether the first interpolated quad coordinate maps to U
        /// (Vertical) or to V (Horizontal).
        /// </summary>
        private UVDirection uvDirection;

        /// <summary>
        /// When true, Process replaces a quad whose two side segments cross with a triangle.
        /// </summary>
        private bool bCheckIntersection;

        //debug
        public bool bDebugTriangle = true;
        /// <summary>
        /// Rebuilt for each PolyTree passed to AddPolygon and appended to by CollectPolygon while
        /// bDebugTriangle is true.
        /// </summary>
        private StringBuilder debuggingLogStringBuilder;

        // 爲避免浮點數運算誤差，設定一個逼近零的值。
        internal static float epsilon = 0.00001f;

        /// <summary>
        /// The shadows are merged once here and reused by every later Process call, so different
        /// shadows need a new instance.
        /// </summary>
        public TrackShadowCutter(IList<IShadowPolygon> shadows, UVDirection uvDirection = UVDirection.Horizontal, bool bCheckIntersection = false)
        {
            this.uvDirection = uvDirection;
            this.bCheckIntersection = bCheckIntersection;
            BuildShadowPolygon(shadows);
        }

        /// <summary>
        /// convert shadows to clipper's polygons and merge them
        /// </summary>
        /// <param name="shadows"></param>
        private void BuildShadowPolygon(IList<IShadowPolygon> shadows)
        {
            // If no shadow has a usable outline, the union stays empty, so Process outputs every
            // quad as lit and nothing as shadowed.
            shadowPolygons = new List<Polygon>();
            int nShadow = shadows.Count;
            for (int i = 0; i < nShadow; i++)
            {
                List<IntPoint> polygon = shadows[i].Polygon;
                if (null != polygon && polygon.Count > 0)
                {
                    shadowPolygons.Add(shadows[i].Polygon);
                }
            }
            Clipper cliper = new Clipper(24);
            cliper.AddPaths(shadowPolygons, PolyType.ptSubject, true);
            // A positive fill keeps regions whose winding count is above zero, so overlapping
            // shadows become one outline, and an outline wound the other way adds nothing. The
            // union is written back into shadowPolygons, which Process uses as its clip set.
            cliper.Execute(ClipType.ctUnion, shadowPolygons, PolyFillType.pftPositive, PolyFillType.pftPositive);
        }

        public void Process(IList<TrackPolygonQuad> input, ITrackGeometryCollector collector)
        {
            this.collector = collector;
            List<QuadInfo> ctx = new List<QuadInfo>();
            int nQuadPolygon = input.Count;
            Polygons carvedPolygons = new Polygons(nQuadPolygon);
            Polygons intersectedPolygons = new Polygons(nQuadPolygon);
            // Capacity is n/2 rounded up, for example 5 quads give 2 + 1 = 3. It is only a size
            // hint.
            Polygons lightPolygons = new Polygons(nQuadPolygon / 2 + nQuadPolygon % 2);

            for (int i = 0, nQuad = input.Count; i < nQuad; i++)
            {
                TrackPolygonQuad quad = input[i];
                Vector3 js = quad.QuadPts[0];
                Vector3 ax = quad.QuadPts[1];
                Vector3 df = quad.QuadPts[2];
                Vector3 rs = quad.QuadPts[3];

                // Corners become Clipper integer points here; AddPolygon converts clipped points
                // back with the IntPoint overload of TranslatePoint.
                IntPoint p0 = ClipperUtility.TranslatePoint(js);
                IntPoint p1 = ClipperUtility.TranslatePoint(ax);
                IntPoint p2 = ClipperUtility.TranslatePoint(df);
                IntPoint p3 = ClipperUtility.TranslatePoint(rs);
                IntPoint center = ClipperUtility.TranslatePoint((js + ax + df + rs) * 0.25f);
                QuadInfo qi = new QuadInfo()
                {
                    Points = new IntPoint[4] { p1, p0, p2, p3 },
                    Center = new IntPoint(0, 0),
                    UVMin = quad.QuadUVMin,
                    UVMax = quad.QuadUVMax,
                    Height = quad.Height
                };

                qi.QuadPts = new Vector3[4];
                qi.QuadPts[0] = js;
                qi.QuadPts[1] = ax;
                qi.QuadPts[2] = df;
                qi.QuadPts[3] = rs;

                Polygon carvedPolygon;
                float t;
                // With the check on, segment ax→js is tested against rs→df on the XZ plane, and t
                // is the fraction along ax→js where they cross.
                if (bCheckIntersection && LineLineIntersection(ax, js, rs, df,out t))
                {
                    // Example: ax at x = 0, js at x = 2 and t = 0.5 put the crossing at x = 1. The
                    // polygon becomes the triangle ax, rs, crossing point.
                    Vector3 point = ax + t * (js - ax);
                    carvedPolygon = new Polygon(){
						ClipperUtility.TranslatePoint(ax),
						ClipperUtility.TranslatePoint(rs),
						ClipperUtility.TranslatePoint(point)
					};
                }
                else
                {
                    // Without a crossing, the outline visits corners 0, 2, 3, 1.
                    carvedPolygon = new Polygon() { p0, p2, p3, p1 };
                }

                // Later passes fill with pftPositive, where only positively wound areas count, so
                // each polygon is first turned to positive orientation.
                if (ClipperLib.Clipper.Orientation(carvedPolygon) == false)
                {
                    carvedPolygon.Reverse();
                }
                carvedPolygons.Add(carvedPolygon);
                // Even-index quads go to intersectedPolygons and odd ones to lightPolygons. Each
                // set is intersected with the shadows in its own pass, so two consecutive quads
                // never share a shadow pass.
                if (i % 2 == 0)
                {
                    intersectedPolygons.Add(carvedPolygon);
                }
                else
                {
                    lightPolygons.Add(carvedPolygon);
                }
                // ctx keeps the input order, and AddPolygon searches it front to back.
                ctx.Add(qi);
            }

            // Pass one takes all quads minus the shadows as a PolyTree, so holes that shadows
            // leave inside a quad can be joined into their outline before triangulation. The
            // result is added as lit.
            PolyTree result = new PolyTree();
            Clipper clipper = new Clipper();
            clipper.AddPaths(carvedPolygons, PolyType.ptSubject, true);
            clipper.AddPaths(this.shadowPolygons, PolyType.ptClip, true);
            if (clipper.Execute(ClipType.ctDifference, result))
            {
                AddPolygon(ctx, result, false);
            }

            // Passes two and three intersect the odd-index quads and then the even-index quads
            // with the shadows, as flat path lists added as shadowed.
            Clipper clipper2 = new Clipper();
            clipper2.AddPaths(lightPolygons, PolyType.ptSubject, true);
            clipper2.AddPaths(this.shadowPolygons, PolyType.ptClip, true);
            Polygons result3 = new Polygons();
            if (clipper2.Execute(ClipType.ctIntersection, result3, PolyFillType.pftPositive, PolyFillType.pftPositive))
            {
                AddPolygon(ctx, result3, true);
            }

            Clipper clipper3 = new Clipper();
            clipper3.AddPaths(intersectedPolygons, PolyType.ptSubject, true);
            clipper3.AddPaths(this.shadowPolygons, PolyType.ptClip, true);
            Polygons result4 = new Polygons();
            if (clipper3.Execute(ClipType.ctIntersection, result4, PolyFillType.pftPositive, PolyFillType.pftPositive))
            {
                AddPolygon(ctx, result4, true);
            }

            // Clears the reference so the collector is not held past this call.
            this.collector = null;
        }

        /// <summary>
        /// Needs collector set by Process. An empty ctx adds nothing, because there is no quad to
        /// supply height or UVs.
        /// </summary>
        private void AddPolygon(IList<QuadInfo> ctx, List<Polygon> polygons, bool bShadow)
        {
            if (ctx == null || ctx.Count <= 0)
            {
                return;
            }
            float height = ctx[0].Height;
            for (int i = 0; i < polygons.Count; i++)
            {
                // Vertices of each path are appended after the existing ones, and local triangle
                // indices are offset by this start. For example, with 40 vertices already present,
                // local index 2 becomes 42.
                int triStart = collector.vertices.Count;
                Polygon p = polygons[i];
                Vector2[] points = new Vector2[p.Count];
                for (int t = 0, nPoint = p.Count; t < nPoint; t++)
                {
                    // 2D copy of the Clipper X/Y for the triangulator, whose indices refer to
                    // positions in p.
                    points[t] = new Vector2((float)p[t].X, p[t].Y);
                }
                // Alpha 0 marks shadowed pieces and alpha 1 lit ones; RGB stays white.
                Color color = bShadow ? new Color(1f, 1f, 1f, 0f) : new Color(1f, 1f, 1f, 1f);
                for (int t = 0, nPoint = p.Count; t < nPoint; t++)
                {
                    // Vertex q of p becomes collector vertex triStart + q, lifted by height.
                    collector.vertices.Add(ClipperUtility.TranslatePoint(p[t]) + new Vector3(0, height, 0));
                    collector.normals.Add(Vector3.up);
                    collector.colors.Add(color);
                }
                Triangulator triangulator = new Triangulator(points);
                int[] indices = triangulator.Triangulate();
                for (int k = 0, nIndex = indices.Length; k < nIndex; k++)
                {
                    collector.triangles.Add(indices[k] + triStart);
                }
                // Source-quad index per vertex, filled triangle by triangle. A vertex shared by
                // several triangles keeps the quad of the last one, and a vertex in no triangle
                // keeps the default 0.
                int[] quadInfoIndex = new int[p.Count];
                for (int triIndex = 0, nTri = indices.Length / 3; triIndex < nTri; triIndex++)
                {
                    int index0 = indices[(triIndex * 3)];
                    int index1 = indices[(triIndex * 3) + 1];
                    int index2 = indices[(triIndex * 3) + 2];

                    IntPoint b = p[index0];
                    IntPoint c = p[index1];
                    IntPoint d = p[index2];
                    const float oneTri = 1.0f / 3.0f;
                    // Triangle centroid, for example (0,0), (30,0), (0,30) gives (10,10).
                    IntPoint porigin = new IntPoint(
                        (int)((b.X + c.X + d.X) * oneTri), (int)((b.Y + c.Y + d.Y) * oneTri));
                    // Falls back to quad 0 when no quad contains the centroid; when quads overlap,
                    // the first one that contains it wins.
                    int qi = 0;
                    for (int t = 0, nQuad2 = ctx.Count; t < nQuad2; t++)
                    {
                        if (ClipperUtility.Contains(ctx[t].Points, porigin))
                        {
                            qi = t;
                            break;
                        }
                    }
                    quadInfoIndex[index0] = qi;
                    quadInfoIndex[index1] = qi;
                    quadInfoIndex[index2] = qi;
                }
                for (int q = 0, nPoint = p.Count; q < nPoint; q++)
                {
                    QuadInfo qi = ctx[quadInfoIndex[q]];
                    Vector3[] qpts = qi.QuadPts;
                    // Maps the vertex into its quad's local coordinates, passing the corners in
                    // the same 1, 0, 2, 3 order as QuadInfo.Points.
                    Vector2 pt = Utility.InterpolateQuadrilateralUV(qpts[1], qpts[0], qpts[2], qpts[3], ClipperUtility.TranslatePoint(p[q]));
                    // Example with UVMin (0,0), UVMax (1,2) and pt (0.25, 0.5): Vertical gives
                    // (0.25, 1.0), while Horizontal swaps the coordinates and gives (0.5, 0.5).
                    if (uvDirection == UVDirection.Vertical)
                    {
                        Vector2 uv = new Vector2(qi.UVMin.x + pt.x * (qi.UVMax.x - qi.UVMin.x),
                            qi.UVMin.y + pt.y * (qi.UVMax.y - qi.UVMin.y));

                        collector.uv.Add(uv);
                    }
                    else
                    {
                        Vector2 uv = new Vector2(qi.UVMin.x + pt.y * (qi.UVMax.x - qi.UVMin.x),
                            qi.UVMin.y + pt.x * (qi.UVMax.y - qi.UVMin.y));

                        collector.uv.Add(uv);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the debug log, flattens the tree into outlines with holes joined, then hands them
        /// to the list overload.
        /// </summary>
        private void AddPolygon(IList<QuadInfo> ctx, PolyTree polytree, bool bShadow)
        {
            if (bDebugTriangle)
            {
                debuggingLogStringBuilder = new StringBuilder();
                debuggingLogStringBuilder.AppendFormat("[ShadowCutter]\n");
            }

            Polygons collectedPolygon = new Polygons();
            CollectPolygon(polytree, collectedPolygon, 0);

            AddPolygon(ctx, collectedPolygon, bShadow);
        }

        /// <summary>
        /// Depth-first walk that flattens the tree. Holes are joined into their parents' outlines,
        /// and contours with fewer than 3 points are dropped while their children are still visited.
        /// </summary>
        private void CollectPolygon(PolyNode polynode, Polygons polygons, int level)
        {
            // A PolyTree root has no contour of its own, so only its descendants produce output.
            if (polynode.Contour.Count >= 3 && !polynode.IsHole)
            {
                if (bDebugTriangle)
                {
                    for (int i = 0; i < level; i++)
                        debuggingLogStringBuilder.Append('\t');
                    debuggingLogStringBuilder.AppendFormat("Contour = {0}{1}", polynode.Contour.Count, polynode.IsHole ? ", HOLE" : string.Empty);
                    debuggingLogStringBuilder.Append('\n');
                }
                // Only hole children with at least 3 points are cut into the outline. Outer
                // contours nested inside those holes are reached by the recursion below.
                Polygons holes = polynode.Childs.ConvertAll(child => child.Contour).FindAll(hole => hole.Count >= 3);
                polygons.Add(ClipperUtility.JoinHoles(polynode.Contour, holes));
            }
            // Every child is visited, including holes, whose own contours are then skipped by the
            // IsHole test.
            for (int i = 0; i < polynode.ChildCount; i++)
            {
                CollectPolygon(polynode.Childs[i], polygons, level + 1);
            }
        }

        /// <summary>
        /// 檢查兩段線段是否有交點
        /// </summary>
        public static bool LineLineIntersection(Vector3 u1, Vector3 u2, Vector3 v1, Vector3 v2, out float dt)
        {
            // Uses only X and Z. beta is the position along u1→u2 and tao the position along
            // v1→v2.
            dt = 0;
            // Cross product of the two directions; a value near zero means parallel or degenerate
            // segments, and no crossing is reported.
            float fUpperDelta = ((v2.z - v1.z) * (u2.x - u1.x)) - ((v2.x - v1.x) * (u2.z - u1.z));
            if (Mathf.Abs(fUpperDelta) < epsilon) return false; // 確認方且不爲零
            float fUpperB = ((v2.x - v1.x) * (u1.z - v1.z)) - ((v2.z - v1.z) * (u1.x - v1.x));
            float fUpperArea = ((u2.x - u1.x) * (u1.z - v1.z)) - ((u2.z - u1.z) * (u1.x - v1.x));
            float fBeta = fUpperB / fUpperDelta;
            float fTao = fUpperArea / fUpperDelta;
            // dt is set before the range check, so a false result can carry a beta outside 0..1.
            // Process reads it only after a true result.
            dt = fBeta;
            // Example: u from (0,0) to (2,0) and v from (1,−1) to (1,1) on XZ give delta 4 and
            // both numerators 2, so beta = tao = 0.5 and the crossing is at x = 1. The range is
            // inclusive, so touching endpoints count.
            if (fBeta < 0 || fTao < 0 || fBeta > 1 || fTao > 1) return false;
            return true;
        }



    }

}
