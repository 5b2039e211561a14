/// <summary>
/// Request with no fields; building its empty builder yields the whole message.
/// </summary>
public sealed class MsgRefreshEventRaceReq : PBMessage<MsgRefreshEventRaceReq, MsgRefreshEventRaceReq.Builder>
{
	public sealed class Builder : PBBuilder<MsgRefreshEventRaceReq, Builder>
	{
	}
}
