/// <summary>
/// Request sending a QuestInfo in field 1; SetQuestInfo takes either a finished message or a
/// builder, and it builds the builder first.
/// </summary>
public sealed class MsgSetQuestStateReq : PBMessage<MsgSetQuestStateReq, MsgSetQuestStateReq.Builder>
{
	[PBField(1)] public QuestInfo QuestInfo => Get<QuestInfo>();

	public sealed class Builder : PBBuilder<MsgSetQuestStateReq, Builder>
	{
		public Builder SetQuestInfo(QuestInfo v) => Set(v);
		public Builder SetQuestInfo(QuestInfo.Builder v) => Set(v.Build());
	}
}
