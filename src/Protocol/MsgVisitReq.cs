/// <summary>
/// Request sending a VisitInfo in field 1, set from either the message or its builder.
/// </summary>
public sealed class MsgVisitReq : PBMessage<MsgVisitReq, MsgVisitReq.Builder>
{
	[PBField(1)] public VisitInfo Visit => Get<VisitInfo>();

	public sealed class Builder : PBBuilder<MsgVisitReq, Builder>
	{
		public Builder SetVisit(VisitInfo v) => Set(v);
		public Builder SetVisit(VisitInfo.Builder v) => Set(v.Build());
	}
}
