/*
 * List of NoticeContent entries in field 1, read by count and by index, with no builder setters.
 */
using System.Collections.Generic;

public sealed class NoticeInfo : PBMessage<NoticeInfo, NoticeInfo.Builder>
{
	[PBField(1)] public IList<NoticeContent> NoticeList => Get<IList<NoticeContent>>();
	public int NoticeCount => NoticeList.Count;
	public NoticeContent GetNotice(int i) => NoticeList[i];

	public sealed class Builder : PBBuilder<NoticeInfo, Builder>
	{
	}
}
