/// <summary>
/// Answer with no fields and no setters.
/// </summary>
public sealed class MsgReloginAns : PBMessage<MsgReloginAns, MsgReloginAns.Builder>
{
	public sealed class Builder : PBBuilder<MsgReloginAns, Builder>
	{
	}
}
