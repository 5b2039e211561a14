/*
 * Builds a general message popup with an optional title and alert icon, an OK button that can show
 * a coin or cash price, and an optional cancel button. SetContents must run before a button is
 * pressed; it sets the layout and stores the callback. The callback receives true for OK and false
 * for cancel, and runs before the popup closes.
 */
using System;
using UnityEngine;

public class CommonPopup : Popup
{
	/// <summary>
	/// COUNT has no case in SetContents, so passing it leaves the icon as the prefab has it.
	/// </summary>
	public enum ICONTYPE
	{
		NONE,
		ALERT,
		COUNT
	}

	public UILabel titleLabel;

	public UILabel messageLabel;

	public UILabel okButtonLabel;

	public UILabel cancelButtonLabel;

	public GameObject okButton;

	public GameObject cancelButton;

	public UISprite backgroundSprite;

	public UISprite iconSprite;

	private bool isAutoClose;

	[SerializeField]
	private GameObject moneyObject;

	[SerializeField]
	private UISprite cashSprite;

	[SerializeField]
	private UISprite coinSprite;

	[SerializeField]
	private UILabel moneyLabel;

	[SerializeField]
	private UISprite textBackSprite;

	private Action<bool> bCallback;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetContents(string title, ICONTYPE iconType, string message, string okButtonString, string cancelButtonString, Action<bool> _bCallback, bool isAutoClose = true)
	{
		// The short form passes no coin or cash price, so the OK button shows okButtonString.
		SetContents(title, iconType, message, okButtonString, cancelButtonString, _bCallback, isCoinOKButton: false, 0, isCashOKButton: false, 0, isAutoClose);
	}

	public void SetContents(string title, ICONTYPE iconType, string message, string okButtonString, string cancelButtonString, Action<bool> _bCallback, bool isCoinOKButton, int coinValue, bool isCashOKButton, int cashValue, bool isAutoClose)
	{
		this.isAutoClose = isAutoClose;
		messageLabel.text = message;
		if (!string.IsNullOrEmpty(title))
		{
			titleLabel.text = title;
		}
		else
		{
			titleLabel.gameObject.SetActive(false);
		}
		switch (iconType)
		{
		case ICONTYPE.NONE:
			iconSprite.gameObject.SetActive(false);
			break;
		case ICONTYPE.ALERT:
			iconSprite.gameObject.SetActive(true);
			iconSprite.spriteName = "ico_alert";
			iconSprite.MakePixelPerfect();
			break;
		}
		// With no title and no icon, the message area grows and moves up. The label becomes height
		// 280 at y 81, and its background becomes height 310 at y 83.
		if (!titleLabel.gameObject.activeSelf && !iconSprite.gameObject.activeSelf)
		{
			messageLabel.height = 280;
			messageLabel.transform.localPosition = new Vector3(messageLabel.transform.localPosition.x, 81f, 0f);
			textBackSprite.height = 310;
			textBackSprite.transform.localPosition = new Vector3(textBackSprite.transform.localPosition.x, 83f, 0f);
		}
		// An empty or null cancel text hides cancel and centres OK at x = 0.
		if (string.IsNullOrEmpty(cancelButtonString))
		{
			okButton.SetActive(true);
			cancelButton.SetActive(false);
			okButton.transform.localPosition = new Vector3(0f, okButton.transform.localPosition.y, 0f);
		}
		else
		{
			cancelButtonLabel.text = cancelButtonString;
		}
		// Coin wins when both price flags are true. N0 groups digits by the current culture, so
		// 12000 shows as 12,000 in English cultures.
		if (isCoinOKButton)
		{
			moneyObject.SetActive(true);
			okButtonLabel.enabled = false;
			cashSprite.enabled = false;
			coinSprite.enabled = true;
			moneyLabel.text = coinValue.ToString("N0");
		}
		else if (isCashOKButton)
		{
			moneyObject.SetActive(true);
			okButtonLabel.enabled = false;
			cashSprite.enabled = true;
			coinSprite.enabled = false;
			moneyLabel.text = cashValue.ToString("N0");
		}
		else
		{
			moneyObject.SetActive(false);
			okButtonLabel.enabled = true;
			okButtonLabel.text = okButtonString;
		}
		bCallback = _bCallback;
	}

	private void OnClickOk()
	{
		if (bCallback != null)
		{
			bCallback(obj: true);
		}
		// With isAutoClose false, the popup stays open after OK, while cancel always closes it.
		if (isAutoClose)
		{
			Close();
		}
	}

	private void OnClickCancel()
	{
		if (bCallback != null)
		{
			bCallback(obj: false);
		}
		Close();
	}
}
