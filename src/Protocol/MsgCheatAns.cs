/*
 * Answers a cheat command with the command string and whatever state it touched: girl memories,
 * mail and social boxes, user info, cars, update data, items, race zones and girl items. Each
 * object field has a Has flag, and each list has a Count helper. CarInfoList also has an indexed
 * getter. The Builder offers no setters.
 */
using System.Collections.Generic;

public sealed class MsgCheatAns : PBMessage<MsgCheatAns, MsgCheatAns.Builder>
{
	[PBField(1)] public GirlMemorySet GirlMemorySet => Get<GirlMemorySet>();
	public bool HasGirlMemorySet => Has();
	[PBField(2)] public MailBox MailBox => Get<MailBox>();
	public bool HasMailBox => Has();
	/// <summary>
	/// SocialBox is a second MailBox in field 3, separate from the MailBox in field 2, and each has
	/// its own Has flag.
	/// </summary>
	[PBField(3)] public MailBox SocialBox => Get<MailBox>();
	public bool HasSocialBox => Has();
	[PBField(4)] public string Cmd => Get<string>();
	[PBField(5)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(6)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	public CarInfo GetCarInfo(int i) => CarInfoList[i];
	[PBField(7)] public UpdateData UpdateData => Get<UpdateData>();
	public bool HasUpdateData => Has();
	[PBField(8)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	[PBField(9)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();
	public int RaceZoneCount => RaceZoneList.Count;
	[PBField(10)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	public int GirlItemInfoCount => GirlItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgCheatAns, Builder>
	{
	}
}
