/*
 * Answer listing removed car IDs in field 1, with optional RewardInfo and RacePresetSet in fields
 * 2 and 3 and an ItemInfo list in field 4; the count and indexed getters read straight from the
 * lists.
 */
using System.Collections.Generic;

public sealed class MsgDisassembleCarAns : PBMessage<MsgDisassembleCarAns, MsgDisassembleCarAns.Builder>
{
	[PBField(1)] public IList<int> RemovedCarIDList => Get<IList<int>>();
	public int RemovedCarIDCount => RemovedCarIDList.Count;
	/// <summary>
	/// i must be from 0 to RemovedCarIDCount minus 1; with three IDs, GetRemovedCarID(2) returns
	/// the last one.
	/// </summary>
	public int GetRemovedCarID(int i) => RemovedCarIDList[i];
	[PBField(2)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(3)] public RacePresetSet RacePresetSet => Get<RacePresetSet>();
	public bool HasRacePresetSet => Has();
	[PBField(4)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgDisassembleCarAns, Builder>
	{
	}
}
