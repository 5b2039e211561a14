/// <summary>
/// Requests the car list by sending one int, Version, set through SetVersion.
/// </summary>
public sealed class MsgCarListReq : PBMessage<MsgCarListReq, MsgCarListReq.Builder>
{
	[PBField(1)] public int Version => Get<int>();

	public sealed class Builder : PBBuilder<MsgCarListReq, Builder>
	{
		public Builder SetVersion(int v) => Set(v);
	}
}
