/// <summary>
/// Fieldless request whose builder adds nothing to the base builder.
/// </summary>
public sealed class MsgGetDailyQuestRewardReq : PBMessage<MsgGetDailyQuestRewardReq, MsgGetDailyQuestRewardReq.Builder>
{
	public sealed class Builder : PBBuilder<MsgGetDailyQuestRewardReq, Builder>
	{
	}
}
