/// <summary>
/// Reply holding one UserInfo in field 1, with HasUserInfo as its presence check.
/// </summary>
public sealed class MsgSetOptionAns : PBMessage<MsgSetOptionAns, MsgSetOptionAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgSetOptionAns, Builder>
	{
	}
}
