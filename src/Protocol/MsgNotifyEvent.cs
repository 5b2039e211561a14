/*
 * Broad notification message with fifteen parts, from scripts and quests to mail boxes, gifts and
 * spot sales; its builder has no setters, so it is only read here.
 */
using System.Collections.Generic;

public sealed class MsgNotifyEvent : PBMessage<MsgNotifyEvent, MsgNotifyEvent.Builder>
{
	[PBField(1)] public ScriptSet Script => Get<ScriptSet>();
	public bool HasScript => Has();
	[PBField(2)] public QuestSet QuestSet => Get<QuestSet>();
	public bool HasQuestSet => Has();
	[PBField(3)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(4)] public EventDatas Eventdata => Get<EventDatas>();
	public bool HasEventdata => Has();
	[PBField(5)] public NotifyInfo NotifyInfo => Get<NotifyInfo>();
	public bool HasNotifyInfo => Has();
	/// <summary>
	/// AnnounceList has a count and an indexed getter; an index passed to GetAnnounce must be below
	/// AnnounceCount.
	/// </summary>
	[PBField(6)] public IList<Announce> AnnounceList => Get<IList<Announce>>();
	public int AnnounceCount => AnnounceList.Count;
	public Announce GetAnnounce(int i) => AnnounceList[i];
	[PBField(7)] public MailBox MailBox => Get<MailBox>();
	public bool HasMailBox => Has();
	/// <summary>
	/// SocialBox and MailBox share the MailBox type and differ only by field number, 8 versus 7.
	/// </summary>
	[PBField(8)] public MailBox SocialBox => Get<MailBox>();
	public bool HasSocialBox => Has();
	[PBField(9)] public WorldTourRecord MyWorldTour => Get<WorldTourRecord>();
	public bool HasMyWorldTour => Has();
	[PBField(10)] public DayGifts Daygift => Get<DayGifts>();
	public bool HasDaygift => Has();
	[PBField(11)] public VConstTable VConstTable => Get<VConstTable>();
	public bool HasVConstTable => Has();
	[PBField(12)] public CharPropertySet PropertySet => Get<CharPropertySet>();
	public bool HasPropertySet => Has();
	[PBField(13)] public MyMemorySet Memoryset => Get<MyMemorySet>();
	public bool HasMemoryset => Has();
	/// <summary>
	/// PackageGift reuses the DayGifts type of Daygift, field 10, yet the two are distinct fields.
	/// </summary>
	[PBField(14)] public DayGifts PackageGift => Get<DayGifts>();
	public bool HasPackageGift => Has();
	/// <summary>
	/// Like AnnounceList, SpotSaleList is a repeated field with no Has flag; its count comes from
	/// the list itself.
	/// </summary>
	[PBField(15)] public IList<SpotSaleInfo> SpotSaleList => Get<IList<SpotSaleInfo>>();
	public int SpotSaleCount => SpotSaleList.Count;

	public sealed class Builder : PBBuilder<MsgNotifyEvent, Builder>
	{
	}
}
