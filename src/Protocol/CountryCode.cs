public enum CountryCode
{
	CN = 0,
	EN = 1,
	JP = 2,
	KR = 3,
	TW = 4,
	US = 5,
}
