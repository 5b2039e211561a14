/*
 * Describes one event race reward by id, type, point and zone. It also holds two pairs of int
 * lists: ItemIdList with AmountList, and AlterItemIdList with AlterAmountList. Nothing here keeps
 * paired lists the same length.
 */
using System.Collections.Generic;

public sealed class S_EventRaceReward : PBMessage<S_EventRaceReward, S_EventRaceReward.Builder>
{
	[PBField(1)] public int RewardId => Get<int>();
	[PBField(2)] public int Type => Get<int>();
	[PBField(3)] public int Point => Get<int>();
	[PBField(4)] public int ZoneId => Get<int>();
	[PBField(5)] public IList<int> ItemIdList => Get<IList<int>>();
	[PBField(6)] public IList<int> AmountList => Get<IList<int>>();
	[PBField(7)] public IList<int> AlterItemIdList => Get<IList<int>>();
	[PBField(8)] public IList<int> AlterAmountList => Get<IList<int>>();

	public sealed class Builder : PBBuilder<S_EventRaceReward, Builder>
	{
	}
}
