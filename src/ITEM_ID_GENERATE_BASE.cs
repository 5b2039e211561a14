/// <summary>
/// Item types of the rewards that are amounts rather than items: coin (61001), cash (61002), the
/// random reward capsules and cells (cores).
/// </summary>
public enum ITEM_ID_GENERATE_BASE
{
	MONEY = 61001,
	JEWEL = 61002,
	CAPSULE_BASE_NORMAL = 61005,
	CELL = 61006,
	CAPSULE_BASE_GOLD = 61007,
}
