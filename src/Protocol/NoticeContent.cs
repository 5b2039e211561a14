/// <summary>
/// One notice with three int codes, ReopenType, ActionType and StoreTab, and two strings, Url and
/// LinkUrl. After them come an int Id and Version. The builder sets none of these fields.
/// </summary>
public sealed class NoticeContent : PBMessage<NoticeContent, NoticeContent.Builder>
{
	[PBField(1)] public int ReopenType => Get<int>();
	[PBField(2)] public int ActionType => Get<int>();
	[PBField(3)] public int StoreTab => Get<int>();
	[PBField(4)] public string Url => Get<string>();
	[PBField(5)] public string LinkUrl => Get<string>();
	[PBField(6)] public int Id => Get<int>();
	[PBField(7)] public int Version => Get<int>();

	public sealed class Builder : PBBuilder<NoticeContent, Builder>
	{
	}
}
