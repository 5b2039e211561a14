/// <summary>
/// Answer carrying user info in field 1, with no Has flag and no setters.
/// </summary>
public sealed class MsgPrevLoginInfoAns : PBMessage<MsgPrevLoginInfoAns, MsgPrevLoginInfoAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();

	public sealed class Builder : PBBuilder<MsgPrevLoginInfoAns, Builder>
	{
	}
}
