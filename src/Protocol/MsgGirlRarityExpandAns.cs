/// <summary>
/// Answer with user info, a MyGirlInfo and an int Result; only the first two have Has flags, and
/// the builder has no setters.
/// </summary>
public sealed class MsgGirlRarityExpandAns : PBMessage<MsgGirlRarityExpandAns, MsgGirlRarityExpandAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();
	[PBField(3)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgGirlRarityExpandAns, Builder>
	{
	}
}
