/// <summary>
/// Request with the same two int car fields as MsgUpgradeCarReq, target in field 1 and source in
/// field 2, each with its own setter.
/// </summary>
public sealed class MsgUpgradeInfoReq : PBMessage<MsgUpgradeInfoReq, MsgUpgradeInfoReq.Builder>
{
	[PBField(1)] public int TargetCarid => Get<int>();
	[PBField(2)] public int SourceCarid => Get<int>();

	public sealed class Builder : PBBuilder<MsgUpgradeInfoReq, Builder>
	{
		public Builder SetTargetCarid(int v) => Set(v);
		public Builder SetSourceCarid(int v) => Set(v);
	}
}
