/// <summary>
/// A message with no fields and a Builder with no setters.
/// </summary>
public sealed class MsgBattleReady : PBMessage<MsgBattleReady, MsgBattleReady.Builder>
{
	public sealed class Builder : PBBuilder<MsgBattleReady, Builder>
	{
	}
}
