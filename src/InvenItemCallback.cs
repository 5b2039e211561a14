/*
 * Receives inventory item input, such as press state, clicks, double-clicks and drags; a drag
 * release reports both its start and end slots.
 */
using UnityEngine;

public interface InvenItemCallback
{
    void OnPressItem(InvenItem item, bool isPressed);
    void OnClickItem(InvenItem item);
    void OnDoubleClickItem(InvenItem item);
    void OnDragStartItem(InvenItem item);
    void OnDragMoveItem(InvenItem item, Vector3 delta);
    void OnDragReleaseItem(InvenItem item, InvenSlot startSlot, InvenSlot endSlot);
}
