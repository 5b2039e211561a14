/*
 * Tab button for the memory popup that switches between focused and unfocused visuals and shows or
 * hides a new marker.
 */
using UnityEngine;

public class MemoryTabButton : MonoBehaviour
{
	[SerializeField]
	private GameObject focus;

	[SerializeField]
	private GameObject none;

	[SerializeField]
	private GameObject nameLabel;

	[SerializeField]
	private GameObject icon;

	[SerializeField]
	private GameObject giftIcon;

	[SerializeField]
	private GameObject newIcon;

	public void SetNewIcon(bool isNew)
	{
		newIcon.SetActive(isNew);
	}

	public void SetFocus(bool isFocus)
	{
		// Exactly one of the focus and none objects is active after each call.
		if (isFocus)
		{
			focus.SetActive(value: true);
			none.SetActive(value: false);
		}
		else
		{
			none.SetActive(value: true);
			focus.SetActive(value: false);
		}
	}
}
