/*
 * Answer holding only an ItemInfo list in field 1; its builder has no setters.
 */
using System.Collections.Generic;

public sealed class MsgGiftPartsAns : PBMessage<MsgGiftPartsAns, MsgGiftPartsAns.Builder>
{
	[PBField(1)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	/// <summary>
	/// The index must lie between 0 and ItemInfoCount - 1, since it indexes ItemInfoList directly.
	/// </summary>
	public ItemInfo GetItemInfo(int i) => ItemInfoList[i];

	public sealed class Builder : PBBuilder<MsgGiftPartsAns, Builder>
	{
	}
}
