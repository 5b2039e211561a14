/// <summary>
/// Message whose only field is the string Name in field 1.
/// </summary>
public sealed class MsgEndData : PBMessage<MsgEndData, MsgEndData.Builder>
{
	[PBField(1)] public string Name => Get<string>();

	public sealed class Builder : PBBuilder<MsgEndData, Builder>
	{
	}
}
