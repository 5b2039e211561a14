/// <summary>
/// Five country codes numbered 0 to 4. KR is the default value, since it is 0.
/// </summary>
public enum CountryCode
{
	KR = 0,
	EN = 1,
	CN = 2,
	JP = 3,
	TW = 4,
}
