/// <summary>
/// Request carrying a UserInfo in field 1; both builder overloads end in the same Set call, and the
/// builder form calls Build first.
/// </summary>
public sealed class MsgSetOptionReq : PBMessage<MsgSetOptionReq, MsgSetOptionReq.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();

	public sealed class Builder : PBBuilder<MsgSetOptionReq, Builder>
	{
		public Builder SetUserInfo(UserInfo v) => Set(v);
		public Builder SetUserInfo(UserInfo.Builder v) => Set(v.Build());
	}
}
