/// <summary>
/// Message with an int Size and a string Name in fields 1 and 2, and no builder setters.
/// </summary>
public sealed class MsgStartData : PBMessage<MsgStartData, MsgStartData.Builder>
{
	[PBField(1)] public int Size => Get<int>();
	[PBField(2)] public string Name => Get<string>();

	public sealed class Builder : PBBuilder<MsgStartData, Builder>
	{
	}
}
