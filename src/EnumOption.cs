/// <summary>
/// Bits of UserInfo.OptionFlag: OPTION_MAINGRAIL shows the main girl on the main screen.
/// </summary>
public enum EnumOption : long
{
	OPTION_MAINGRAIL = 0x0001,
}
