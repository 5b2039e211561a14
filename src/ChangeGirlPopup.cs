/*
 * Shows a popup that compares the current passenger girl with a second girl and lets the player
 * confirm or dismiss the change. Start fills the fixed labels from localized game text. SetPopup
 * fills the two girl cells and the three performance numbers. A check box toggled by OnClickReopen
 * decides whether closing stores a PlayerPrefs flag. Confirming can also start a text tutorial
 * that points at the passenger button.
 */
using UnityEngine;

public class ChangeGirlPopup : Popup
{
	[SerializeField]
	private UILabel titleTagLabel;

	[SerializeField]
	private UILabel firstTagLabel;

	[SerializeField]
	private UILabel secondTagLabel;

	[SerializeField]
	private UILabel reopenTagLabel;

	[SerializeField]
	private UILabel buttonTagLabel;

	[SerializeField]
	private UILabel[] performanceTagLabel;

	[SerializeField]
	private UILabel[] addTagLabel;

	[SerializeField]
	private UILabel[] countLabel;

	[SerializeField]
	private ChangeGirlCell[] changeGirlCell;

	private bool isReopen;

	[SerializeField]
	public GameObject check;

	private void Start()
	{
		titleTagLabel.text = GameData.Instance.GetGameText("change_girl");
		firstTagLabel.text = GameData.Instance.GetGameText("change_girl_first_tag");
		secondTagLabel.text = GameData.Instance.GetGameText("change_girl_second_tag");
		reopenTagLabel.text = GameData.Instance.GetGameText("combination_popup_reviewing");
		buttonTagLabel.text = GameData.Instance.GetGameText("change_girl_button");
		// The three-pass loop requires performanceTagLabel, addTagLabel and countLabel to hold at
		// least three entries each.
		for (int i = 0; i < 3; i++)
		{
			performanceTagLabel[i].text = GameData.Instance.GetGameText("change_girl_performance");
			addTagLabel[i].text = GameData.Instance.GetGameText("change_girl_add");
		}
		TextTutorialManager.GetInstance().ReleaseTutorial();
	}

	public void SetDepth()
	{
		// Every child panel is offset by this base depth. GetComponentsInChildren also returns
		// this object's own panel, so the last line sets it back to the base depth after the loop
		// has shifted it.
		int depth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] childPanels = transform.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel panel in childPanels)
		{
			panel.depth += depth;
		}
		GetComponent<UIPanel>().depth = depth;
	}

	public void SetPopup()
	{
		int secondGirl = GameData.Instance.GetSecondGirl();
		StartCoroutine(changeGirlCell[0].SetData(GameData.Instance.user.UserInfo.PassengerGirl));
		StartCoroutine(changeGirlCell[1].SetData(secondGirl));
		for (int i = 0; i < 3; i++)
		{
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(secondGirl);
			// The second argument is i + 2, so the three labels show the bonus at 2, 3 and 4 for
			// the second girl, at the current car's upgrade level.
			CarAttributes passengerBonus = GameData.Instance.GetPassengerBonus(myGirlInfo.Girlid, i + 2, GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar).UpgradeLevel);
			countLabel[i].text = CommonFunction.CalculatePerformance(passengerBonus).ToString();
		}
	}

	public void OnClickCancel()
	{
		SaveReopen();
	}

	public void OnClickChangeGirl()
	{
		// The tutorial runs only while TUTORIAL_pccc is not yet recorded and
		// GetFamiliarityCount(2) is above zero. It finds the button by the name
		// SelectPassengerButton and focuses on its local position.
		if (!GameData.Instance.IsTutorialType(EnumCompletion.TUTORIAL_pccc) && GameData.Instance.GetFamiliarityCount(2) > 0)
		{
			GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.TUTORIAL_pccc);
			GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_pccc;
			GameData.Instance.tutorialState = 1;
			GameObject passengerButton = GameObject.Find("SelectPassengerButton");
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetButton(passengerButton);
			TextTutorialManager.GetInstance().SetText(string.Empty, string.Empty, string.Empty, new Vector3(0f, 0f, 0f));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), passengerButton.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial();
		}
		SaveReopen();
		Close();
	}

	private void SaveReopen()
	{
		// Only a checked box writes the key. An unchecked box stores nothing, so a value written
		// earlier stays.
		if (isReopen)
		{
			PlayerPrefs.SetString("IsChangeGirlPopup", "IsChangeGirlPopup");
		}
		Close();
	}

	public void OnClickReopen()
	{
		isReopen = !isReopen;
		check.SetActive(isReopen);
	}
}
