/// <summary>
/// Holds a reply with an Accountid string at field 1 and a Result int at field 2.
/// </summary>
public sealed class MsgAuthAns : PBMessage<MsgAuthAns, MsgAuthAns.Builder>
{
	[PBField(1)] public string Accountid => Get<string>();
	[PBField(2)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgAuthAns, Builder>
	{
	}
}
