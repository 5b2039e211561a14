/// <summary>
/// Answer carrying one UpdateData in field 1 with a Has flag; no setters.
/// </summary>
public sealed class MsgRefreshEventRaceAns : PBMessage<MsgRefreshEventRaceAns, MsgRefreshEventRaceAns.Builder>
{
	[PBField(1)] public UpdateData UpdateData => Get<UpdateData>();
	public bool HasUpdateData => Has();

	public sealed class Builder : PBBuilder<MsgRefreshEventRaceAns, Builder>
	{
	}
}
