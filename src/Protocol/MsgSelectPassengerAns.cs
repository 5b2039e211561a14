/// <summary>
/// Answer with user info and its Has flag; the builder has no setters.
/// </summary>
public sealed class MsgSelectPassengerAns : PBMessage<MsgSelectPassengerAns, MsgSelectPassengerAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgSelectPassengerAns, Builder>
	{
	}
}
