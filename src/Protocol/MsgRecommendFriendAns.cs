/// <summary>
/// Answer with user info, beside a Has flag, and an int Result.
/// </summary>
public sealed class MsgRecommendFriendAns : PBMessage<MsgRecommendFriendAns, MsgRecommendFriendAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgRecommendFriendAns, Builder>
	{
	}
}
