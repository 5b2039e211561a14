using UnityEngine;

/// <summary>
/// Example script showing how items can be easily equipped.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;
	
	void Start()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// Equip all items on start
			int max = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int index =  itemIDs[i];
				InvBaseItem bi = InvDatabase.FindByID(index);
				if (bi != null)
				{
					InvGameItem item = new InvGameItem(index, bi);
					item.quality = (InvGameItem.Quality)Random.Range(0, max);
					item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
					eq.Equip(item);
				}
			}
		}
		// Only this script is removed, so it equips once, even when there are no items.
		Destroy(this);
	}
}
