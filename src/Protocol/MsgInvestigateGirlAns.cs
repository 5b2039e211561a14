/// <summary>
/// Answer carrying a MyGirlInfo, without a Has flag, and user info, with one; its builder has no
/// setters.
/// </summary>
public sealed class MsgInvestigateGirlAns : PBMessage<MsgInvestigateGirlAns, MsgInvestigateGirlAns.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgInvestigateGirlAns, Builder>
	{
	}
}
