/// <summary>
/// Request naming one season by the int WSeasonId in field 1.
/// </summary>
public sealed class MsgWRaceRewardReq : PBMessage<MsgWRaceRewardReq, MsgWRaceRewardReq.Builder>
{
	[PBField(1)] public int WSeasonId => Get<int>();

	public sealed class Builder : PBBuilder<MsgWRaceRewardReq, Builder>
	{
		public Builder SetWSeasonId(int v) => Set(v);
	}
}
