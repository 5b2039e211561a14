/// <summary>
/// Request naming a target car and a source car by int in fields 1 and 2; each field has its own
/// builder setter.
/// </summary>
public sealed class MsgUpgradeCarReq : PBMessage<MsgUpgradeCarReq, MsgUpgradeCarReq.Builder>
{
	[PBField(1)] public int TargetCarid => Get<int>();
	[PBField(2)] public int SourceCarid => Get<int>();

	public sealed class Builder : PBBuilder<MsgUpgradeCarReq, Builder>
	{
		public Builder SetTargetCarid(int v) => Set(v);
		public Builder SetSourceCarid(int v) => Set(v);
	}
}
