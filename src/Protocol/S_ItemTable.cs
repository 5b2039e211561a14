using System.Collections.Generic;

public sealed class S_ItemTable : PBMessage<S_ItemTable, S_ItemTable.Builder>
{
	[PBField(1)] public IList<S_StoreItem> StoreItemList => Get<IList<S_StoreItem>>();
	public int StoreItemCount => StoreItemList.Count;
	public S_StoreItem GetStoreItem(int i) => StoreItemList[i];

	public sealed class Builder : PBBuilder<S_ItemTable, Builder>
	{
	}
}
