/*
 * Gathers item static data: store items, store item groups, items, parts and part levels. Only the
 * two store lists have count and index helpers. ItemList, PartList and PartLevelList are read as
 * whole lists.
 */
using System.Collections.Generic;

public sealed class S_ItemTable : PBMessage<S_ItemTable, S_ItemTable.Builder>
{
	[PBField(1)] public IList<S_StoreItem> StoreItemList => Get<IList<S_StoreItem>>();
	public int StoreItemCount => StoreItemList.Count;
	public S_StoreItem GetStoreItem(int i) => StoreItemList[i];
	[PBField(2)] public IList<S_StoreItemGroup> StoreItemGroupList => Get<IList<S_StoreItemGroup>>();
	public int StoreItemGroupCount => StoreItemGroupList.Count;
	public S_StoreItemGroup GetStoreItemGroup(int i) => StoreItemGroupList[i];
	[PBField(3)] public IList<S_Item> ItemList => Get<IList<S_Item>>();
	[PBField(4)] public IList<S_Part> PartList => Get<IList<S_Part>>();
	[PBField(5)] public IList<S_PartLevel> PartLevelList => Get<IList<S_PartLevel>>();

	public sealed class Builder : PBBuilder<S_ItemTable, Builder>
	{
	}
}
