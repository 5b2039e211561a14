/// <summary>
/// Message carrying an unsigned Result code in field 1; the builder has no setters.
/// </summary>
public sealed class MsgDisconnect : PBMessage<MsgDisconnect, MsgDisconnect.Builder>
{
	[PBField(1)] public uint Result => Get<uint>();

	public sealed class Builder : PBBuilder<MsgDisconnect, Builder>
	{
	}
}
