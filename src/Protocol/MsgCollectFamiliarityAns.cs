/// <summary>
/// Returns the updated girl info and user info after collecting familiarity. Both are optional and
/// tested through their Has flags.
/// </summary>
public sealed class MsgCollectFamiliarityAns : PBMessage<MsgCollectFamiliarityAns, MsgCollectFamiliarityAns.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgCollectFamiliarityAns, Builder>
	{
	}
}
