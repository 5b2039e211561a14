/*
 * Answer returning user info, an UnlockGirlInfo, a GGraph in GgraphPatch, the race, reward info
 * and a list of RaceZoneInfo.
 */
using System.Collections.Generic;

public sealed class MsgRaceRewardAns : PBMessage<MsgRaceRewardAns, MsgRaceRewardAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MyGirlInfo UnlockGirlInfo => Get<MyGirlInfo>();
	public bool HasUnlockGirlInfo => Has();
	/// <summary>
	/// GgraphPatch, Race and RaceZoneList have no Has flag, unlike the other three fields.
	/// </summary>
	[PBField(3)] public GGraph GgraphPatch => Get<GGraph>();
	[PBField(4)] public RaceInfo Race => Get<RaceInfo>();
	[PBField(5)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(6)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();

	public sealed class Builder : PBBuilder<MsgRaceRewardAns, Builder>
	{
	}
}
