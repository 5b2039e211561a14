/// <summary>
/// Requests event race tickets by sending one int, Ticket, as field 1 through SetTicket.
/// </summary>
public sealed class MsgBuyEventRaceTicketReq : PBMessage<MsgBuyEventRaceTicketReq, MsgBuyEventRaceTicketReq.Builder>
{
	[PBField(1)] public int Ticket => Get<int>();

	public sealed class Builder : PBBuilder<MsgBuyEventRaceTicketReq, Builder>
	{
		public Builder SetTicket(int v) => Set(v);
	}
}
