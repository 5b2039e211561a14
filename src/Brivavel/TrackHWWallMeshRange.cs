using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// One wall piece: its distance range, the two side offsets, the point rows at the base and
	/// one unit up on each side, and two U values per segment.
	/// </summary>
	public class TrackHWWallMeshRange
	{
		public float Start;
		public float End;
		public float Left;
		public float Right;
		public TrackHWWallType WallType;
		public TrackHWWallOrientation Orientation;

		public List<Vector3> MidPoints;
		public List<Vector3> LeftPoints;
		public List<Vector3> LeftUpperPoints;
		public List<Vector3> RightPoints;
		public List<Vector3> RightUpperPoints;
		public List<float> UV;
	}
}
