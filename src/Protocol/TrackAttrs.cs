/// <summary>
/// Five summary numbers for a track: an int CornerLevel and float lengths, drift rate and width.
/// Unlike most messages here, the Builder has one setter per field, and each returns a Builder so
/// calls can be chained.
/// </summary>
public sealed class TrackAttrs : PBMessage<TrackAttrs, TrackAttrs.Builder>
{
	[PBField(1)] public int CornerLevel => Get<int>();
	[PBField(2)] public float TotalLength => Get<float>();
	[PBField(3)] public float DriftRate => Get<float>();
	[PBField(4)] public float StraightLength => Get<float>();
	[PBField(5)] public float Width => Get<float>();

	public sealed class Builder : PBBuilder<TrackAttrs, Builder>
	{
		public Builder SetCornerLevel(int v) => Set(v);
		public Builder SetTotalLength(float v) => Set(v);
		public Builder SetDriftRate(float v) => Set(v);
		public Builder SetStraightLength(float v) => Set(v);
		public Builder SetWidth(float v) => Set(v);
	}
}
