/*
 * Holds one simple wall range: its track span, wall height, side flag, sampled centre and edge
 * points, UV values and orientation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
    /// <summary>
    /// 賽道牆範圍
    /// </summary>
    public class TrackSimpleWallMeshRange
    {
        public float Start;
        public float End;
        public float WallHeight;
        public bool isLeft;

        public List<Vector3> MidPoints;
        public List<Vector3> LeftPoints;
        public List<float> UV;
        public TrackHWWallOrientation Orientation;

    }
}
