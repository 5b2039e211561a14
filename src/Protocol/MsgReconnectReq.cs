/// <summary>
/// Request carrying one SessionInfo, the type MsgReconnectAns and MsgLoginAns return; a builder can
/// also be passed.
/// </summary>
public sealed class MsgReconnectReq : PBMessage<MsgReconnectReq, MsgReconnectReq.Builder>
{
	[PBField(1)] public SessionInfo SessionInfo => Get<SessionInfo>();

	public sealed class Builder : PBBuilder<MsgReconnectReq, Builder>
	{
		public Builder SetSessionInfo(SessionInfo v) => Set(v);
		public Builder SetSessionInfo(SessionInfo.Builder v) => Set(v.Build());
	}
}
