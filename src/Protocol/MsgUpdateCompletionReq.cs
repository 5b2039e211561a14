/// <summary>
/// Request sending a UserInfo in field 1; SetUserInfo accepts either the message or its builder,
/// and it builds the builder first.
/// </summary>
public sealed class MsgUpdateCompletionReq : PBMessage<MsgUpdateCompletionReq, MsgUpdateCompletionReq.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();

	public sealed class Builder : PBBuilder<MsgUpdateCompletionReq, Builder>
	{
		public Builder SetUserInfo(UserInfo v) => Set(v);
		public Builder SetUserInfo(UserInfo.Builder v) => Set(v.Build());
	}
}
