/// <summary>
/// Answer returning the QuestInfo plus user and girl info; QuestInfo has no Has flag, unlike the
/// other two fields.
/// </summary>
public sealed class MsgGetQuestRewardAns : PBMessage<MsgGetQuestRewardAns, MsgGetQuestRewardAns.Builder>
{
	[PBField(1)] public QuestInfo QuestInfo => Get<QuestInfo>();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(3)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();

	public sealed class Builder : PBBuilder<MsgGetQuestRewardAns, Builder>
	{
	}
}
