public enum EnumNoticeAction
{
	NONE = 0,
	AttributeExtraction = 1,
	DateStart = 2,
	FRIEND = 3,
	MAIL = 4,
	MyGarage = 5,
	Notice = 6,
	OPTION = 7,
	STORE_PAGE = 8,
	Shop = 9,
	Synthesis = 10,
	WEB_PAGE = 11,
}
