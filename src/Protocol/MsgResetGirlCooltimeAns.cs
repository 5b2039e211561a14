/// <summary>
/// Answer with user info and a MyGirlInfo; neither has a Has flag, and there are no setters.
/// </summary>
public sealed class MsgResetGirlCooltimeAns : PBMessage<MsgResetGirlCooltimeAns, MsgResetGirlCooltimeAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();

	public sealed class Builder : PBBuilder<MsgResetGirlCooltimeAns, Builder>
	{
	}
}
