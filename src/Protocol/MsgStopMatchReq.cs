/// <summary>
/// Request that declares no fields and whose builder adds no setters.
/// </summary>
public sealed class MsgStopMatchReq : PBMessage<MsgStopMatchReq, MsgStopMatchReq.Builder>
{
	public sealed class Builder : PBBuilder<MsgStopMatchReq, Builder>
	{
	}
}
