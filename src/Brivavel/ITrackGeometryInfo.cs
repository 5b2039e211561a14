using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// One stretch of track curve between the distances Start and End. Offsets are sideways from
	/// the centre line; GetPointList and GetUVList share one indexing along the stretch.
	/// </summary>
	public interface ITrackGeometryInfo
	{
		float Start { get; }
		float End { get; }
		bool Closed { get; }

		Vector3 GetPoint(float t, float offset);
		List<Vector3> GetPointList(float offset);
		List<float> GetUVList(float scale);
	}
}
