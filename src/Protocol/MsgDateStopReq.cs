/// <summary>
/// Fieldless request; MsgDispatch gives it a tag but no handler.
/// </summary>
public sealed class MsgDateStopReq : PBMessage<MsgDateStopReq, MsgDateStopReq.Builder>
{
	public sealed class Builder : PBBuilder<MsgDateStopReq, Builder>
	{
	}
}
