/// <summary>
/// Carries one int InvitationCount in field 1, which the builder can set.
/// </summary>
public sealed class NotifyInfo : PBMessage<NotifyInfo, NotifyInfo.Builder>
{
	[PBField(1)] public int InvitationCount => Get<int>();

	public sealed class Builder : PBBuilder<NotifyInfo, Builder>
	{
		public Builder SetInvitationCount(int v) => Set(v);
	}
}
