/*
 * Shows a title, an optional alert icon, a star grade and the button texts, then reports the
 * choice to a callback (true on OK, false on Cancel) before closing.
 */
using System;
using UnityEngine;

/// <summary>
/// Asks again before a car of high grade is sold; the grade is shown as stars.
/// </summary>
public class SellRareCarWarningPopup : Popup
{
	public enum ICONTYPE
	{
		NONE,
		ALERT,
	}

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UISprite iconSprite;
	[SerializeField] private StarBar gradeBar;
	[SerializeField] private UILabel okButtonLabel;
	[SerializeField] private UILabel cancelButtonLabel;

	private Action<bool> bCallback;

	public void SetContents(string title, ICONTYPE iconType, int grade, string okButtonString, string cancelButtonString, Action<bool> _bCallback)
	{
		titleLabel.text = title;
		// The icon object is switched on only for ALERT; with NONE it is hidden and its sprite
		// name is left as it was.
		iconSprite.gameObject.SetActive(iconType == ICONTYPE.ALERT);
		if (iconType == ICONTYPE.ALERT)
			iconSprite.spriteName = "ico_alert";
		gradeBar.SetNumStar(grade);
		okButtonLabel.text = okButtonString;
		cancelButtonLabel.text = cancelButtonString;
		bCallback = _bCallback;
	}

	private void OnClickOk()
	{
		// The callback runs before Close, so it sees the popup still open.
		if (bCallback != null)
			bCallback(true);
		Close();
	}

	private void OnClickCancel()
	{
		if (bCallback != null)
			bCallback(false);
		Close(false);
	}
}
