/// <summary>
/// Returns only an optional UserInfo, with HasUserInfo to test whether it was sent.
/// </summary>
public sealed class MsgBuyCoinAns : PBMessage<MsgBuyCoinAns, MsgBuyCoinAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgBuyCoinAns, Builder>
	{
	}
}
