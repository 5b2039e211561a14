/*
 * Holds a list of ItemInfo entries. The message and the Builder expose the same count and index
 * readers. The Builder adds replace-by-index and append, each taking a built ItemInfo or a builder
 * that it builds at call time.
 */
using System.Collections.Generic;

public sealed class Items : PBMessage<Items, Items.Builder>
{
	[PBField(1)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	public ItemInfo GetItemInfo(int i) => ItemInfoList[i];

	public sealed class Builder : PBBuilder<Items, Builder>
	{
		public IList<ItemInfo> ItemInfoList => Msg.ItemInfoList;
		public int ItemInfoCount => Msg.ItemInfoList.Count;
		public ItemInfo GetItemInfo(int i) => Msg.ItemInfoList[i];
		public Builder SetItemInfo(int i, ItemInfo v) => SetAt(i, v);
		public Builder SetItemInfo(int i, ItemInfo.Builder v) => SetAt(i, v.Build());
		public Builder AddItemInfo(ItemInfo v) => Add(v);
		public Builder AddItemInfo(ItemInfo.Builder v) => Add(v.Build());
	}
}
