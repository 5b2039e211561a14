/*
 * Full track description: a TrackAttrs summary, repeated floats for drift info and args, the
 * track's points as Vectors, its Segments and its RegionInfo entries. It also holds the int ids
 * Thema, LightingIndex and TrackId and the flags Looped and ClosedTrack. The Builder sets the
 * scalars and grows each list one element at a time, so a track can be assembled in code.
 */
using System.Collections.Generic;

public sealed class TrackInfo : PBMessage<TrackInfo, TrackInfo.Builder>
{
	[PBField(1)] public TrackAttrs Attrs => Get<TrackAttrs>();
	[PBField(2)] public IList<float> DriftInfoList => Get<IList<float>>();
	public int DriftInfoCount => DriftInfoList.Count;
	[PBField(3)] public int Thema => Get<int>();
	public bool HasThema => Has();
	[PBField(4)] public int LightingIndex => Get<int>();
	[PBField(5)] public bool Looped => Get<bool>();
	[PBField(6)] public int TrackId => Get<int>();
	[PBField(7)] public bool ClosedTrack => Get<bool>();
	[PBField(8)] public IList<float> ArgsList => Get<IList<float>>();
	public int ArgsCount => ArgsList.Count;
	/// <summary>
	/// Points and segments are separate lists, and nothing here ties PointCount to SegmentCount.
	/// </summary>
	[PBField(9)] public IList<Vector> PointList => Get<IList<Vector>>();
	public int PointCount => PointList.Count;
	public Vector GetPoint(int i) => PointList[i];
	[PBField(10)] public IList<Segment> SegmentList => Get<IList<Segment>>();
	public int SegmentCount => SegmentList.Count;
	public Segment GetSegment(int i) => SegmentList[i];
	[PBField(11)] public IList<RegionInfo> RegionInfoList => Get<IList<RegionInfo>>();

	public sealed class Builder : PBBuilder<TrackInfo, Builder>
	{
		public Builder SetAttrs(TrackAttrs v) => Set(v);
		public Builder SetAttrs(TrackAttrs.Builder v) => Set(v.Build());
		/// <summary>
		/// Repeated fields take one element per Add call; no method here replaces a whole list at
		/// once.
		/// </summary>
		public Builder AddDriftInfo(float v) => Add(v);
		public Builder SetThema(int v) => Set(v);
		public Builder SetLightingIndex(int v) => Set(v);
		public Builder SetLooped(bool v) => Set(v);
		public Builder SetTrackId(int v) => Set(v);
		public Builder AddArgs(float v) => Add(v);
		public Builder AddPoint(Vector v) => Add(v);
		/// <summary>
		/// Overloads that take a builder call Build on it first and add the built message.
		/// </summary>
		public Builder AddPoint(Vector.Builder v) => Add(v.Build());
		public Builder AddSegment(Segment v) => Add(v);
		public Builder AddSegment(Segment.Builder v) => Add(v.Build());
		public Builder AddRegionInfo(RegionInfo v) => Add(v);
		public Builder AddRegionInfo(RegionInfo.Builder v) => Add(v.Build());
	}
}
