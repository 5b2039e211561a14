/// <summary>
/// Request carrying a single Name string in field 1, set through SetName.
/// </summary>
public sealed class MsgNicknameAvailableCkeckReq : PBMessage<MsgNicknameAvailableCkeckReq, MsgNicknameAvailableCkeckReq.Builder>
{
	[PBField(1)] public string Name => Get<string>();

	public sealed class Builder : PBBuilder<MsgNicknameAvailableCkeckReq, Builder>
	{
		public Builder SetName(string v) => Set(v);
	}
}
