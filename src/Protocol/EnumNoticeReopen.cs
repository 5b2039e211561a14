/// <summary>
/// Only four distinct values exist, 0 to 3. The other names are aliases, so TWO_DAYS equals DAY at
/// 1.
/// </summary>
public enum EnumNoticeReopen
{
	NONE = 0,
	DAY = 1,
	Day = DAY,
	TWO_DAYS = DAY,
	WEEK = 2,
	Week = WEEK,
	ONE_WEEK = WEEK,
	FOREVER = 3,
	Forever = FOREVER,
	NEVEROPEN = FOREVER,
}
