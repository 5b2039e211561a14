/// <summary>
/// Server notifications a screen can ask NotifyListener.SelectiveNotify to process again.
/// </summary>
public static class ServerNotifyListener
{
	public static class NOTISELECTOR
	{
		// Collection state comes in the memory set, which the achievement notification handles.
		public const int NS_COLLECTION = (int)NOTIFY_TYPE.ACHIEVEMENT;
	}
}
