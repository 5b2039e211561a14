/*
 * Holds a DayCount, a ReturnUser int and a list of ItemInfo entries. It offers a count for the
 * list but no index helper.
 */
using System.Collections.Generic;

public sealed class DayGifts : PBMessage<DayGifts, DayGifts.Builder>
{
	[PBField(1)] public int DayCount => Get<int>();
	[PBField(2)] public int ReturnUser => Get<int>();
	[PBField(3)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;

	public sealed class Builder : PBBuilder<DayGifts, Builder>
	{
	}
}
