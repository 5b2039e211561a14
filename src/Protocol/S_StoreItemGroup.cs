/// <summary>
/// Read-only entry giving an item type and amount for an ItemGroupId; only the group id has a
/// presence test.
/// </summary>
public sealed class S_StoreItemGroup : PBMessage<S_StoreItemGroup, S_StoreItemGroup.Builder>
{
	[PBField(1)] public int ItemGroupId => Get<int>();
	public bool HasItemGroupId => Has();
	[PBField(2)] public int ItemType => Get<int>();
	[PBField(3)] public int Amount => Get<int>();

	public sealed class Builder : PBBuilder<S_StoreItemGroup, Builder>
	{
	}
}
