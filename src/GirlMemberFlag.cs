/// <summary>Bits of MyGirlInfo.ItemFlag: the girl has the item.</summary>
public enum GirlMemberFlag
{
	HASE_ITEM_1_1 = 0x01,
	HASE_ITEM_2_1 = 0x02,
}
