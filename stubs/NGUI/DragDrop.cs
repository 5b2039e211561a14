// Stand-in for NGUI: drag and drop (UIDragDropItem moved by the drag messages of its object, dropped on a UIDragDropContainer)
using System;
using UnityEngine;

/// <summary>Dropped items go under the container's object (or its reparentTarget).</summary>
public class UIDragDropContainer : MonoBehaviour
{
	[NonSerialized] public Transform reparentTarget;
}

/// <summary>
/// An item dragged by the OnDragStart / OnDrag / OnDragEnd messages of its object; with cloneOnDrag a copy is dragged
/// and the item stays. On release it is handed the container it came from and the one under the touch.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction { None, Horizontal, Vertical }

	public Restriction restriction = Restriction.None;
	public bool cloneOnDrag;

	/// <summary>On a copy made by cloneOnDrag: the item it was copied from.</summary>
	[NonSerialized] protected GameObject originalItem;

	UIDragDropItem mDragged;
	UIDragDropContainer mFrom;
	bool mDragging;
	bool mDragEnabled = true;

	/// <summary>Whether a drag may start on this item.</summary>
	public void SetDragEnable(bool enable) { mDragEnabled = enable; }

	/// <summary>Releasing the touch ends a drag in progress.</summary>
	protected virtual void OnPress(bool isPressed)
	{
		if (!isPressed) OnDragEnd();
	}

	void OnDragStart()
	{
		if (!enabled || !mDragEnabled || mDragging) return;
		UIDragDropContainer from = NGUITools.FindInParents<UIDragDropContainer>(gameObject);
		UIDragDropItem item = this;
		if (cloneOnDrag)
		{
			GameObject clone = NGUITools.AddChild(transform.parent != null ? transform.parent.gameObject : null, gameObject);
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localScale = transform.localScale;
			item = clone.GetComponent<UIDragDropItem>();
			item.cloneOnDrag = true;
			item.originalItem = gameObject;
		}
		mDragged = item;
		item.mFrom = from;
		item.mDragging = true;
		item.OnDragDropStart();
	}

	void OnDrag(Vector2 delta)
	{
		UIDragDropItem item = mDragged != null ? mDragged : this;
		if (item.mDragging) item.OnDragDropMove(new Vector3(delta.x, delta.y, 0f));
	}

	void OnDragEnd()
	{
		UIDragDropItem item = mDragged != null ? mDragged : this;
		mDragged = null;
		if (!item.mDragging) return;
		item.mDragging = false;
		UIDragDropContainer to = UICamera.hoveredObject != null ? NGUITools.FindInParents<UIDragDropContainer>(UICamera.hoveredObject) : null;
		item.OnDragDropRelease(item.mFrom, to);
	}

	protected virtual void OnDragDropStart() { }

	protected virtual void OnDragDropMove(Vector3 delta)
	{
		if (restriction == Restriction.Horizontal) delta.y = 0f;
		else if (restriction == Restriction.Vertical) delta.x = 0f;
		transform.localPosition = transform.localPosition + delta;
	}

	/// <summary>Goes under the container it was dropped on; a dragged copy dropped elsewhere goes away, the item itself goes back.</summary>
	protected virtual void OnDragDropRelease(UIDragDropContainer fromContainer, UIDragDropContainer toContainer)
	{
		if (toContainer != null)
		{
			transform.parent = toContainer.reparentTarget != null ? toContainer.reparentTarget : toContainer.transform;
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
		}
		else if (cloneOnDrag && originalItem != null)
		{
			NGUITools.Destroy(gameObject);
			return;
		}
		else if (fromContainer != null)
		{
			transform.parent = fromContainer.reparentTarget != null ? fromContainer.reparentTarget : fromContainer.transform;
			transform.localPosition = Vector3.zero;
		}
		NGUITools.MarkParentAsChanged(gameObject);
	}
}
