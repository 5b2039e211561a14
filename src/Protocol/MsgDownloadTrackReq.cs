/// <summary>
/// Request holding one TrackInfo in field 1, set through either SetTrack overload.
/// </summary>
public sealed class MsgDownloadTrackReq : PBMessage<MsgDownloadTrackReq, MsgDownloadTrackReq.Builder>
{
	[PBField(1)] public TrackInfo Track => Get<TrackInfo>();

	public sealed class Builder : PBBuilder<MsgDownloadTrackReq, Builder>
	{
		public Builder SetTrack(TrackInfo v) => Set(v);
		/// <summary>
		/// Builds the passed TrackInfo.Builder before storing the result.
		/// </summary>
		public Builder SetTrack(TrackInfo.Builder v) => Set(v.Build());
	}
}
