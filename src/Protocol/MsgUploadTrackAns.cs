/// <summary>
/// Reply declaring no fields; its builder is empty too.
/// </summary>
public sealed class MsgUploadTrackAns : PBMessage<MsgUploadTrackAns, MsgUploadTrackAns.Builder>
{
	public sealed class Builder : PBBuilder<MsgUploadTrackAns, Builder>
	{
	}
}
