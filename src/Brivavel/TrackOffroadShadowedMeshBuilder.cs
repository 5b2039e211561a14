/*
 * Builds the off-road strip mesh for one track range and splits it by scene shadows.
 * ProcessTriangles gathers the shadow polygons near the range and unions them with Clipper. For
 * each segment between the upper and off-road edges, it clips the segment's outline against that
 * union: the difference becomes lit geometry and the intersection becomes shadowed geometry, told
 * apart by vertex color alpha 1 or 0. Both are triangulated into one shared
 * TrackGeometryCollector, and a curb quad is then added per segment between the base and upper
 * points. Generate must call ProcessTriangles first, because it reads the collector left in
 * geomCollector, recenters it and writes it into the object's shared mesh.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections.Generic;
using ClipperLib;

namespace Brivavel
{
    public class TrackOffroadShadowedMeshBuilder : TrackOffroadMeshBuilder
    {
        protected ISceneLightingInfo sceneLighting;

        /// <summary>
        /// Filled by ProcessTriangles and read by Generate; set to null when processing throws,
        /// which makes Generate leave the mesh untouched.
        /// </summary>
        protected TrackGeometryCollector geomCollector;

        /// <summary>
        /// When true, ProcessTriangles creates the log builder for the length of one call, and the
        /// append calls in the polygon helpers rely on it being non-null then.
        /// </summary>
        private bool bDebugTriangle = false;
        private StringBuilder debuggingLogStringBuilder = null;

        public TrackOffroadShadowedMeshBuilder(TrackThemeBase theme,
                                            ITrackGeometryInfo[] leftGeomInfos,
                                            ITrackGeometryInfo[] rightGeomInfos,
                                            ITrackNodeAccess na,
                                            ISceneLightingInfo sl)
            : base(theme, leftGeomInfos, rightGeomInfos, na)
        {
            sceneLighting = sl;
        }


        /// <summary>
        /// Lower bound on the determinant magnitude in LineLineIntersection; smaller values are
        /// treated as parallel lines.
        /// </summary>
        internal static float epsilon = 1e-05f;

        /// <summary>
        /// Per-segment state handed to the emit helpers: the quad being built, its four corners for
        /// UV interpolation, the UV range to map onto, and the collector that receives vertices.
        /// </summary>
        class Context
        {
            public int QuadIndex;
            public Vector2 QuadUVMin;
            public Vector2 QuadUVMax;
            /// <summary>
            /// Corner order matters: AddCurb uses 0 and 1 as one edge and 2 and 3 as the next, and
            /// UV interpolation reads them as 1, 0, 2, 3.
            /// </summary>
            public Vector3[] QuadPts;

            public TrackGeometryCollector collector;

            public float GroundHeight;
            public float OffRoadHeight;
        }

        /// <summary>
        /// Flattens a clipper PolyTree into plain contours and emits them. Holes are joined into
        /// their parents' contours, so they stay open.
        /// </summary>
        void AddPolygon(Context ctx, PolyTree polytree, bool bShadow)
        {
            var polygons = new List<List<IntPoint>>();

            if (bDebugTriangle)
            {
                debuggingLogStringBuilder.Append( "\nPolytree\n" );
            }

            CollectPolygon( polytree, polygons, 0 );

            AddPolygon( ctx, polygons, bShadow );
        }

        /// <summary>
        /// Walks the tree depth first. Nodes with fewer than three points, such as the contour-less
        /// root, and holes, which go into their parents' contours, are skipped but their children
        /// are still visited; level only sets the indentation of the debug log.
        /// </summary>
        void CollectPolygon(PolyNode polynode, List<List<IntPoint>> polygons, int level )
        {
            if ( polynode.Contour.Count >= 3 && !polynode.IsHole )
            {
                if ( bDebugTriangle )
                {
                    for ( int i = 0; i < level; ++i )
                    {
                        debuggingLogStringBuilder.Append( '\t' );
                    }
                    debuggingLogStringBuilder.AppendFormat( "Contour = {0}{1}",
                                                            polynode.Contour.Count,
                                                            polynode.IsHole ? ", HOLE" : string.Empty );
                    debuggingLogStringBuilder.Append( '\n' );
                }

                // Only this node's direct children are holes; an island inside a hole is that
                // hole's child, so the recursion below reaches it as a contour of its own.
                var holes = polynode.Childs.ConvertAll( child => child.Contour ).FindAll( hole => hole.Count >= 3 );
                // Joining turns each outer contour and its holes into one outline that the
                // triangulator can take.
                polygons.Add( ClipperUtility.JoinHoles( polynode.Contour, holes ) );
            }

            for ( int i = 0; i < polynode.ChildCount; ++i )
            {
                CollectPolygon( polynode.Childs[i], polygons, level + 1 );
            }
        }
        
        /// <summary>
        /// Triangulates each contour and appends it to the collector. Every vertex adds exactly one
        /// entry each to vertices, normals, uv and colors, as AddCurb also does, which keeps those
        /// lists the same length.
        /// </summary>
        void AddPolygon(Context ctx, List<List<IntPoint>> polygons, bool bShadow)
        {
            for (int i = 0, s = polygons.Count; i < s; ++i)
            {
                var polygon = polygons[i];

                // The triangulator gets the raw integer coordinates; only shape and point order
                // matter, since its indices are mapped back onto the same points.
                Vector2[] arrPts = new Vector2[polygon.Count];
                for (int j = 0, p = polygon.Count; j < p; ++j)
                {
                    arrPts[j] = new Vector2(polygon[j].X, polygon[j].Y);
                }

                Triangulator triangulator = new Triangulator(arrPts);
                int[] indices = triangulator.Triangulate();

                var geometnry = ctx.collector;

                // Triangulator indices start at zero for each contour, so they are shifted by the
                // number of vertices already in the shared collector.
                int offset = geometnry.vertices.Count;
                for (int j = 0, p = polygon.Count; j < p; ++j)
                {
                    // Position comes from the clipper point, lifted by the off-road height; all
                    // faces point straight up.
                    geometnry.vertices.Add(ClipperUtility.TranslatePoint(polygon[j]) + new Vector3(0, ctx.OffRoadHeight, 0));
                    geometnry.normals.Add(Vector3.up);

                }
                for (int j = 0, p = indices.Length; j < p; ++j)
                {
                    geometnry.triangles.Add(indices[j] + offset);
                }

                for (int j = 0, p = polygon.Count; j < p; ++j)
                {
                    // Finds where the point lies inside the segment quad as a 0..1 pair, then maps
                    // it into the UV range. Example: offsetUV (0.5, 0.25) with UVMin (1, 2) and
                    // UVMax (0, 4) gives u = 1 + 0.5 × (0 − 1) = 0.5 and v = 2 + 0.25 × 2 = 2.5.
                    Vector2 offsetUV = Utility.InterpolateQuadrilateralUV(ctx.QuadPts[1], ctx.QuadPts[0],
                                                                          ctx.QuadPts[2], ctx.QuadPts[3],
                                                                          ClipperUtility.TranslatePoint(polygon[j]));

                    Vector2 uv = new Vector2( ctx.QuadUVMin.x + ( offsetUV.x * ( ctx.QuadUVMax.x - ctx.QuadUVMin.x ) ),
                                              ctx.QuadUVMin.y + ( offsetUV.y * ( ctx.QuadUVMax.y - ctx.QuadUVMin.y ) ) );
                    geometnry.uv.Add(uv);

                    // Alpha carries the shadow flag: 0 for pieces inside a shadow, 1 for lit
                    // pieces.
                    Color color = bShadow ? new Color( 1, 1, 1, 0 ) : new Color( 1, 1, 1, 1 );

                    geometnry.colors.Add(color);
                }
            }
        }

        /// <summary>
        /// Appends one quad as two triangles with a flat normal; corners 0 and 1 take the low V
        /// edge of the UV range and corners 2 and 3 take the high one.
        /// </summary>
        void AddCurb(Context ctx)
        {
            var geometnry = ctx.collector;

            int offset = geometnry.vertices.Count;
            geometnry.vertices.Add(ctx.QuadPts[0]);
            geometnry.vertices.Add(ctx.QuadPts[1]);
            geometnry.vertices.Add(ctx.QuadPts[2]);
            geometnry.vertices.Add(ctx.QuadPts[3]);

            var qUVMin = ctx.QuadUVMin;
            var qUVMax = ctx.QuadUVMax;
            var v = ctx.QuadPts[1] - ctx.QuadPts[0];
            var w = ctx.QuadPts[2] - ctx.QuadPts[0];
            // Both triangles share this face normal; the cross order w × v sets which side it
            // faces, and the winding 0-2-1, 1-2-3 below uses the same corners.
            var n = Vector3.Cross(w, v);
            var normal = n.normalized;
            for (int k = 0; k < 4; ++k)
            {
                geometnry.normals.Add(normal);
            }

            geometnry.triangles.Add(offset);
            geometnry.triangles.Add(offset + 2);
            geometnry.triangles.Add(offset + 1);
            geometnry.triangles.Add(offset + 1);
            geometnry.triangles.Add(offset + 2);
            geometnry.triangles.Add(offset + 3);

            geometnry.uv.Add(new Vector2(qUVMin.x, qUVMin.y));
            geometnry.uv.Add(new Vector2(qUVMax.x, qUVMin.y));
            geometnry.uv.Add(new Vector2(qUVMin.x, qUVMax.y));
            geometnry.uv.Add(new Vector2(qUVMax.x, qUVMax.y));

            bool bShadow = false;
            Color color = bShadow ? new Color(1, 1, 1, 0) : new Color( 1, 1, 1, 1 );
            for ( int k = 0; k < 4; ++k )
            {
                geometnry.colors.Add(color);
            }
        }

        /// <summary>
        /// Intersects segments u1-u2 and v1-v2 in the x-z plane, ignoring y. dt is the parameter
        /// along u and is set whenever the lines are not parallel, even when false is returned;
        /// true only if both parameters lie in 0..1. Example: u from (0,0,0) to (2,0,0), v from
        /// (1,0,-1) to (1,0,1): det = 4, uA = 2 and uB = 2, so dt = 0.5 and both are in range.
        /// </summary>
        public static bool LineLineIntersection(Vector3 u1, Vector3 u2, Vector3 v1, Vector3 v2, out float dt)
        {
            dt = 0;
            var det = (v2.z - v1.z) * (u2.x - u1.x) - (v2.x - v1.x) * (u2.z - u1.z);
            if (Mathf.Abs(det) < epsilon)
            {
                return false;
            }

            var uA = (v2.x - v1.x) * (u1.z - v1.z) - (v2.z - v1.z) * (u1.x - v1.x);
            var uB = (u2.x - u1.x) * (u1.z - v1.z) - (u2.z - u1.z) * (u1.x - v1.x);

            float onedet = uA / det;
            float uB2 = uB / det;
            dt = onedet;
            if (onedet < 0 || uB2 < 0 || onedet > 1 || uB2 > 1)
            {
                return false;
            }

            return true;
        }

        public void ProcessTriangles(int index)
        {
            if (bDebugTriangle)
            {
                debuggingLogStringBuilder = new StringBuilder();
                debuggingLogStringBuilder.AppendFormat("[Offroad] ProcessTriangles( {0} )", index);
            }

            // Ground sits below zero by the theme's road bias, and the off-road surface height is
            // measured from it.
            float ground = -trackTheme.RoadBias;
            float ofosr = data.OffRoadHeight + ground;

            geomCollector = new TrackGeometryCollector();

            var rData = rangeData[index];
            var polygons = new List<List<IntPoint>>();
            {
                // Only shadows that pass the distance test for the range widened by 20 on each
                // side are kept.
                for (int i = 0, s = sceneLighting.ShadowPolygons.Count; i < s; ++i)
                {
                    var shadowPolygon = sceneLighting.ShadowPolygons[i];
                    if (shadowPolygon.TestDistance(rData.Start - 20, rData.End + 20))
                    {
                        var polygon = shadowPolygon.Polygon;
                        polygons.Add(polygon);
                    }
                }

                Clipper clipper = new Clipper();
                clipper.AddPaths( polygons, PolyType.ptSubject, true);
                // The union result replaces the collected list, so overlapping shadows become
                // single regions before clipping; positive fill counts only areas wound
                // positively.
                clipper.Execute(ClipType.ctUnion, polygons, PolyFillType.pftPositive, PolyFillType.pftPositive);
            }

            try
            {
                // One iteration per segment between consecutive points, so n points yield n − 1
                // segments and fewer than two points yield none.
                for (int i = 0, s = rData.Points.Count - 1; i < s; ++i)
                {
                    Context ctx = new Context();
                    ctx.QuadIndex = i;

                    // Left and right sides run u in opposite directions; v comes from this
                    // segment's pair of UV entries, so segment 3 reads UV[6] and UV[7].
                    if (!rData.isLeft)
                    {
                        ctx.QuadUVMin = new Vector2(0, rData.UV[i * 2]);
                        ctx.QuadUVMax = new Vector2(1, rData.UV[i * 2 + 1]);
                    }
                    else
                    {
                        ctx.QuadUVMin = new Vector2(1, rData.UV[i * 2]);
                        ctx.QuadUVMax = new Vector2(0, rData.UV[i * 2 + 1]);
                    }

                    ctx.QuadPts = rData.isLeft ?
                                    new Vector3[4] { rData.OffRoadPoints[i], rData.UpperPoints[i], rData.OffRoadPoints[i + 1], rData.UpperPoints[i + 1] } :
                                    new Vector3[4] { rData.UpperPoints[i], rData.OffRoadPoints[i], rData.UpperPoints[i + 1], rData.OffRoadPoints[i + 1] };


                    ctx.collector = geomCollector;

                    ctx.GroundHeight = ground;
                    ctx.OffRoadHeight = ofosr;

                    List<IntPoint> polygon;

                    float dt;
                    // If the rung at i and the rung at i + 1 cross, the four-point outline would
                    // intersect itself, so only the triangle from the two upper points to the
                    // crossing point is used.
                    if ( LineLineIntersection( rData.UpperPoints[i], rData.OffRoadPoints[i], rData.UpperPoints[i + 1], rData.OffRoadPoints[i + 1], out dt ) )
                    {
                        // dt is the fraction along the rung at i from its upper point to its
                        // off-road point, so the crossing point is found by linear interpolation.
                        Vector3 mid = rData.UpperPoints[i] + ( rData.OffRoadPoints[i] - rData.UpperPoints[i] ) * dt;

                        polygon = new List<IntPoint>() { ClipperUtility.TranslatePoint( rData.UpperPoints[i] ),
                                                         ClipperUtility.TranslatePoint( rData.UpperPoints[i + 1] ),
                                                         ClipperUtility.TranslatePoint( mid ) };

                        // The off-road corners are swapped so that UV interpolation matches the
                        // crossed rungs.
                        ctx.QuadPts = rData.isLeft ?
                                      new Vector3[4] { rData.OffRoadPoints[i + 1], rData.UpperPoints[i], rData.OffRoadPoints[i], rData.UpperPoints[i + 1] } :
                                      new Vector3[4] { rData.UpperPoints[i], rData.OffRoadPoints[i + 1], rData.UpperPoints[i + 1], rData.OffRoadPoints[i] };
                    }
                    else
                    {
                        // Corner order 0, 2, 3, 1 walks the quad as an outline instead of the
                        // zigzag order stored in QuadPts.
                        polygon = new List<IntPoint>() { ClipperUtility.TranslatePoint( ctx.QuadPts[0] ),
                                                         ClipperUtility.TranslatePoint( ctx.QuadPts[2] ),
                                                         ClipperUtility.TranslatePoint( ctx.QuadPts[3] ),
                                                         ClipperUtility.TranslatePoint( ctx.QuadPts[1] ) };
                    }

                    // Makes the subject wind positively, so the positive fill rule of the
                    // intersection below treats its inside as filled.
                    if (!Clipper.Orientation(polygon))
                    {
                        polygon.Reverse();
                    }

                    // The same clipper runs twice, once for each operation, with the shadow union
                    // as clip and this segment's outline as subject.
                    var clipper = new Clipper();
                    clipper.AddPaths(polygons, PolyType.ptClip, true);
                    clipper.AddPath(polygon, PolyType.ptSubject, true);

                    bool bClipWithTree = true;
                    if (bClipWithTree)
                    {
                        {
                            PolyTree solutionTree = new PolyTree();
                            // Difference leaves the parts of the segment outside every shadow;
                            // these are emitted as lit.
                            bool success = clipper.Execute(ClipType.ctDifference, solutionTree);
                            if (success)
                            {
                                AddPolygon(ctx, solutionTree, false);
                            }
                        }

                        {
                            PolyTree solutionTree = new PolyTree();
                            // Intersection leaves the parts inside a shadow; these are emitted
                            // with alpha 0.
                            bool success = clipper.Execute(ClipType.ctIntersection, solutionTree, PolyFillType.pftPositive, PolyFillType.pftPositive);
                            if (success)
                            {
                                AddPolygon(ctx, solutionTree, true);
                            }
                        }
                    }
                    else
                    {
                        {
                            var solutionSet = new List<List<IntPoint>>();
                            bool success = clipper.Execute(ClipType.ctDifference, solutionSet);
                            if (success)
                            {
                                AddPolygon(ctx, solutionSet, false);
                            }
                        }

                        {
                            var solutionSet = new List<List<IntPoint>>();

                            bool success = clipper.Execute(ClipType.ctIntersection, solutionSet, PolyFillType.pftPositive, PolyFillType.pftPositive);
                            if (success)
                            {
                                AddPolygon(ctx, solutionSet, true);
                            }
                        }
                    }
                }

                {
                    // A second pass adds the curb quads between the base points and the upper
                    // points, reusing one context and its corner array across segments.
                    Context ctx = new Context();

                    ctx.collector = geomCollector;

                    ctx.GroundHeight = ground;
                    ctx.OffRoadHeight = ofosr;

                    ctx.QuadPts = new Vector3[4];

                    for (int i = 0, s = rData.Points.Count - 1; i < s; ++i)
                    {
                        // Unlike the off-road pass, u runs from 1 to 0 on both sides.
                        ctx.QuadUVMin = new Vector2(1, rData.UV[i * 2]);
                        ctx.QuadUVMax = new Vector2(0, rData.UV[i * 2 + 1]);

                        if (rData.isLeft)
                        {
                            {
                                ctx.QuadPts[0] = rData.Points[i];
                                ctx.QuadPts[1] = rData.UpperPoints[i];
                                ctx.QuadPts[2] = rData.Points[i + 1];
                                ctx.QuadPts[3] = rData.UpperPoints[i + 1];
                            }
                        }
                        else
                        {
                            {
                                ctx.QuadPts[0] = rData.UpperPoints[i];
                                ctx.QuadPts[1] = rData.Points[i];
                                ctx.QuadPts[2] = rData.UpperPoints[i + 1];
                                ctx.QuadPts[3] = rData.Points[i + 1];
                            }
                        }

                        AddCurb(ctx);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure discards the whole collector, including geometry already added for
                // this range.
                geomCollector = null;
            }

            if (bDebugTriangle)
            {
                debuggingLogStringBuilder = null;
            }
        }

        protected override void Generate(GameObject GO, int index)
        {
            ProcessTriangles(index);

            // Nothing is written when processing failed, so the mesh keeps its previous content.
            if (geomCollector == null || geomCollector.vertices == null) return;

            Transform tr = GO.transform;
            // The object moves to the bounds center and vertices are shifted back by it, which
            // keeps their placement while storing them near the origin. Example: center (10, 0, 5)
            // turns vertex (12, 1, 5) into (2, 1, 0).
            Bounds bounds = CalclulateBounds(geomCollector.vertices);
            Vector3 center = bounds.center;
            tr.localPosition = bounds.center;
            for (int i = 0, s = geomCollector.vertices.Count; i < s; ++i)
            {
                geomCollector.vertices[i] = geomCollector.vertices[i] - center;
            }

            MeshFilter mf = GO.GetComponent<MeshFilter>();
            Mesh mesh = mf.sharedMesh;
            mesh.Clear( false );
            // Vertices are assigned before triangles so that the indices refer to existing
            // vertices when Unity checks them.
            mesh.vertices = geomCollector.vertices.ToArray();
            mesh.normals = geomCollector.normals.ToArray();
            mesh.triangles = geomCollector.triangles.ToArray();
            mesh.uv = geomCollector.uv.ToArray();
            mesh.colors = geomCollector.colors.ToArray();
            mesh.RecalculateBounds();

        }
    }
}
