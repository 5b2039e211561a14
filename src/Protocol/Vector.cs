/// <summary>
/// Two-float point X and Y; TrackInfo and Segment store these, and the Builder sets each
/// coordinate.
/// </summary>
public sealed class Vector : PBMessage<Vector, Vector.Builder>
{
	[PBField(1)] public float X => Get<float>();
	[PBField(2)] public float Y => Get<float>();

	public sealed class Builder : PBBuilder<Vector, Builder>
	{
		public Builder SetX(float v) => Set(v);
		public Builder SetY(float v) => Set(v);
	}
}
