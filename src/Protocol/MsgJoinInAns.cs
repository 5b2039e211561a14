/// <summary>
/// Answer with an int Result and two strings, AuthString and Accountid, in fields 2 and 3.
/// </summary>
public sealed class MsgJoinInAns : PBMessage<MsgJoinInAns, MsgJoinInAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public string AuthString => Get<string>();
	[PBField(3)] public string Accountid => Get<string>();

	public sealed class Builder : PBBuilder<MsgJoinInAns, Builder>
	{
	}
}
