/// <summary>
/// Request uploading one TrackInfo in field 1; SetTrack takes the message or its builder, and it
/// builds the builder first.
/// </summary>
public sealed class MsgUploadTrackReq : PBMessage<MsgUploadTrackReq, MsgUploadTrackReq.Builder>
{
	[PBField(1)] public TrackInfo Track => Get<TrackInfo>();

	public sealed class Builder : PBBuilder<MsgUploadTrackReq, Builder>
	{
		public Builder SetTrack(TrackInfo v) => Set(v);
		public Builder SetTrack(TrackInfo.Builder v) => Set(v.Build());
	}
}
