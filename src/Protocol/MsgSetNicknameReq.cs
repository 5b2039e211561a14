/// <summary>
/// Request carrying a single string Name in field 1, which the builder's SetName fills.
/// </summary>
public sealed class MsgSetNicknameReq : PBMessage<MsgSetNicknameReq, MsgSetNicknameReq.Builder>
{
	[PBField(1)] public string Name => Get<string>();

	public sealed class Builder : PBBuilder<MsgSetNicknameReq, Builder>
	{
		public Builder SetName(string v) => Set(v);
	}
}
