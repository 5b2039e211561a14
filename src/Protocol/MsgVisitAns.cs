/// <summary>
/// Reply returning one VisitInfo in field 1, with no builder setters.
/// </summary>
public sealed class MsgVisitAns : PBMessage<MsgVisitAns, MsgVisitAns.Builder>
{
	[PBField(1)] public VisitInfo Visit => Get<VisitInfo>();

	public sealed class Builder : PBBuilder<MsgVisitAns, Builder>
	{
	}
}
