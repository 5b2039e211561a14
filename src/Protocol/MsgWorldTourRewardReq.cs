/// <summary>
/// Request declaring no fields; its builder adds no setters.
/// </summary>
public sealed class MsgWorldTourRewardReq : PBMessage<MsgWorldTourRewardReq, MsgWorldTourRewardReq.Builder>
{
	public sealed class Builder : PBBuilder<MsgWorldTourRewardReq, Builder>
	{
	}
}
