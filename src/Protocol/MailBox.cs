/*
 * Holds a list of MailInfo plus a separate Count field. MailCount is the list length, while Count
 * is read from the message, and nothing here ties the two together.
 */
using System.Collections.Generic;

public sealed class MailBox : PBMessage<MailBox, MailBox.Builder>
{
	[PBField(1)] public IList<MailInfo> MailList => Get<IList<MailInfo>>();
	public int MailCount => MailList.Count;
	public MailInfo GetMail(int i) => MailList[i];
	[PBField(2)] public int Count => Get<int>();

	public sealed class Builder : PBBuilder<MailBox, Builder>
	{
	}
}
