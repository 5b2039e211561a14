/// <summary>
/// Answer holding one TrackInfo in field 1, with no setters on the builder.
/// </summary>
public sealed class MsgDownloadTrackAns : PBMessage<MsgDownloadTrackAns, MsgDownloadTrackAns.Builder>
{
	[PBField(1)] public TrackInfo Track => Get<TrackInfo>();

	public sealed class Builder : PBBuilder<MsgDownloadTrackAns, Builder>
	{
	}
}
