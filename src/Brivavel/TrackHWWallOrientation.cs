namespace Brivavel
{
	/// <summary>
	/// Which wall of the road: the right edge, the far edge of a double-lane road, or the median.
	/// </summary>
	public enum TrackHWWallOrientation
	{
		LEFT,
		RIGHT,
		MIDDLE,
	}
}
