/// <summary>
/// Holds one mail: an optional expire time as a double, id and item ints, subject, content and
/// sender strings, a mail type and a box type. The Builder can set only MailId and BoxType.
/// </summary>
public sealed class MailInfo : PBMessage<MailInfo, MailInfo.Builder>
{
	[PBField(1)] public double ExpireTime => Get<double>();
	public bool HasExpireTime => Has();
	[PBField(2)] public int MailId => Get<int>();
	[PBField(3)] public int Itemtype => Get<int>();
	[PBField(4)] public string Subject => Get<string>();
	[PBField(5)] public string Content => Get<string>();
	[PBField(6)] public int MailType => Get<int>();
	[PBField(7)] public int Itemnum => Get<int>();
	[PBField(8)] public string SenderName => Get<string>();
	[PBField(9)] public int Itemparam2 => Get<int>();
	[PBField(10)] public int BoxType => Get<int>();

	public sealed class Builder : PBBuilder<MailInfo, Builder>
	{
		public Builder SetMailId(int v) => Set(v);
		public Builder SetBoxType(int v) => Set(v);
	}
}
