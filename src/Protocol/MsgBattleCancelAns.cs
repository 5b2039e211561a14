/// <summary>
/// A message with no fields, and its Builder adds no setters either.
/// </summary>
public sealed class MsgBattleCancelAns : PBMessage<MsgBattleCancelAns, MsgBattleCancelAns.Builder>
{
	public sealed class Builder : PBBuilder<MsgBattleCancelAns, Builder>
	{
	}
}
