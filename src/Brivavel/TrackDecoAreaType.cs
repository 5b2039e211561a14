namespace Brivavel
{
	/// <summary>
	/// Where along the track a decoration rule places objects.
	/// </summary>
	public enum TrackDecoAreaType
	{
		AllArea,
		DriftOnly,
		NoDriftOnly,
	}
}
