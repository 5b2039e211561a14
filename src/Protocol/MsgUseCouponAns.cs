/// <summary>
/// Coupon reply with two ints, Code and Result, in fields 1 and 5. In between sit an optional
/// RewardInfo and two MailBox fields, MailBox and SocialBox, each with a Has check.
/// </summary>
public sealed class MsgUseCouponAns : PBMessage<MsgUseCouponAns, MsgUseCouponAns.Builder>
{
	[PBField(1)] public int Code => Get<int>();
	[PBField(2)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(3)] public MailBox MailBox => Get<MailBox>();
	public bool HasMailBox => Has();
	[PBField(4)] public MailBox SocialBox => Get<MailBox>();
	public bool HasSocialBox => Has();
	[PBField(5)] public int Result => Get<int>();

	public sealed class Builder : PBBuilder<MsgUseCouponAns, Builder>
	{
	}
}
