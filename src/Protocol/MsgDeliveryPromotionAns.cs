/// <summary>
/// Answer with three optional fields, each with a Has check: a RewardInfo, then two MailBox values,
/// MailBox in field 2 and SocialBox in field 3.
/// </summary>
public sealed class MsgDeliveryPromotionAns : PBMessage<MsgDeliveryPromotionAns, MsgDeliveryPromotionAns.Builder>
{
	[PBField(1)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(2)] public MailBox MailBox => Get<MailBox>();
	public bool HasMailBox => Has();
	[PBField(3)] public MailBox SocialBox => Get<MailBox>();
	public bool HasSocialBox => Has();

	public sealed class Builder : PBBuilder<MsgDeliveryPromotionAns, Builder>
	{
	}
}
