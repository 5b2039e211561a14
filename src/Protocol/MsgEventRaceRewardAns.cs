/*
 * Answer with optional UserInfo, UnlockGirlInfo and RewardInfo, each with a Has check, plus a
 * GGraph in field 3 and a RaceZoneInfo list in field 5.
 */
using System.Collections.Generic;

public sealed class MsgEventRaceRewardAns : PBMessage<MsgEventRaceRewardAns, MsgEventRaceRewardAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MyGirlInfo UnlockGirlInfo => Get<MyGirlInfo>();
	public bool HasUnlockGirlInfo => Has();
	/// <summary>
	/// GgraphPatch has no Has property, unlike the other message-typed fields here.
	/// </summary>
	[PBField(3)] public GGraph GgraphPatch => Get<GGraph>();
	[PBField(4)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	/// <summary>
	/// No count or indexed getter is provided; read the list itself.
	/// </summary>
	[PBField(5)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();

	public sealed class Builder : PBBuilder<MsgEventRaceRewardAns, Builder>
	{
	}
}
