/// <summary>
/// Answer with an optional RewardInfo in field 1 and an optional CharPropertySet in field 2, each
/// checked through a Has property.
/// </summary>
public sealed class MsgGetDailyQuestRewardAns : PBMessage<MsgGetDailyQuestRewardAns, MsgGetDailyQuestRewardAns.Builder>
{
	[PBField(1)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(2)] public CharPropertySet PropertySet => Get<CharPropertySet>();
	public bool HasPropertySet => Has();

	public sealed class Builder : PBBuilder<MsgGetDailyQuestRewardAns, Builder>
	{
	}
}
