/// <summary>Bits of UserInfo.OptionFlag (see OptionPopup).</summary>
public enum OPTION_FLAG : long
{
	PUSH_NOTIFICATION = 0x0002,
}
