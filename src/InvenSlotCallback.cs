/*
 * Receives slot clicks, including equip, unequip and checker buttons.
 */
using UnityEngine;

public interface InvenSlotCallback
{
    void OnClickSlot(InvenSlot slot);
    void OnClickEquip(InvenSlot slot);
    void OnClickUnequip(InvenSlot slot);
    void OnClickChecker(InvenSlot slot);
}
