/*
 * Builds a quadtree of the track's footprint in the x-z plane and answers whether a shape or a
 * point overlaps the road. InitializeNodes steps along the track every unitLength and inserts
 * either a centerline segment node or a quad spanning the road plus its extension on both sides,
 * chosen by lineNode, with a second strip for double-lane roads. IntersectionTest pads the query
 * bounds, asks the base QuadTree for candidates, and runs each node's exact test, stopping at the
 * first hit. Each shape test also logs a TestRecord, as failed on a hit and as successful
 * otherwise.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Brivavel
{
    /// <summary>
    /// Snapshot of one shape test: the tested points and, on a hit, the segment or quad that was
    /// hit.
    /// </summary>
    public class TestRecord
    {
        public Vector3[] points;
        public Vector3 linePoint0;
        public Vector3 linePoint1;
        public Vector3[] quadPoints;
    }

    /// <summary>
    /// Road quad node whose corners are stored as left, right, next left, next right.
    /// </summary>
    public class TrackQuadQTNode : IQuadObject
    {
        public Vector3[] points;
        Rect bounds;

        public TrackQuadQTNode(Vector3[] points)
        {
            this.points = points;

            Vector3 maxv = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 minv = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            for (int i = 0; i < points.Length; ++i)
            {
                maxv = Vector3.Max(maxv, points[i]);
                minv = Vector3.Min(minv, points[i]);
            }
            // Bounds lie in the x-z plane: the Rect's x and y hold world x and z, and heights are
            // ignored.
            bounds = new Rect(minv.x, minv.z, maxv.x - minv.x, maxv.z - minv.z);
        }



        public Rect Bounds
        {
            get { return bounds; }
        }

        public bool RectIntersect(Vector3[] pts)
        {

            return rectangles(points, pts);
        }
        public bool RectIntersect(Vector3 pt)
        {
            // Only a strict inside result counts; a point exactly on the edge returns -1 and so is
            // reported as no hit. The corners are walked as an outline: left, right, next right,
            // next left.
            return (PointInPolygon(pt, new[] { points[0], points[1], points[3], points[2] }) == 1);

        }
        /// <summary>
        /// Separating axis test on the points' x and y: each edge of either polygon gives a normal,
        /// both point sets are projected onto it, and a gap between the two intervals proves they
        /// do not overlap. Null marks an interval that has no points yet.
        /// </summary>
        private bool IsPolygonsIntersecting(Vector3[] a, Vector3[] b)
        {
            foreach (var polygon in new[] { a, b })
            {
                for (var i1 = 0; i1 < polygon.Length; i1++)
                {
                    var i2 = (i1 + 1) % polygon.Length;
                    var p1 = polygon[i1];
                    var p2 = polygon[i2];

                    var normal = new Vector2(p2.y - p1.y, p1.x - p2.x);

                    double? minA = null, maxA = null;
                    foreach (var p in a)
                    {
                        var projected = normal.x * p.x + normal.y * p.y;
                        if (minA == null || projected < minA)
                            minA = projected;
                        if (maxA == null || projected > maxA)
                            maxA = projected;
                    }

                    double? minB = null, maxB = null;
                    foreach (var p in b)
                    {
                        var projected = normal.x * p.x + normal.y * p.y;
                        if (minB == null || projected < minB)
                            minB = projected;
                        if (maxB == null || projected > maxB)
                            maxB = projected;
                    }

                    if (maxA < minB || maxB < minA)
                        return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Containment of either first corner counts as a hit at once. Otherwise four edge axes are
        /// tested, two from each shape: the track segment's edges 0-1 (across the road) and 0-2
        /// (along it), the shape's edges 0-1 and 1-2.
        /// </summary>
        public bool rectangles(Vector3[] track, Vector3[] rect)
        {
            if (PointInPolygon(track[0], rect) == 1 || PointInPolygon(rect[0], track) == 1)
            {
                return true;
            }

            // Each call returns false when all four points of the other shape project past the
            // same end of the axis edge, which proves separation along it.
            if (!isProjectedAxisCollision( track[0], track[1], rect[0], rect[1], rect[2], rect[3] ))
            {
                return false;
            }
            if (!isProjectedAxisCollision( track[0], track[2], rect[0], rect[1], rect[2], rect[3] ))
            {
                return false;
            }
            if (!isProjectedAxisCollision( rect[0], rect[1], track[0], track[1], track[2], track[3] ))
            {
                return false;
            }
            if (!isProjectedAxisCollision( rect[1], rect[2], track[0], track[1], track[2], track[3] ))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Projects p1..p4 onto the line through b1 and b2 and reports false only when every foot
        /// lies past the same end of segment b1-b2. Vertical and horizontal segments are handled
        /// apart to avoid a zero slope difference; float.Epsilon makes those branches apply only to
        /// exactly equal coordinates.
        /// </summary>
        public bool isProjectedAxisCollision(Vector3 b1, Vector3 b2, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            float p1proj, p2proj, p3proj, p4proj, minp1p2z, maxp1p2z, minp3p4z, maxp3p4z;
            if (Mathf.Abs(b1.x - b2.x) < float.Epsilon)
            {
                // For a segment parallel to z, the points' z values are compared directly against
                // the segment's z range.
                float value = b1.x;
                p4proj = p3proj = p2proj = p1proj = value;
                minp1p2z = p1.z;
                maxp1p2z = p2.z;
                minp3p4z = p3.z;
                maxp3p4z = p4.z;

                if (b1.z > b2.z)
                {
                    if ((minp1p2z > b1.z && maxp1p2z > b1.z && minp3p4z > b1.z && maxp3p4z > b1.z) ||
                        (minp1p2z < b2.z && maxp1p2z < b2.z && minp3p4z < b2.z && maxp3p4z < b2.z))
                        return false;
                }
                else
                {
                    if ((minp1p2z > b2.z && maxp1p2z > b2.z && minp3p4z > b2.z && maxp3p4z > b2.z) ||
                        (minp1p2z < b1.z && maxp1p2z < b1.z && minp3p4z < b1.z && maxp3p4z < b1.z))
                        return false;

                }
                return true;
            }
            else if (Mathf.Abs(b1.z - b2.z) < float.Epsilon)
            {
                // For a segment parallel to x, each projection is just the point's x.
                p1proj = p1.x;
                p2proj = p2.x;
                p3proj = p3.x;
                p4proj = p4.x;

                float value = b1.z;
                maxp3p4z = minp3p4z =
                maxp1p2z = minp1p2z = value;
            }
            else
            {
                // The line is z = kd·x − b; each pNproj is the x of that point's perpendicular
                // foot, and the four z values below are the feet's z. Example: b1 (0,0,0) and b2
                // (2,0,2) give kd = 1, b = 0 and kn_1 = 0.5, so p (2,0,0) projects to x = 1,
                // inside 0..2.
                float kd = (b1.z - b2.z) / (b1.x - b2.x);
                float kd_1 = 1.0f / (kd);
                float b = b2.x * kd - b2.z;
                float kn_1 = 1 / (kd + kd_1);
                p1proj = (p1.z + b + p1.x * kd_1) * kn_1;
                p2proj = (p2.z + b + p2.x * kd_1) * kn_1;
                p3proj = (p3.z + b + p3.x * kd_1) * kn_1;
                p4proj = (p4.z + b + p4.x * kd_1) * kn_1;
                minp1p2z = p1.z + (p1.x - p1proj) * kd_1;
                maxp1p2z = p2.z + (p2.x - p2proj) * kd_1;
                minp3p4z = p3.z + (p3.x - p3proj) * kd_1;
                maxp3p4z = p4.z + (p4.x - p4proj) * kd_1;
            }

            // The order of b1 and b2 does not matter; the larger x is taken as the upper end.
            if (b1.x > b2.x)
            {
                if ((p1proj > b1.x && p2proj > b1.x && p3proj > b1.x && p4proj > b1.x) ||
                    (p1proj < b2.x && p2proj < b2.x && p3proj < b2.x && p4proj < b2.x))
                    return false;
            }
            else
            {
                if ((p1proj > b2.x && p2proj > b2.x && p3proj > b2.x && p4proj > b2.x) ||
                    (p1proj < b1.x && p2proj < b1.x && p3proj < b1.x && p4proj < b1.x))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Classifies pt against the closed outline in the x-z plane: 1 inside, 0 outside, −1 on an
        /// edge or vertex within Mathf.Approximately tolerance; outlines with fewer than three
        /// points give 0.
        /// </summary>
        public static int PointInPolygon(Vector3 pt, Vector3[] path)
        {
            int result = 0, cnt = path.Length;
            if (cnt < 3) return 0;
            Vector3 ip = path[0];
            for (int i = 1; i <= cnt; ++i)
            {
                Vector3 ipNext = (i == cnt ? path[0] : path[i]);
                // Boundary checks: pt equal to a vertex, or lying on a horizontal edge between its
                // two x values.
                if (Mathf.Approximately(ipNext.z, pt.z))
                {
                    if (Mathf.Approximately(ipNext.x, pt.x) || (Mathf.Approximately(ip.z, pt.z) && (ipNext.x > pt.x) == (ip.x < pt.x))) return -1;
                }
                // Counts edges that cross pt's z line to the right of pt, toggling result each
                // time. Example: square (0,0),(2,0),(2,2),(0,2) as (x,z) with pt (1,1): the edge
                // at x = 2 crosses to the right and toggles result to 1, the edge at x = 0 does
                // not, so 1 is returned.
                if ((ip.z < pt.z) != (ipNext.z < pt.z))
                {
                    if (ip.x >= pt.x)
                    {
                        if (ipNext.x > pt.x) result = 1 - result;
                        else
                        {
                            // When the edge straddles pt in x, the sign of this cross product
                            // tells which side of the edge pt is on; zero means pt lies on the
                            // edge.
                            float d = (ip.x - pt.x) * (ipNext.z - pt.z) - (ipNext.x - pt.x) * (ip.z - pt.z);
                            if (Mathf.Approximately(d, 0)) return -1;
                            if ((d > 0) == (ipNext.z > ip.z)) result = 1 - result;
                        }
                    }
                    else
                    {
                        if (ipNext.x > pt.x)
                        {
                            float d = (ip.x - pt.x) * (ipNext.z - pt.z) - (ipNext.x - pt.x) * (ip.z - pt.z);
                            if (Mathf.Approximately(d, 0)) return -1;
                            if ((d > 0) == (ipNext.z > ip.z)) result = 1 - result;
                        }
                    }
                }
                ip = ipNext;
            }
            return result;
        }



    }

    /// <summary>
    /// Track centerline segment node; its shape test only checks the segment against the shape's
    /// edges, so a segment lying wholly inside a shape gives false.
    /// </summary>
    public class TrackLineQTNode : IQuadObject
    {
        public Vector3 point0;
        public Vector3 point1;
        Rect bounds;
        public event System.EventHandler BoundsChanged;

        public TrackLineQTNode(Vector3 p0, Vector3 p1)
        {
            point0 = p0;
            point1 = p1;

            Vector3 maxv = Vector3.Max(point0, point1);
            Vector3 minv = Vector3.Min(point0, point1);

            bounds = new Rect(minv.x, minv.z, maxv.x - minv.x, maxv.z - minv.z);
        }


        public Rect Bounds { get { return bounds; } }

        public bool RectIntersect(Vector3[] pts)
        {
            if (LineLineIntersect(point0, point1, pts[0], pts[1]))
            {
                return true;
            }
            if (LineLineIntersect(point0, point1, pts[1], pts[2]))
            {
                return true;
            }
            if (LineLineIntersect(point0, point1, pts[2], pts[3]))
            {
                return true;
            }
            if (LineLineIntersect(point0, point1, pts[3], pts[0]))
            {
                return true;
            }
            return false;
        }
        public bool RectIntersect(Vector3 pt)
        {
            // Points never hit a segment node.
            return false;
        }

        /// <summary>
        /// Segment-segment test in x-z: alpha is the parameter along a and beta along b, and both
        /// must lie in 0..1. Parallel segments, including overlapping collinear ones, give false.
        /// </summary>
        private bool LineLineIntersect(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2)
        {
            Vector3 da = a2 - a1;
            Vector3 db = b2 - b1;
            float den = da.x * db.z - da.z * db.x;
            if (den == 0)
                return false;

            Vector3 d = b1 - a1;
            float alpha = (d.x * db.z - d.z * db.x) / den;
            if (alpha < 0 || alpha > 1) return false;

            float beta = (d.x * da.z - d.z * da.x) / den;
            if (beta < 0 || beta > 1) return false;
            return true;

        }
    }

    public class TrackQuadTree : QuadTree
    {
        public const float minLeafSize = 25.0f;
        /// <summary>
        /// Track length covered by each inserted node, which is also the step between nodes.
        /// </summary>
        public const float unitLength = 20.0f;
        TrackData trackData;
        TrackThemeBase trackTheme;

        /// <summary>
        /// These lists grow with every shape test and are never cleared here; failed entries carry
        /// the node that was hit.
        /// </summary>
        public List<TestRecord> failedRecords;
        public List<TestRecord> successRecords;

        public TrackQuadTree(TrackData trackData, TrackThemeBase trackTheme)
            : base(new Vector2(minLeafSize, minLeafSize), 0)
        {
            this.trackData = trackData;
            this.trackTheme = trackTheme;

            // Nodes are inserted in the constructor, so the tree is complete once it returns.
            InitializeNodes();

            failedRecords = new List<TestRecord>();
            successRecords = new List<TestRecord>();
        }

        void InitializeNodes()
        {
            float roadWidth = trackTheme.RoadWidth;
            float barrierWidth = trackTheme.RoadBlockWidth;
            float extend = trackTheme.ExtendRoadWidth;

            TrackRange trackRange = new TrackRange();
            // A single range covering the whole track length.
            trackRange.Add(0, trackData.Length);
            bool lineNode = false;
            foreach (var pair in trackRange.Ranges)
            {
                // One node per step; on the last step the far edge at i + unitLength can lie past
                // pair.End and is still sampled.
                for (float i = pair.Start; i < pair.End; i += unitLength)
                {
                    if (lineNode)
                    {
                        Vector3 firstPoint = trackData.CanvasToWorld(trackData.PointAtDistanceFromStart(i));
                        Vector3 secondPoint = trackData.CanvasToWorld(trackData.PointAtDistanceFromStart(i + unitLength));
                        Insert(new TrackLineQTNode(firstPoint, secondPoint));
                    }
                    else
                    {
                        // Raising i also shifts every later step: from a start of 0 the samples
                        // are 0.5, 20.5, 40.5 and so on.
                        i = Mathf.Max(i, 0.5f);
                        // Left and right edges lie at the road width plus its extension on either
                        // side of the centerline; corners go in the left, right, next left, next
                        // right order that TrackQuadQTNode expects.
                        Vector3 roadLeft = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i, roadWidth + extend));
                        Vector3 roadRight = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i, -(roadWidth + extend)));

                        Vector3 roadLeft2 = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i + unitLength, roadWidth + extend));
                        Vector3 roadRight2 = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i + unitLength, -(roadWidth + extend)));

                        Insert(new TrackQuadQTNode(new[] { roadLeft, roadRight, roadLeft2, roadRight2 }));
                    }
                }
            }



            if (trackTheme.RoadType == TrackRoadMeshType.DoubleLane)
            {
                foreach (var pair in trackRange.Ranges)
                {
                    for (float i = pair.Start; i < pair.End; i += unitLength)
                    {
                        // Places the second road beside the first with the barrier between them.
                        // Example: roadWidth 5, barrierWidth 1 and extend 2 give −15, so the
                        // second quad spans −22 to −8 while the first spans −7 to 7, leaving a gap
                        // of 1.
                        float offsetDoubleRoad = -roadWidth * 2 - barrierWidth - extend * 2;

                        if (lineNode)
                        {
                            Vector3 firstPoint = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i, offsetDoubleRoad));
                            Vector3 secondPoint = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i + unitLength, offsetDoubleRoad));
                            Insert(new TrackLineQTNode(firstPoint, secondPoint));
                        }
                        else
                        {
                            i = Mathf.Max(i, 0.5f);
                            Vector3 roadLeft = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i, (roadWidth + extend) + offsetDoubleRoad));
                            Vector3 roadRight = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i, -(roadWidth + extend) + offsetDoubleRoad));

                            Vector3 roadLeft2 = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i + unitLength, (roadWidth + extend) + offsetDoubleRoad));
                            Vector3 roadRight2 = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(i + unitLength, -(roadWidth + extend) + offsetDoubleRoad));

                            Insert(new TrackQuadQTNode(new[] { roadLeft, roadRight, roadLeft2, roadRight2 }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the shape touches any node; pts needs at least four points, used as
        /// corners in outline order. Candidates come from a query of the shape's x-z bounds padded
        /// by roundOffset on every side, so nodes slightly beyond the bounds are still checked.
        /// </summary>
        public bool IntersectionTest(Vector3[] pts)
        {
            Vector3 minv = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 maxv = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            for (int i = 0, s = pts.Length; i < s; ++i)
            {
                minv = Vector3.Min(minv, pts[i]);
                maxv = Vector3.Max(maxv, pts[i]);
            }

            float roundOffset = 3.0f;
            float roundOffset2 = roundOffset * 2.0f;
            Rect bounds = new Rect(minv.x - roundOffset, 
                                   minv.z - roundOffset, 
                                   maxv.x - minv.x + roundOffset2,
                                   maxv.z - minv.z + roundOffset2);

            List<IQuadObject> objects = Query(bounds);
            for (int i = 0, s = objects.Count; i < s; ++i)
            {

                TrackLineQTNode firstCheck = objects[i] as TrackLineQTNode;
                if (firstCheck != null && firstCheck.RectIntersect(pts))
                {
                    failedRecords.Add(new TestRecord()
                    {
                        points = pts,
                        linePoint0 = firstCheck.point0,
                        linePoint1 = firstCheck.point1
                    });

                    // Stops at the first hit, so later candidates are not tested.
                    return true;
                }

                TrackQuadQTNode secondCheck = objects[i] as TrackQuadQTNode;
                if (secondCheck != null && secondCheck.RectIntersect(pts))
                {
                    TestRecord rec = new TestRecord()
                    {
                        points = pts
                    };
                    // Copies the hit quad's corners so the record does not share the node's array.
                    rec.quadPoints = new Vector3[] { secondCheck.points[0], secondCheck.points[1], secondCheck.points[2], secondCheck.points[3] };
                    failedRecords.Add(rec);
                    return true;
                }
            }

            // Reached only when no candidate was hit.
            successRecords.Add(new TestRecord() { points = pts });

            return false;
        }

        /// <summary>
        /// Point test against a 6 by 6 box around pt; only quad nodes can report a hit, using a
        /// strict inside test, and no record is logged.
        /// </summary>
        public bool IntersectionTest(Vector3 pt)
        {
            Vector3 offset = new Vector3(1, 1, 1);

            Vector3 minv = pt - offset * 3.0f;
            Vector3 maxv = pt + offset * 3.0f;

            Rect bounds = new Rect(minv.x, minv.z, maxv.x - minv.x, maxv.z - minv.z);

            List<IQuadObject> objects = Query(bounds);
            for (int i = 0, s = objects.Count; i < s; ++i)
            {
                TrackLineQTNode firstCheck = objects[i] as TrackLineQTNode;
                if (firstCheck != null && firstCheck.RectIntersect(pt))
                {
                    return true;
                }

                TrackQuadQTNode secondCheck = objects[i] as TrackQuadQTNode;
                if (secondCheck != null && secondCheck.RectIntersect(pt))
                {
                    return true;
                }
            }

            return false;
        }

    }

}
