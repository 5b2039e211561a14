/*
 * Turns shadow-casting shapes into flat shadow outlines on the ground, in Clipper's integer
 * coordinates. Each Build casts the shape's points along lightForward onto a horizontal plane and
 * converts them with ClipperUtility.TranslatePoint, which multiplies x and z by 1000 and drops y.
 * It turns every piece to positive orientation and unions the pieces with positive fill into
 * Polygon. The cube projects its six faces, the wall one quad per segment, and the triangle mesh
 * every triangle; the mesh needs Initialize first. TestDistance lets a caller pick shadows by a
 * Distance range.
 */
using ClipperLib;
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
    public abstract class IShadowPolygon
    {
        public int Group { get; set; }
        public float Distance { get; set; }
        public List<IntPoint> Polygon { get; set; }

        public abstract void Build(Vector3 lightForward, float groundHeight);

        /// <summary>
        /// Open range: a Distance equal to either bound fails.
        /// </summary>
        public virtual bool TestDistance(float distanceStart, float distanceEnd)
        {
            return (this.Distance > distanceStart) && (this.Distance < distanceEnd);
        }
    }

    public class ShadowPolygonCube : IShadowPolygon
    {
        public Vector3 Dimension;
        public Vector3 Position;
        public Quaternion Rotation;

        private List<int[]> PathIndicces = new List<int[]>{
            new[] { 4, 5, 1, 2, 3, 7 },
            new[] { 4, 5, 6, 2, 3, 0 },
            new[] { 5, 6, 7, 3, 0, 1 },
            new[] { 4, 0, 1, 2, 6, 7 },
        };

        private static int[] DiagonalIndices = new int[] { 0, 6, 1, 7, 2, 4, 3, 5 };

        public override void Build(Vector3 lightForward, float groundHeight)
        {

            Vector3 half = Dimension * 0.5f;
            Plane plane = new Plane(Vector3.up, groundHeight);

            // Corners 0–3 form the bottom face and 4–7 the top face, each top corner lying above
            // the corner four below it. The side quads further down pair neighbouring bottom
            // corners with the top corners above them.
            Vector3[] points = new Vector3[] {
                       this.Position + this.Rotation * new Vector3( -half.x, -half.y, -half.z),
                       this.Position + this.Rotation * new Vector3( half.x, -half.y, -half.z),
                       this.Position + this.Rotation * new Vector3( half.x, -half.y, half.z),
                       this.Position + this.Rotation * new Vector3( -half.x,-half.y, half.z),
                       this.Position + this.Rotation * new Vector3( -half.x, half.y, -half.z),
                       this.Position + this.Rotation * new Vector3( half.x, half.y, -half.z),
                       this.Position + this.Rotation * new Vector3( half.x, half.y, half.z),
                       this.Position + this.Rotation * new Vector3( -half.x, half.y, half.z),
                };

            // Vertices are lifted to at least 0.1 above the plane so every ray starts off the
            // plane. Note that the Plane built from Vector3.up and groundHeight lies at
            // y = -plane.distance, so this clamp follows that same height.
            for (int j = 0; j < 8; j++)
            {
                Vector3 pp = points[j];
                points[j] = new Vector3(pp.x, Mathf.Max(-plane.distance + 0.1f, pp.y), pp.z);
            }


            Vector3[] projectedPoints = new Vector3[8];
            for (int j = 0; j < 8; j++)
            {
                Ray ray = new Ray(points[j], lightForward);
                float distanceToPlane = 0;
                // When the ray runs parallel to the plane or away from it, Raycast returns false
                // and the corner stays at the zero vector.
                if (plane.Raycast(ray, out distanceToPlane))
                    projectedPoints[j] = ray.GetPoint(distanceToPlane);
            }
            
            ClipperLib.IntPoint[] clipperPathPoints = new ClipperLib.IntPoint[8];
            for (int j = 0; j < 8; j++)
            {
                clipperPathPoints[j] = ClipperUtility.TranslatePoint(projectedPoints[j]);
            }

            // The box's shadow is covered by the shadows of its six faces, so their union gives
            // the outline without working out which edges form the silhouette.
            List<List<IntPoint>> paths = new List<List<ClipperLib.IntPoint>>
            {
                new List<IntPoint>{ clipperPathPoints[0], clipperPathPoints[1], clipperPathPoints[2], clipperPathPoints[3]},
                new List<IntPoint>{ clipperPathPoints[4], clipperPathPoints[5], clipperPathPoints[6], clipperPathPoints[7]},
                new List<IntPoint>{ clipperPathPoints[0], clipperPathPoints[1], clipperPathPoints[5], clipperPathPoints[4]},
                new List<IntPoint>{ clipperPathPoints[1], clipperPathPoints[2], clipperPathPoints[6], clipperPathPoints[5]},
                new List<IntPoint>{ clipperPathPoints[2], clipperPathPoints[3], clipperPathPoints[7], clipperPathPoints[6]},
                new List<IntPoint>{ clipperPathPoints[3], clipperPathPoints[0], clipperPathPoints[4], clipperPathPoints[7]}
            };

            for (int i = 0; i < paths.Count; i++)
            {
                // Positive fill counts winding, so a face in the other orientation would subtract
                // from the coverage instead of adding to it. Reversing it makes every face add.
                if (!Clipper.Orientation(paths[i]))
                    paths[i].Reverse();
            }


            //Clean up
            List<List<IntPoint>> result = new List<List<IntPoint>>();

            Clipper c = new Clipper();
            c.AddPaths(paths, PolyType.ptSubject, true);
            c.Execute(ClipType.ctUnion, result, PolyFillType.pftPositive, PolyFillType.pftPositive);

            // Only the first union region is kept. The projected faces of a box share edges, so
            // they normally join into one region.
            this.Polygon = result[0];

        }

    }


    public class ShadowPolygonWall : IShadowPolygon
    {
        /// <summary>
        /// Outline points of the wall. Only x and z are read; the heights come from BaseHeight and
        /// WallHeight.
        /// </summary>
        public List<Vector3> Points;
        public float BaseHeight = 0;
        public float WallHeight;


        public override void Build(Vector3 lightForward, float groundHeight)
        {
            // With no segment to build, Polygon keeps whatever it held before.
            if ((this.Points == null) || (this.Points.Count < 2))
                return;

            Plane plane = new Plane(Vector3.up, groundHeight);

            List<List<IntPoint>> paths = new List<List<ClipperLib.IntPoint>>();
            for (int i = 0, ni = Points.Count - 1; i < ni; ++i)
            {
                // The two bottom corners are used as they stand. Since TranslatePoint drops y,
                // they land straight below the points, and only the top corners follow the light.
                Vector3[] points = new Vector3[]{
                    new Vector3(Points[i].x,    this.BaseHeight,    Points[i].z),
                    new Vector3(Points[i + 1].x,this.BaseHeight,    Points[i + 1].z),
                    new Vector3(Points[i + 1].x,this.WallHeight,    Points[i + 1].z),   //need project
                    new Vector3(Points[i].x,    this.WallHeight,    Points[i].z),       //need project
                };

                Vector3[] projectedPoints = new Vector3[] {
                        points[0], points[1], Vector3.zero, Vector3.zero
                    };


                for (int j = 2; j < 4; ++j)
                {
                    Ray ray = new Ray(points[j], lightForward);
                    float distanceToPlane = 0;
                    // A missed ray leaves that top corner at the zero vector.
                    if (plane.Raycast(ray, out distanceToPlane))
                        projectedPoints[j] = ray.GetPoint(distanceToPlane);
                }


                List<IntPoint> pp = new List<IntPoint>();
                for (int j = 0; j < 4; ++j)
                {
                    pp.Add(ClipperUtility.TranslatePoint(projectedPoints[j]));
                }

                if (!Clipper.Orientation(pp))
                {
                    pp.Reverse();
                }
                paths.Add(pp);
            }


            //Clean up
            List<List<IntPoint>> result = new List<List<IntPoint>>();

            Clipper c = new Clipper();
            c.AddPaths(paths, PolyType.ptSubject, true);

            c.Execute(ClipType.ctUnion, result, PolyFillType.pftPositive, PolyFillType.pftPositive);

            // An empty union leaves Polygon unchanged. Otherwise only the first region is kept.
            if ((result != null) && (result.Count >= 1))
                this.Polygon = result[0];

        }

    }


    public class ShadowPolygonTriMesh : IShadowPolygon
    {
        /// <summary>
        /// Maps mesh vertices to world space before projection.
        /// </summary>
        public Matrix4x4 transformMatrix;
        public List<List<IntPoint>> collisionPolygons;
        Vector3[] meshVertices;
        int[] meshIndices;

        /// <summary>
        /// Always true, so a mesh shadow is taken for every distance range.
        /// </summary>
        public override bool TestDistance(float distanceStart, float distanceEnd)
        {
            return true;
        }

        /// <summary>
        /// Keeps the mesh's vertex and triangle arrays. It must run before Build, which reads them
        /// through CollectTriPolygons.
        /// </summary>
        public void Initialize(Mesh mesh)
        {
            meshVertices = mesh.vertices;
            meshIndices = mesh.triangles;
        }

        public override void Build(Vector3 lightForward, float groundHeight)
        {
            var paths = CollectTriPolygons(lightForward, groundHeight);

            //Clean up

            List<List<IntPoint>> result = new List<List<IntPoint>>();

            Clipper c = new Clipper();
            c.AddPaths(paths, PolyType.ptSubject, true);

            c.Execute(ClipType.ctUnion, result, PolyFillType.pftPositive, PolyFillType.pftPositive);

            // The union regions are joined into one flat point list. Each region is closed and
            // the list goes back to the first region's start after it, so the joining edges run
            // both ways and cancel when the list is filled by its winding, as the positive-fill
            // unions of the shadow cutters do.
            this.Polygon = new List<IntPoint>();
            // For regions A = a0 a1 a2 and B = b0 b1 b2, the list becomes a0 a1 a2 a0 a0 b0 b1 b2
            // b0 a0. An empty union leaves an empty list.
            for (int i = 0; i < result.Count; i++)
            {
                this.Polygon.AddRange(result[i]);
                this.Polygon.Add(result[i][0]);
                this.Polygon.Add(result[0][0]);
            }
        }

        /// <summary>
        /// Projects each triangle separately after moving its vertices through transformMatrix.
        /// Indices left over beyond a multiple of three are ignored.
        /// </summary>
        List<List<IntPoint>> CollectTriPolygons(Vector3 lightForward, float groundHeight)
        {
            var polys = new List<List<IntPoint>>();
            var plane = new Plane(Vector3.up, groundHeight);

            int triIndCnt = this.meshIndices.Length;
            for (int ii = 0, ni = triIndCnt / 3; ii < ni; ++ii)
            {
                var meshTriangle = new Vector3[]{
                    this.transformMatrix.MultiplyPoint( this.meshVertices[this.meshIndices[ii * 3]]),
                    this.transformMatrix.MultiplyPoint( this.meshVertices[this.meshIndices[ii * 3 + 1]]),
                    this.transformMatrix.MultiplyPoint( this.meshVertices[this.meshIndices[ii * 3 + 2]])
                };
                Vector3[] projectedTriangle = new Vector3[3];

                for (int j = 0; j < 3; ++j)
                {
                    Ray ray = new Ray(meshTriangle[j], lightForward);
                    float distanceToPlane = 0;
                    if (plane.Raycast(ray, out distanceToPlane))
                        projectedTriangle[j] = ray.GetPoint(distanceToPlane);
                }


                List<IntPoint> p = new List<IntPoint>();
                for (int j = 0; j < 3; ++j)
                {
                    p.Add(ClipperUtility.TranslatePoint(projectedTriangle[j]));
                }

                if (!Clipper.Orientation(p))
                {
                    p.Reverse();
                }
                polys.Add(p);
            }
            return polys;
        }
    }
}
