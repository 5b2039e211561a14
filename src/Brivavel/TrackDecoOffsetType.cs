namespace Brivavel
{
	/// <summary>
	/// Which side of the road a decoration rule places objects on; the inner side is the side the
	/// stretch bends towards.
	/// </summary>
	public enum TrackDecoOffsetType
	{
		MiddleLine,
		BothSides,
		InnerSideOnly,
		OuterSideOnly,
	}
}
