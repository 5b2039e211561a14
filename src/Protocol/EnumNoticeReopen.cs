public enum EnumNoticeReopen
{
	NONE = 0,
	DAY = 1,
	Day = 2,
	FOREVER = 3,
	Forever = 4,
	NEVEROPEN = 5,
	ONE_WEEK = 6,
	TWO_DAYS = 7,
	WEEK = 8,
	Week = 9,
}
