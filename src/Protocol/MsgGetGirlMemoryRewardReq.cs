/// <summary>
/// Request holding a GirlMemorySet as field 1; the builder takes either a finished set or a set
/// builder, building the latter first.
/// </summary>
public sealed class MsgGetGirlMemoryRewardReq : PBMessage<MsgGetGirlMemoryRewardReq, MsgGetGirlMemoryRewardReq.Builder>
{
	[PBField(1)] public GirlMemorySet GirlMemorySet => Get<GirlMemorySet>();

	public sealed class Builder : PBBuilder<MsgGetGirlMemoryRewardReq, Builder>
	{
		public Builder SetGirlMemorySet(GirlMemorySet v) => Set(v);
		public Builder SetGirlMemorySet(GirlMemorySet.Builder v) => Set(v.Build());
	}
}
