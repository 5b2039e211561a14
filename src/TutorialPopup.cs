/*
 * Popup whose Open does nothing and whose optional dimmed backdrop can be toggled.
 */
using UnityEngine;

public class TutorialPopup : Popup {
	public GameObject dimmed;

	public override void Open()
	{
	}

	public void SetActiveDimmed(bool isShow)
	{
		if (null != dimmed) {
			dimmed.SetActive(isShow);
		}
	}
}
