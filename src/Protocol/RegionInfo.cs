/// <summary>
/// Describes a region by three floats, Start, End and Radius, each with a builder setter. The
/// builder accepts any values and does not order Start and End.
/// </summary>
public sealed class RegionInfo : PBMessage<RegionInfo, RegionInfo.Builder>
{
	[PBField(1)] public float Start => Get<float>();
	[PBField(2)] public float End => Get<float>();
	[PBField(3)] public float Radius => Get<float>();

	public sealed class Builder : PBBuilder<RegionInfo, Builder>
	{
		public Builder SetStart(float v) => Set(v);
		public Builder SetEnd(float v) => Set(v);
		public Builder SetRadius(float v) => Set(v);
	}
}
