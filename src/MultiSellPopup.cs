/*
 * Confirmation popup for selling several items: Awake looks up its labels by name, SetData fills
 * them and stores a callback, and OK reports true before closing while Cancel closes without
 * calling back.
 */
using System;
using UnityEngine;

public class MultiSellPopup : Popup
{
	private UILabel titleLabel;

	private UILabel descLabel;

	private UILabel priceLabel;

	private Action<bool> popupCallback;

	private UIController uiController = new UIController(true);

	private void Awake()
	{
		uiController.LoadUI(base.gameObject, new string[3]
		{
			"TitleLabel",
			"PriceLabel",
			"DescLabel"
		});
		titleLabel = uiController.GetUI<UILabel>("TitleLabel");
		priceLabel = uiController.GetUI<UILabel>("PriceLabel");
		descLabel = uiController.GetUI<UILabel>("DescLabel");
	}

	private void Start()
	{
	}

	public void SetData(int price, string title, string desc, Action<bool> _callBack)
	{
		titleLabel.text = title;
		// "N0" adds group separators and no decimals, e.g. 12345 shows as "12,345" under a culture
		// using commas.
		priceLabel.text = price.ToString("N0");
		descLabel.text = desc;
		popupCallback = _callBack;
	}

	private void OnClickOk()
	{
		if (popupCallback != null)
		{
			popupCallback(obj: true);
		}
		// Cancel never calls popupCallback, so callers only learn of a confirm.
		Close(true);
	}

	private void OnClickCancel()
	{
		Close(false);
	}

	private void Update()
	{
	}
}
