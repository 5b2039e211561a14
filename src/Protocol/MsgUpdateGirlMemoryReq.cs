/// <summary>
/// Request sending a GirlMemorySet in field 1; the overload that takes a builder calls Build before
/// making the same Set call.
/// </summary>
public sealed class MsgUpdateGirlMemoryReq : PBMessage<MsgUpdateGirlMemoryReq, MsgUpdateGirlMemoryReq.Builder>
{
	[PBField(1)] public GirlMemorySet GirlMemorySet => Get<GirlMemorySet>();

	public sealed class Builder : PBBuilder<MsgUpdateGirlMemoryReq, Builder>
	{
		public Builder SetGirlMemorySet(GirlMemorySet v) => Set(v);
		public Builder SetGirlMemorySet(GirlMemorySet.Builder v) => Set(v.Build());
	}
}
