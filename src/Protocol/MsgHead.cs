/// <summary>
/// Message type with no fields; its builder declares no setters either.
/// </summary>
public sealed class MsgHead : PBMessage<MsgHead, MsgHead.Builder>
{
	public sealed class Builder : PBBuilder<MsgHead, Builder>
	{
	}
}
