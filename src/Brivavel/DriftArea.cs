/*
 * Finds the stretches of a track where the direction turns sharply, and labels each as a left or
 * right turn of about 90 or 180 degrees. CalculateDiftAreas samples the track direction at steps
 * of about 10 units. It groups consecutive steps whose turn exceeds DriftAreaThreshold into
 * DriftArea spans, measured as distances from the start. It then classifies every span with the
 * same test that CalculateDriftType applies to a single span.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace Brivavel
{
    [Serializable]
    public class DriftArea
    {
        /// <summary>
        /// Distance from the track start at which the drift is announced. CalculateDiftAreas sets
        /// it 10 before Start, so a span near the start can get a negative value.
        /// </summary>
        [SerializeField]
        public float Prepare;

        [SerializeField]
        public float Start;
        [SerializeField]
        public float End;
        [SerializeField]
        public DRIFT_TYPE Type;

        public DriftArea() { }
        public DriftArea(DriftArea d)
        {
            this.Prepare = d.Prepare;
            this.Start = d.Start;
            this.End = d.End;
            this.Type = d.Type;
        }
    }


    public static class TrackAnalyzer
    {
        public static DRIFT_TYPE CalculateDriftType(TrackData Data, float start, float end)
        {

            DRIFT_TYPE driftType;
            Vector3 startVec = Data.CanvasToWorld(Data.DirectionAtDistanceFromStart(start));
            Vector3 middleVec = Data.CanvasToWorld(Data.DirectionAtDistanceFromStart((start + end) * 0.5f));
            Vector3 endVec = Data.CanvasToWorld(Data.DirectionAtDistanceFromStart(end));

            float driftAngle = Vector3.Angle(startVec, endVec);
            // The sign of the cross product's y gives the side: forward (0,0,1) crossed with right
            // (1,0,0) gives y = 1 in Unity, so a positive value means the middle direction has
            // turned right. Zero counts as left.
            float leftRight = Vector3.Cross(startVec, middleVec).y;

            if (leftRight > 0)
            {
                // Spans whose end direction is under 100 degrees from the start direction count as
                // 90-degree turns, and wider ones as 180.
                if (driftAngle < 100)
                    driftType = DRIFT_TYPE.RIGHT_90_00;
                else
                    driftType = DRIFT_TYPE.RIGHT_180_0;
            }
            else
            {
                if (driftAngle < 100)
                    driftType = DRIFT_TYPE.LEFT_90_00;
                else
                    driftType = DRIFT_TYPE.LEFT_180_0;
            }

            return driftType;
        }

        public static List<DriftArea> CalculateDiftAreas(TrackData Data)
        {
            var driftAreas = new List<DriftArea>();

            if (Data.Segments.Count == 0)
                return driftAreas;

            // One sample interval per started 10 units: a length of 95 gives count 10 and 11
            // directions, sampled at percentages 0, 0.1, …, 1.
            int count = Mathf.CeilToInt(Data.Length / 10);

            Vector3[] dirs = new Vector3[count + 1];
            for (var j = 0; j <= count; ++j)
                dirs[j] = (Vector3)Data.DirectionAtPercentage((float)j / count);

            float[] angles = new float[count];
            for (int j = 0; j < count; ++j)
                angles[j] = Mathf.Acos(Vector3.Dot(dirs[j], dirs[j + 1])) * Mathf.Rad2Deg;


            float threshold = Data.DriftAreaThreshold;

            bool find = false;
            int start = 0;
            for (int j = 0, nj = angles.Length; j < nj; ++j)
            {
                // The step from sample 0 to 1 never opens a span, so a turn right at the start is
                // only caught from the second step on.
                if (j == 0)
                    continue;

                if (angles[j] > threshold)
                {
                    if (!find)
                    {
                        find = true;
                        start = j;
                    }
                }
                else
                {
                    // A span closes at the first step back under the threshold. A span still open
                    // at the last step is not added.
                    if (find)
                    {
                        find = false;
                        DriftArea d = new DriftArea();
                        // Step indices map back to distances in proportion: with length 95 and 10
                        // steps, a run from step 3 to step 6 gives Start 28.5 and End 57.
                        d.Start = Data.Length * ((float)start / angles.Length);
                        d.End = Data.Length * ((float)j / angles.Length);
                        d.Prepare = d.Start - 10.0f; //10m?

                        driftAreas.Add(d);
                    }
                }
            }

            for (int s = 0; s < driftAreas.Count; s++)
            {
                Vector3 startVec = Data.CanvasToWorld(Data.DirectionAtDistanceFromStart(driftAreas[s].Start));
                Vector3 middleVec = Data.CanvasToWorld(Data.DirectionAtDistanceFromStart((driftAreas[s].Start + driftAreas[s].End) * 0.5f));
                Vector3 endVec = Data.CanvasToWorld(Data.DirectionAtDistanceFromStart(driftAreas[s].End));

                float driftAngle = Vector3.Angle(startVec, endVec);
                float leftRight = Vector3.Cross(startVec, middleVec).y;

                if (leftRight > 0)
                {
                    if (driftAngle < 100)
                        driftAreas[s].Type = DRIFT_TYPE.RIGHT_90_00;
                    else
                        driftAreas[s].Type = DRIFT_TYPE.RIGHT_180_0;
                }
                else
                {
                    if (driftAngle < 100)
                        driftAreas[s].Type = DRIFT_TYPE.LEFT_90_00;
                    else
                        driftAreas[s].Type = DRIFT_TYPE.LEFT_180_0;
                }
            }
            return (driftAreas);
        }
    }
}
