using UnityEngine;

/// <summary>
/// Example script showing how items can be easily equipped.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		// Only the first database is used, and the list position becomes the item's ID.
		var items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		// Equip a random item
		int max = 12;
		// The upper bound is exclusive, so every element can be picked.
		int index = Random.Range(0, items.Count);
		InvBaseItem bi = items[index];
		InvGameItem item = new InvGameItem(index, bi);
		item.quality = (InvGameItem.Quality)Random.Range(0, max);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(item);
	}
}
