using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brivavel {
    // BezierSegment is a cubic bezier segment with two handles and two points
    // it exposes various methods for evaluating it as well as pre-calculating
    // needed data so that it can be done in a performant way as well
    [Serializable]
    public class BezierSegment {
        public const int GRANULARITY = 20;

        // the 1st endpoint of the bezier segment
        [SerializeField]
        public Vector2 Point0;

        // the 2nd endpoint of the bezier segment
        [SerializeField]
        public Vector2 Point1;

        // the 1st tangent / handle of the bezier segment
        [SerializeField]
        public BezierTangent Tangent0;

        // the 2nd tangent / handle of the bezier segment
        [SerializeField]
        public BezierTangent Tangent1;

        // the estimated length of the bezier segment
        [SerializeField]
        public float Length;

        // the lower-left boundary point of the bezier segment
        // used to exclude a bezier segment that doesn't intersect
        // with another by bounding boxes test.
        [SerializeField]
        public Vector3 BoundMin;

        // the upper-right boundary point of the bezier segment
        // used to exclude a bezier segment that doesn't intersect
        // with another by bounding boxes test.
        [SerializeField]
        public Vector3 BoundMax;

        // local approximation points cache used to speedup the 
        // various calculations
        private Vector2[] Approximation = new Vector2[0];

        // local approximation points distances cache used to speedup the 
        // various calculations
        private float[] ApproximationDistances = new float[0];

        // local t values cache used to speedup the 
        // various calculations
        public Vector2[] ApproximationT = new Vector2[0];

        public BezierSegment() {
            Tangent0 = new BezierTangent() { Segment = this };
            Tangent1 = new BezierTangent() { Segment = this };
        }

        /// <summary>
        /// The tangents are copied and re-pointed at this instance so that they do not stay linked
        /// to the source segment. The approximation caches are not copied; the new segment rebuilds
        /// them on first use.
        /// </summary>
        public BezierSegment(BezierSegment b) {
            Point0 = b.Point0;
            Point1 = b.Point1;
            Tangent0 = new BezierTangent(b.Tangent0);
            Tangent0.Segment = this;
            Tangent1 = new BezierTangent(b.Tangent1);
            Tangent1.Segment = this;
            Length = b.Length;
            BoundMin = b.BoundMin;
            BoundMax = b.BoundMax;
        }

        // If the approximation points are not calculated, calculate them
        // as well as the bounds etc.
        private void Check() {
            // An empty cache marks the data as not yet built; after points or tangents change, the
            // cache is not rebuilt here unless the Update methods are called again.
            if (Approximation.Length == 0) {
                UpdatePoints();
                // UpdateLength reads the Approximation array that UpdatePoints fills, so points
                // must be built before length.
                UpdateTangents();
                UpdateLength();
            }
        }

        /// <summary>
        /// Returns points from uniform position start to end, stepping so that each chord turns by
        /// at most angleDiff from the tangent at its start point. The first point is always the
        /// start position.
        /// </summary>
        public List<Vector2> SmooothPoints(float start, float end, float angleDiff, float stepSize) {
            Check();
            List<Vector2> pts = new List<Vector2>();

            float targetTStart = TranslateT(start);
            float targetTEnd = TranslateT(end);

            pts.Add(InterpolateT(targetTStart));
            float t = targetTStart;
            int direction = 1;
            // Each pass advances t through MoveByAngle, which clamps t to 1, so the loop ends once
            // t reaches targetTEnd or the curve end.
            while (t < targetTEnd) {
                Vector2 next = MoveByAngle(ref t, ref direction, angleDiff, stepSize);
                // The final point is evaluated at the exact end parameter, so the list always ends
                // on the requested end even when the last step overshoots.
                if (t < targetTEnd) {
                    pts.Add(next);
                } else {
                    pts.Add(InterpolateT(targetTEnd));
                }
            }
            return pts;
        }

        public virtual Vector2 MoveByAngle(ref float tf, ref int direction, float angle, float stepSize) {
            // A zero or negative step would never advance tf, so it is clamped to a small positive
            // value.
            stepSize = Mathf.Max(0.0001f, stepSize);
            float t0f = tf;
            Vector2 t0 = InterpolateT(tf);
            Vector2 t1 = InterpolateTangentT(tf);
            Vector2 next = Vector2.zero;
            Vector2 diff;
            // Upper bound on the search so a tiny stepSize or an angle that is never reached
            // cannot loop forever; the last evaluated point is returned then.
            int iterations = 10000;
            while (iterations-- > 0) {
                tf = tf + stepSize * direction;
                if (tf > 1) {
                    tf = 1;
                    return InterpolateT(1);
                }
                if (tf < 0) {
                    tf = 0;
                    return InterpolateT(0);
                }

                next = InterpolateT(tf);
                diff = next - t0;
                float a = Vector2.Angle(t1, diff);
                if (a >= angle) {
                    // Scales the step back in proportion so the chord turns by about the requested
                    // angle from the start tangent, instead of overshooting it.
                    tf = t0f + (tf - t0f) * angle / a;
                    return InterpolateT(tf);
                }
                // Caps each step at GRANULARITY world units of straight-line distance, so nearly
                // straight stretches still yield points at bounded spacing.
                if ((InterpolateT(tf) - InterpolateT(t0f)).magnitude > GRANULARITY) {
                    return InterpolateT(tf);
                }

            }
            return next;
        }

        // Interpolates the bezier segment by an uniform 0 to 1 parameter
        public Vector2 Interpolate(float t) {
            Check();
            return BezierPoint(TranslateT(t), Point0, Point1, Tangent0, Tangent1);
        }

        /// <summary>
        /// Takes the raw bezier parameter, skipping the arc-length translation, so it needs no
        /// cached data.
        /// </summary>
        public Vector2 InterpolateT(float t) {
            return BezierPoint(t, Point0, Point1, Tangent0, Tangent1);
        }

        // Interpolates the bezier segment's tangent by an uniform 0 to 1 parameter
        public Vector2 InterpolateTangent(float t) {
            Check();
            return BezierDerivate(TranslateT(t));
        }

        public Vector2 InterpolateTangentT(float t) {
            return BezierDerivate(t);
        }

        // Interpolates the bezier segment's second derivate by an uniform 0 to 1 parameter
        public Vector2 InterpolateSecondDerivate(float t) {
            Check();
            return BezierSecondDerivate(TranslateT(t));
        }

        // Translates the uniform 0..1 parameter to the bezier segment based parameter
        // by using the precalculated approximation point and distances.
        // This is needed for an uniform speed animation.
        private float TranslateT(float t) {
            float pt = t * Length;
            for (int i = 1, j = Approximation.Length; i < j; i++) {
                // Equal neighbouring distances mean a zero-length span; skipping it keeps the
                // division below from being by zero.
                if (ApproximationDistances[i] >= pt && ApproximationDistances[i - 1] != ApproximationDistances[i]) {
                    float d1 = ApproximationDistances[i - 1];
                    float d2 = ApproximationDistances[i];
                    // Converts the matched arc-length position back to a curve parameter: the
                    // sample index plus the fraction between the two samples, scaled by the sample
                    // step. Example: with 20 samples, pt halfway between samples 4 and 5 gives (4
                    // + 0.5) / 20 = 0.225.
                    return ((i - 1) + (pt - d1) / (d2 - d1)) * (1f / GRANULARITY);
                }
            }
            // Reached when t * Length lies beyond the last cumulative distance, so any t at or
            // past the end maps to the curve end.
            return 1;
        }

        // Calculate the point approximations based on the set granularity
        public void UpdatePoints() {
            float step = (1f / GRANULARITY);

            Approximation = new Vector2[GRANULARITY + 1];

            Approximation[0] = Point0;
            Approximation[GRANULARITY] = Point1;
            // Overwrites index 0 with the evaluated start, which equals Point0; index GRANULARITY
            // keeps Point1 as set above.
            for (int i = 0; i < GRANULARITY; i++) {
                Approximation[i] = BezierPoint(i * step);
            }
            // Starts from extreme values so the first sample sets both corners. Z stays 0 because
            // the samples are 2D.
            BoundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            BoundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0, j = Approximation.Length; i < j; i++) {
                BoundMin = Vector3.Min(Approximation[i], BoundMin);
                BoundMax = Vector3.Max(Approximation[i], BoundMax);

            }
        }

        // Calculate the tangent approximations based on the set granularity
        public void UpdateTangents() {
            float step = (1f / GRANULARITY);
            ApproximationT = new Vector2[GRANULARITY + 1];

            for (int i = 0; i <= GRANULARITY; i++) {
                ApproximationT[i] = BezierDerivate(i * step);
            }
        }

        // Calculate the length of the bezier using the precalculated point approximations
        public void UpdateLength() {
            int count = Approximation.Length;
            ApproximationDistances = new float[count];
            ApproximationDistances[0] = 0f;
            for (int i = 1; i < count; i++) {
                ApproximationDistances[i] = ApproximationDistances[i - 1] + (Approximation[i] - Approximation[i - 1]).magnitude;
            }
            // The length is the polyline length over GRANULARITY + 1 samples, so it is never more
            // than the true arc length.
            Length = ApproximationDistances[ApproximationDistances.Length - 1];
        }

        // Normalized first derivate of the bezier spline at the bezier based parameter
        private Vector2 BezierDerivate(float t) {
            float t2 = t * t;
            float f00 = -3 + 6 * t - 3 * t2;
            float f10 = 3 - 12 * t + 9 * t2;
            float f20 = 6 * t - 9 * t2;
            float f30 = 3 * t2;
            float x = Point0.x * f00 + Tangent0.Position.x * f10 + Tangent1.Position.x * f20 + Point1.x * f30;
            float y = Point0.y * f00 + Tangent0.Position.y * f10 + Tangent1.Position.y * f20 + Point1.y * f30;
            // The result is normalized, so only the direction is kept; a zero derivative returns
            // the zero vector.
            return new Vector2(x, y).normalized;
        }

        // Normalized second derivate of the bezier spline at the bezier based parameter
        private Vector2 BezierSecondDerivate(float t) {

            float f00 = 6 - 6 * t;
            float f10 = -12 + 18 * t;
            float f20 = 6 - 18 * t;
            float f30 = 6 * t;
            float x = Point0.x * f00 + Tangent0.Position.x * f10 + Tangent1.Position.x * f20 + Point1.x * f30;
            float y = Point0.y * f00 + Tangent0.Position.y * f10 + Tangent1.Position.y * f20 + Point1.y * f30;
            return new Vector2(x, y).normalized;
        }


        // Estimated curvature radius of the bezier spline at the bezier based parameter
        private float BezierGetCurvatureRadius(float t) {
            Vector2 v1 = BezierDerivate(t); // first derivate
            Vector2 v2 = BezierSecondDerivate(t); // second derivate

            // Because v1 is normalized, this is 1 for any nonzero derivative.
            float r = Mathf.Sqrt(Mathf.Pow(v1.x * v1.x + v1.y * v1.y, 3));
            float r2 = Mathf.Abs(v1.x * v1.x - v1.y * v1.y);

            return r / r2;
        }

        // Evaluate the bezier spline at the bezier based 0 to 1 parameter
        private Vector2 BezierPoint(float t) {
            return BezierPoint(t, Point0, Point1, Tangent0, Tangent1);
        }

        private Vector2 BezierPoint(float t, Vector2 p0, Vector2 p1, BezierTangent t0, BezierTangent t1) {
            float it = 1 - t;
            float t2 = t * t;
            float it2 = it * it;
            float itt = it * it * it;
            float ttt = t * t2;
            Vector2 point = itt * p0;
            point += 3 * it2 * t * t0.Position;
            point += 3 * it * t2 * t1.Position;
            point += ttt * p1;
            return point;
        }

        public BezierSegment Align() {
            // Adding PI rotates the chord Point0 to Point1 to point along the negative x axis,
            // with Point0 moved to the origin.
            float angle = Mathf.Atan2(Point1.y - Point0.y, Point1.x - Point0.x) + Mathf.PI;
            float ca = Mathf.Cos(-angle);
            float sa = Mathf.Sin(-angle);
            float px = Point0.x;
            float py = Point0.y;
            Vector2 np0 = new Vector2(ca * (Point0.x - px) - sa * (Point0.y - py), sa * (Point0.x - px) + ca * (Point0.y - py));
            Vector2 np0t = new Vector2(ca * (Tangent0.Position.x - px) - sa * (Tangent0.Position.y - py), sa * (Tangent0.Position.x - px) + ca * (Tangent0.Position.y - py));
            Vector2 np1 = new Vector2(ca * (Point1.x - px) - sa * (Point1.y - py), sa * (Point1.x - px) + ca * (Point1.y - py));
            Vector2 np1t = new Vector2(ca * (Tangent1.Position.x - px) - sa * (Tangent1.Position.y - py), sa * (Tangent1.Position.x - px) + ca * (Tangent1.Position.y - py));
            BezierSegment b = new BezierSegment();
            b.Point0 = np0;
            b.Point1 = np1;
            b.Tangent0.Position = np0t;
            b.Tangent1.Position = np1t;
            b.Check();
            return b;
        }

        public void TightBoundingBox(out Vector2[] boundPts) {
            float px = this.Point0.x;
            float py = this.Point0.y;
            // Uses the same angle as Align but with the opposite sign, so the box corners are
            // rotated back into the original frame and then translated by Point0.
            float angle = Mathf.Atan2(Point1.y - Point0.y, Point1.x - Point0.x) + Mathf.PI;
            float ca = Mathf.Cos(angle);
            float sa = Mathf.Sin(angle);
            BezierSegment b1 = Align();
            Vector2 bmin = b1.BoundMin;
            Vector2 bmax = b1.BoundMax;
            // Corner order is min-min, max-min, min-max, max-max, which is not a winding order
            // around the box.
            boundPts = new Vector2[] {
                new Vector2(bmin.x, bmin.y), new Vector2(bmax.x, bmin.y),
                new Vector2(bmin.x, bmax.y), new Vector2(bmax.x, bmax.y)
            };
            for (int i = 0, j = boundPts.Length; i < j; i++) {
                float x = boundPts[i].x * ca - boundPts[i].y * sa + px;
                float y = boundPts[i].x * sa + boundPts[i].y * ca + py;
                boundPts[i].x = x;
                boundPts[i].y = y;
            }

        }


    }
}
