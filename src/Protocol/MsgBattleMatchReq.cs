/// <summary>
/// An empty request message whose Builder defines no setters.
/// </summary>
public sealed class MsgBattleMatchReq : PBMessage<MsgBattleMatchReq, MsgBattleMatchReq.Builder>
{
	public sealed class Builder : PBBuilder<MsgBattleMatchReq, Builder>
	{
	}
}
