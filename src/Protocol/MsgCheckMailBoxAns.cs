/// <summary>
/// Returns the mail box, the social box and an int OpenPopup, each with a Has check. The request's
/// OpenPopup field is a bool instead.
/// </summary>
public sealed class MsgCheckMailBoxAns : PBMessage<MsgCheckMailBoxAns, MsgCheckMailBoxAns.Builder>
{
	[PBField(1)] public MailBox MailBox => Get<MailBox>();
	public bool HasMailBox => Has();
	[PBField(2)] public MailBox SocialBox => Get<MailBox>();
	public bool HasSocialBox => Has();
	[PBField(3)] public int OpenPopup => Get<int>();
	public bool HasOpenPopup => Has();

	public sealed class Builder : PBBuilder<MsgCheckMailBoxAns, Builder>
	{
	}
}
