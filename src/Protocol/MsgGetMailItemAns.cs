/*
 * Answer message with user info, two MailBox fields and item and car lists; its builder has no
 * setters, so code here only reads it.
 */
using System.Collections.Generic;

public sealed class MsgGetMailItemAns : PBMessage<MsgGetMailItemAns, MsgGetMailItemAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MailBox MailBox => Get<MailBox>();
	public bool HasMailBox => Has();
	/// <summary>
	/// SocialBox shares the MailBox type with field 2; only the field number tells the two boxes
	/// apart.
	/// </summary>
	[PBField(3)] public MailBox SocialBox => Get<MailBox>();
	public bool HasSocialBox => Has();
	[PBField(4)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	[PBField(5)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;

	public sealed class Builder : PBBuilder<MsgGetMailItemAns, Builder>
	{
	}
}
