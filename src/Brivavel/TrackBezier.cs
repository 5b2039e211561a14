/*
 * Serializable data for bezier track points and tangents; a tangent's Vector is its offset from
 * its segment endpoint, and since Segment is not serialized it must be set again before Vector is
 * read.
 */
using System;
using UnityEngine;

namespace Brivavel
{
	#region TrackBezier

	[Serializable]
	public class BezierRootPoint
	{
		[SerializeField]
		public Vector2 Position;
		[SerializeField]
		public int index;

		public BezierRootPoint() {}

		// copy constructor
		public BezierRootPoint(BezierRootPoint b)
		{
			this.Position = b.Position;
			this.index = b.index;
		}
	}

	[Serializable]
	public class BezierTangent
	{
		[NonSerialized]
		public BezierSegment Segment;
		
		[SerializeField]
		public Vector2 Position;

		public Vector2 Vector
		{
			get
			{
				// Reference comparison picks the endpoint: Tangent0 is measured from Point0 and
				// any other tangent from Point1; a null Segment throws here.
				return (this == Segment.Tangent0) ? (Position - Segment.Point0) : (Position - Segment.Point1);
			}
		}

		[SerializeField]
		public BezierTangent Pair;

		public BezierTangent() {}

		// copy constructor
		public BezierTangent(BezierTangent b)
		{
			this.Position = b.Position;
		}
	}
	#endregion TrackBezier
}
