/*
 * Holds one shoulder mesh range: its track span, sampled centre, edge and raised-edge points, and
 * per-segment UV values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
    public class TrackShouldMeshRange
    {
        public float Start;
        public float End;
        public List<Vector3> MidPoints;
        public List<Vector3> LeftPoints;
        public List<Vector3> LeftUpperPoints;
        public List<Vector3> RightPoints;
        public List<Vector3> RightUpperPoints;
        public List<float> UV;
    }
}
