/*
 * Switches a category button between its focused and plain look. The count label shows only when
 * focused, and the labels sit at fixed offsets unless callers pass position functions.
 */
using UnityEngine;
using System;

public class MemoryCategoryButton : MonoBehaviour {

	[SerializeField] private GameObject focus;
	[SerializeField] private GameObject none;
	[SerializeField] private GameObject nameLabel;
	[SerializeField] private GameObject countLabel;
	[SerializeField] private GameObject giftIcon;
	[SerializeField] private GameObject newIcon;

	public delegate Vector3 Func();
	public void SetFocus(bool isFocus, Func nameFunc = null, Func countFunc = null)
	{
		if (isFocus)
		{
			focus.SetActive(true);
			none.SetActive(false);
			countLabel.SetActive(true);
			countLabel.transform.localPosition = countFunc != null ? countFunc() : new Vector3(91, -2, 0);
			// Default name positions differ by state: focused uses y = -2 and plain drops to y =
			// -6; a supplied function overrides either default.
			nameLabel.transform.localPosition = nameFunc != null ? nameFunc() : new Vector3(-35, -2, 0);
		}
		else
		{
			none.SetActive(true);
			focus.SetActive(false);
			countLabel.SetActive(false);
			nameLabel.transform.localPosition = nameFunc != null ? nameFunc() : new Vector3(-35, -6, 0);
		}
	}
}
