/// <summary>
/// Message carrying an int ErrorCode in field 1 and an ErrorText string in field 2.
/// </summary>
public sealed class MsgError : PBMessage<MsgError, MsgError.Builder>
{
	[PBField(1)] public int ErrorCode => Get<int>();
	[PBField(2)] public string ErrorText => Get<string>();

	public sealed class Builder : PBBuilder<MsgError, Builder>
	{
	}
}
