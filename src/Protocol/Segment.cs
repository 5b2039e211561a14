/// <summary>
/// Four Vectors: the positions Pos0 and Pos1 and the tangents Tangent0 and Tangent1. TrackInfo
/// keeps a list of these.
/// </summary>
public sealed class Segment : PBMessage<Segment, Segment.Builder>
{
	[PBField(1)] public Vector Pos0 => Get<Vector>();
	[PBField(2)] public Vector Pos1 => Get<Vector>();
	[PBField(3)] public Vector Tangent0 => Get<Vector>();
	[PBField(4)] public Vector Tangent1 => Get<Vector>();

	public sealed class Builder : PBBuilder<Segment, Builder>
	{
		public Builder SetPos0(Vector v) => Set(v);
		/// <summary>
		/// Every field has two setters: one takes a Vector, and the other takes a Vector.Builder
		/// and builds it before storing the result.
		/// </summary>
		public Builder SetPos0(Vector.Builder v) => Set(v.Build());
		public Builder SetPos1(Vector v) => Set(v);
		public Builder SetPos1(Vector.Builder v) => Set(v.Build());
		public Builder SetTangent0(Vector v) => Set(v);
		public Builder SetTangent0(Vector.Builder v) => Set(v.Build());
		public Builder SetTangent1(Vector v) => Set(v);
		public Builder SetTangent1(Vector.Builder v) => Set(v.Build());
	}
}
