/// <summary>
/// Request pairing a MyMemorySet with an int Ntype; both setters return the builder, so calls can
/// be chained before building.
/// </summary>
public sealed class MsgGetMemoryRewardReq : PBMessage<MsgGetMemoryRewardReq, MsgGetMemoryRewardReq.Builder>
{
	[PBField(1)] public MyMemorySet MyMemorySet => Get<MyMemorySet>();
	[PBField(2)] public int Ntype => Get<int>();

	public sealed class Builder : PBBuilder<MsgGetMemoryRewardReq, Builder>
	{
		public Builder SetMyMemorySet(MyMemorySet v) => Set(v);
		public Builder SetMyMemorySet(MyMemorySet.Builder v) => Set(v.Build());
		public Builder SetNtype(int v) => Set(v);
	}
}
