/// <summary>
/// Reward reply carrying an optional UserInfo, an optional unlocked MyGirlInfo, a GGraph patch and
/// an optional RewardInfo. Only GgraphPatch has no Has check.
/// </summary>
public sealed class MsgWRaceRewardAns : PBMessage<MsgWRaceRewardAns, MsgWRaceRewardAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MyGirlInfo UnlockGirlInfo => Get<MyGirlInfo>();
	public bool HasUnlockGirlInfo => Has();
	[PBField(3)] public GGraph GgraphPatch => Get<GGraph>();
	[PBField(4)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();

	public sealed class Builder : PBBuilder<MsgWRaceRewardAns, Builder>
	{
	}
}
