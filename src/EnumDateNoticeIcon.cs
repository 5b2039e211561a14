/// <summary>
/// The icon of a date notice (DateNotice.SetContents): alert, good or bad.
/// </summary>
public enum EnumDateNoticeIcon
{
	Alert = 0,
	Good = 1,
	Bad = 2,
}
