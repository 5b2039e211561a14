/// <summary>
/// Reply returning one QuestInfo in field 1; its builder adds no setters.
/// </summary>
public sealed class MsgSetQuestStateAns : PBMessage<MsgSetQuestStateAns, MsgSetQuestStateAns.Builder>
{
	[PBField(1)] public QuestInfo QuestInfo => Get<QuestInfo>();

	public sealed class Builder : PBBuilder<MsgSetQuestStateAns, Builder>
	{
	}
}
