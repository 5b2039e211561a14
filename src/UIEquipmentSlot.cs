using UnityEngine;

/// <summary>
/// Example script that illustrates how to assign Inventory 1 (equipment) to display an equipment slot.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// With no equipment assigned the slot observes null and shows empty.
	/// </summary>
	protected override InvGameItem observedItem { get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	protected override InvGameItem Replace (InvGameItem item)
	{
		// With no equipment assigned the offered item is handed back unchanged.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
