/// <summary>
/// Answers a ticket purchase with an optional UserInfo; the Builder offers no setters.
/// </summary>
public sealed class MsgBuyEventRaceTicketAns : PBMessage<MsgBuyEventRaceTicketAns, MsgBuyEventRaceTicketAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgBuyEventRaceTicketAns, Builder>
	{
	}
}
