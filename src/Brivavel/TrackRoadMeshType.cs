namespace Brivavel
{
	/// <summary>
	/// SingleLane is one road; DoubleLane adds a second carriageway beyond the median.
	/// </summary>
	public enum TrackRoadMeshType
	{
		SingleLane,
		DoubleLane,
	}
}
