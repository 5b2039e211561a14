/// <summary>
/// Request with no fields; building its empty builder yields the whole message.
/// </summary>
public sealed class MsgGetWRaceInfoReq : PBMessage<MsgGetWRaceInfoReq, MsgGetWRaceInfoReq.Builder>
{
	public sealed class Builder : PBBuilder<MsgGetWRaceInfoReq, Builder>
	{
	}
}
