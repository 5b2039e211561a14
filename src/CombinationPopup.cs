/*
 * Shows a fixed information popup whose texts all come from localized game text in Start. SetPopup
 * decides whether the do-not-see check box is shown, and OnClickToday toggles it. Closing through
 * SaveClose stores the NotReviewing key in PlayerPrefs only while the box is checked. SetDepth
 * shifts the child panels by the popup's base depth.
 */
using UnityEngine;

public class CombinationPopup : Popup
{
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel titleSub;

	[SerializeField]
	private UILabel reviewing;

	[SerializeField]
	private UILabel context1;

	[SerializeField]
	private UILabel context1Body;

	[SerializeField]
	private UILabel context2;

	[SerializeField]
	private UILabel context2Body;

	[SerializeField]
	private UILabel reset;

	[SerializeField]
	private UILabel increase;

	[SerializeField]
	private GameObject doNotSeeButton;

	private bool isNotReviewing;

	public GameObject check;

	public void Start()
	{
		title.text = GameData.Instance.GetGameText("combination_popup_title");
		titleSub.text = GameData.Instance.GetGameText("combination_popup_title_sub");
		reviewing.text = GameData.Instance.GetGameText("combination_popup_reviewing");
		context1.text = GameData.Instance.GetGameText("combination_popup_context1");
		context1Body.text = GameData.Instance.GetGameText("combination_popup_context1_body");
		context2.text = GameData.Instance.GetGameText("combination_popup_context2");
		context2Body.text = GameData.Instance.GetGameText("combination_popup_context2_body");
		reset.text = GameData.Instance.GetGameText("combination_popup_reset");
		increase.text = GameData.Instance.GetGameText("combination_popup_increase");
	}

	public void SetPopup(bool useDoNotSeeCheck)
	{
		// Passing false hides the check box, so isNotReviewing stays false and SaveClose writes
		// nothing.
		doNotSeeButton.SetActive(useDoNotSeeCheck);
	}

	public void SetDepth()
	{
		int depth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] childPanels = transform.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel panel in childPanels)
		{
			panel.depth += depth;
		}
		GetComponent<UIPanel>().depth = depth;
	}

	public void OnClickCancel()
	{
		SaveClose();
	}

	public void SaveClose()
	{
		// An unchecked box writes nothing and leaves any earlier value in place.
		if (isNotReviewing)
		{
			PlayerPrefs.SetString("NotReviewing", "NotReviewing");
		}
		Close();
	}

	public void OnClickToday()
	{
		isNotReviewing = !isNotReviewing;
		check.SetActive(isNotReviewing);
	}
}
