/*
 * A plain data holder with no behavior: Start and End values, lists of mid, left and right points,
 * UV floats, index pairs and a TrackRange.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brivavel {
    public class TrackLineMeshRange {
        public float Start;
        public float End;
        public List<Vector3> MidPoints;
        public List<Vector3> LeftPoints;
        public List<Vector3> RightPoints;
        public List<float> UV;
        public List<KeyValuePair<int, int>> StartIndices;
        public TrackRange Ranges;
    }
}
