using UnityEngine;

/// <summary>
/// Lays the active child widgets out in a row, gap apart, and centres the row on this object.
/// </summary>
public class CenterAlign : MonoBehaviour
{
	public float gap = 0f;

	public void ResetPosition()
	{
		float total = 0f;
		int count = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			total += GetWidth(child);
			count++;
		}
		if (count == 0)
			return;
		total += gap * (count - 1);

		// Each child is placed by its pivot: a left pivot sits on the row position, a centre pivot
		// half its width further on.
		float x = -total * 0.5f;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			float width = GetWidth(child);
			UIWidget widget = child.GetComponent<UIWidget>();
			float pivotX = widget != null ? widget.pivotOffset.x : 0.5f;
			Vector3 pos = child.localPosition;
			child.localPosition = new Vector3(x + width * pivotX, pos.y, pos.z);
			x += width + gap;
		}
	}

	private float GetWidth(Transform t)
	{
		UILabel label = t.GetComponent<UILabel>();
		if (label != null)
			return label.printedSize.x;
		UIWidget widget = t.GetComponent<UIWidget>();
		return widget != null ? widget.width : 0f;
	}
}
