/// <summary>
/// Answer with an int Result and a SessionInfo, the latter with a Has flag.
/// </summary>
public sealed class MsgReconnectAns : PBMessage<MsgReconnectAns, MsgReconnectAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public SessionInfo SessionInfo => Get<SessionInfo>();
	public bool HasSessionInfo => Has();

	public sealed class Builder : PBBuilder<MsgReconnectAns, Builder>
	{
	}
}
