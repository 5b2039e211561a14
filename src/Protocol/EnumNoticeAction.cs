/// <summary>
/// Notice equals NONE at 0, and Shop equals STORE_PAGE at 8. No member has the value 6 or 9.
/// </summary>
public enum EnumNoticeAction
{
	NONE = 0,
	AttributeExtraction = 1,
	DateStart = 2,
	FRIEND = 3,
	MAIL = 4,
	MyGarage = 5,
	Notice = NONE,
	OPTION = 7,
	STORE_PAGE = 8,
	Shop = STORE_PAGE,
	Synthesis = 10,
	WEB_PAGE = 11,
}
