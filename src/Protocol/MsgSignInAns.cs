/// <summary>
/// Sign-in reply with two strings, AuthString and Accountid, and an int Result, in fields 1 to 3.
/// </summary>
public sealed class MsgSignInAns : PBMessage<MsgSignInAns, MsgSignInAns.Builder>
{
	[PBField(1)] public string AuthString => Get<string>();
	[PBField(2)] public string Accountid => Get<string>();
	[PBField(3)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgSignInAns, Builder>
	{
	}
}
