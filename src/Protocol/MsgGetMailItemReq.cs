/// <summary>
/// Request carrying a single MailInfo in field 1; the builder overload taking a MailInfo.Builder
/// builds it before storing.
/// </summary>
public sealed class MsgGetMailItemReq : PBMessage<MsgGetMailItemReq, MsgGetMailItemReq.Builder>
{
	[PBField(1)] public MailInfo Mail => Get<MailInfo>();

	public sealed class Builder : PBBuilder<MsgGetMailItemReq, Builder>
	{
		public Builder SetMail(MailInfo v) => Set(v);
		public Builder SetMail(MailInfo.Builder v) => Set(v.Build());
	}
}
