/// <summary>
/// Request carrying one QuestInfo; unlike most requests here, its builder accepts only a finished
/// QuestInfo, not a builder.
/// </summary>
public sealed class MsgGetQuestRewardReq : PBMessage<MsgGetQuestRewardReq, MsgGetQuestRewardReq.Builder>
{
	[PBField(1)] public QuestInfo QuestInfo => Get<QuestInfo>();

	public sealed class Builder : PBBuilder<MsgGetQuestRewardReq, Builder>
	{
		public Builder SetQuestInfo(QuestInfo v) => Set(v);
	}
}
