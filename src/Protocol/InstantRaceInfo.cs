/*
 * Holds a RaceGrade int and a list of ItemInfo entries. RaceGrade is compared with EnumRaceGrade,
 * where GRADE1_RACE is 0, so grade n has the value n minus 1. For example, GRADE3_RACE is 2.
 */
using System.Collections.Generic;

public sealed class InstantRaceInfo : PBMessage<InstantRaceInfo, InstantRaceInfo.Builder>
{
	[PBField(1)] public int RaceGrade => Get<int>();
	[PBField(2)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	public ItemInfo GetItemInfo(int i) => ItemInfoList[i];

	public static class Types
	{
		public enum EnumRaceGrade
		{
			GRADE1_RACE = 0,
			GRADE2_RACE = 1,
			GRADE3_RACE = 2,
		}
	}

	public sealed class Builder : PBBuilder<InstantRaceInfo, Builder>
	{
	}
}
