/*
 * Shows a confirmation popup for a price in one of several currencies and, on OK, checks the
 * player's balance before confirming through the caller's callback. SetPopup must run first: it
 * stores the cost type and amount, shows either the money panel or the core panel, and places the
 * currency icon and amount label. OnClickOk uses the stored cost to either confirm and close, or
 * open a follow-up popup that can lead to the store tab for that currency. OnClickCancel reports
 * false. While the popup exists, it refreshes the owned core count whenever user data changes.
 */
using UnityEngine;
using System;

public class MoneyUseConfirmPopup : Popup 
{
	public UILabel messageLabel;
	public UILabel moneyLabel;

	public UISprite coinSprite;
	public UISprite cashSprite;
	public UISprite pointSprite;

	[SerializeField] private UISprite coreSprite;
	[SerializeField] private GameObject moneyObject;
	[SerializeField] private GameObject coreObject;
	[SerializeField] private UILabel coreCostLabel;
	[SerializeField] private UILabel coreHaveLabel;

	/// <summary>
	/// Called with true on a confirmed purchase and false on cancel; each call site checks it for
	/// null first.
	/// </summary>
	private Action<bool> bCallback;
	/// <summary>
	/// Fired from the coin and core shortage prompts when the player declines the store; it is
	/// cleared after firing, so it runs at most once per registration.
	/// </summary>
	private Action notifyCallback;
	
	private EnumCost costType;
	private double costAmount;
	/// <summary>
	/// When set, OnDestroy resets ScriptManager.
	/// </summary>
	private bool isScript;

	/// <summary>
	/// Picks the first currency the cost has, checked in the order cash, coin, core, so a cost with
	/// both cash and coin is shown as cash. A cost with none of them is shown as cash with amount
	/// 0.
	/// </summary>
	public void SetPopup(string messageText, Cost cost, Action<bool> _bCallback, string currency = "")
	{
		if(cost.HasCash)
		{
			SetPopup(messageText, EnumCost.CASH, cost.Cash, _bCallback, currency);
		}
		else if(cost.HasCoin)
		{
			SetPopup(messageText, EnumCost.COIN, cost.Coin, _bCallback, currency);
		}
		else if(cost.HasCore)
		{
			SetPopup (messageText, EnumCost.CORE, cost.Core, _bCallback, currency);
		}
		else
		{
			SetPopup(messageText, EnumCost.CASH, 0, _bCallback, currency);
		}
	}
	
	/// <summary>
	/// realPricewithCurrency is displayed only for IAP; other types format costAmount instead.
	/// </summary>
	public void SetPopup(string messageText, EnumCost _costType, double _costAmount, Action<bool> _bCallback, string realPricewithCurrency = "", bool _isScript = false)
	{
		costType = _costType;
		costAmount = _costAmount;
		
		if(!string.IsNullOrEmpty(messageText))
		{
			messageLabel.gameObject.SetActive(true);
			messageLabel.text = messageText;
		}
		else
		{
			messageLabel.gameObject.SetActive(false);
		}
		
		bCallback = _bCallback;

		// All three icons are disabled first, so a reused popup shows only the icon of the current
		// case.
		coinSprite.enabled = false;
		cashSprite.enabled = false;
		pointSprite.enabled = false;

		switch(costType)
		{
		case EnumCost.COIN:
			coinSprite.enabled = true;
			moneyObject.SetActive (true);
			coreObject.SetActive (false);
			moneyLabel.text = costAmount.ToString("#,##0");
			// Centers the icon and amount as a pair. With icon width 40 and printed text width 60,
			// the icon goes to x = -50 and the label to -50 + 40 + 12 = 2. printedSize is read
			// only after the text is set.
			coinSprite.transform.localPosition = new Vector3((coinSprite.width + moneyLabel.printedSize.x) * -0.5f, coinSprite.transform.localPosition.y, coinSprite.transform.localPosition.z);
			moneyLabel.transform.localPosition = new Vector3(coinSprite.transform.localPosition.x + coinSprite.width + 12.0f, moneyLabel.transform.localPosition.y, moneyLabel.transform.localPosition.z);
			break;
			
		case EnumCost.CASH:
			cashSprite.enabled = true;
			moneyObject.SetActive (true);
			coreObject.SetActive (false);
			moneyLabel.text = costAmount.ToString("#,##0");
			cashSprite.transform.localPosition = new Vector3((cashSprite.width + moneyLabel.printedSize.x) * -0.5f, cashSprite.transform.localPosition.y, cashSprite.transform.localPosition.z);
			moneyLabel.transform.localPosition = new Vector3(cashSprite.transform.localPosition.x + cashSprite.width + 12.0f, moneyLabel.transform.localPosition.y, moneyLabel.transform.localPosition.z);
			break;

		case EnumCost.IAP:
			moneyObject.SetActive (true);
			coreObject.SetActive (false);
			moneyLabel.text = realPricewithCurrency;
			// IAP has no icon, so the label is shifted left by half of its own widget width.
			moneyLabel.transform.localPosition = new Vector3(moneyLabel.width * -0.5f, moneyLabel.transform.localPosition.y, moneyLabel.transform.localPosition.z);
			break;
			
		case EnumCost.SOCIALPOINT:
			moneyObject.SetActive (true);
			coreObject.SetActive (false);
			pointSprite.enabled = true;
			moneyLabel.text = costAmount.ToString("#,##0");
			pointSprite.transform.localPosition = new Vector3((pointSprite.width + moneyLabel.printedSize.x) * -0.5f, pointSprite.transform.localPosition.y, pointSprite.transform.localPosition.z);
			// Same centering as coin and cash, but with a 6-unit gap instead of 12.
			moneyLabel.transform.localPosition = new Vector3(pointSprite.transform.localPosition.x + pointSprite.width + 6.0f, moneyLabel.transform.localPosition.y, moneyLabel.transform.localPosition.z);
			break;

		case EnumCost.CORE:
			moneyObject.SetActive(false);
			coreObject.SetActive(true);
			coreHaveLabel.text = GameData.Instance.GetNumCore().ToString ();
			// The core panel reads "owned / cost" across two labels, and CenterAlign recenters
			// them once both texts are set.
			coreCostLabel.text = " / "+costAmount.ToString ();
			coreObject.GetComponent<CenterAlign>().ResetPosition();
			break;
		}

		isScript = _isScript;
	}
	
	public void SetNotifyCallback(Action _notifyCallback)
	{
		notifyCallback = _notifyCallback;
	}

	private void OnClickOk()
	{
		// Balances are compared at click time, not when the popup was set up.
		switch(costType)
		{
		case EnumCost.COIN:
			if(GameData.Instance.user.UserInfo.Coin < costAmount)
			{
				PopupManager.GetInstance().AddCommonPopup("", CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), new Action<bool> (delegate(bool goToStore) 
				{
					if(goToStore)
					{
						if(PopupManager.GetInstance().storePopup == null)
						{
							PopupManager.GetInstance().AddStorePopup((int) Define.STORETABTYPE.ITEM);
						}
						else
						{
							PopupManager.GetInstance().storePopup.SetTapFocus((int) Define.STORETABTYPE.ITEM);
						}
					}
					else
					{
						// Declining the coin store offer notifies the caller but leaves this popup
						// open.
						if(notifyCallback != null) notifyCallback();
						notifyCallback = null;
					}
				}));
			}
			else
			{
				if(bCallback != null) bCallback(true);
				Close();
			}
			break;
			
		case EnumCost.CASH:
			if(GameData.Instance.user.UserInfo.Cash < costAmount)
			{
				PopupManager.GetInstance().AddCommonPopup("", CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_cash"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), new Action<bool> (delegate(bool goToStore) 
				{
					if(goToStore)
					{
						if(PopupManager.GetInstance().storePopup == null)
						{
							PopupManager.GetInstance().AddStorePopup((int) Define.STORETABTYPE.CASH);
						}
						else
						{
							PopupManager.GetInstance().storePopup.SetTapFocus((int) Define.STORETABTYPE.CASH);
						}
					}
				}));
			}
			else
			{
				if(bCallback != null) bCallback(true);
				// The cash sound plays after the callback and before closing.
				UXAudio.OnCashDown();
				Close();
			}
			break;
			
		case EnumCost.SOCIALPOINT:
			if(GameData.Instance.user.UserInfo.SocialPoint < costAmount)
			{
				// A social point shortage only shows a one-button notice and offers no route to
				// the store.
				PopupManager.GetInstance().AddCommonPopup("", CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_point"), GameData.Instance.GetGameText("popup_common_ok"));
			}
			else
			{
				if(bCallback != null) bCallback(true);
				Close();
			}
			break;
			
		case EnumCost.IAP:
			// IAP skips any balance check and always confirms.
			if(bCallback != null) bCallback(true);
			UXAudio.OnCashUp();
			Close();
			break;

		case EnumCost.CORE:
			if(GameData.Instance.GetNumCore() < costAmount)
			{
				PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("disassemble_car_buy_text"), GameData.Instance.GetGameText("disassemble_car_buy_core"), GameData.Instance.GetGameText("popup_common_cancel"), new Action<bool> (delegate(bool goToStore) 
				{
					if(goToStore)
					{
						if(PopupManager.GetInstance().storePopup == null)
						{
							PopupManager.GetInstance().AddStorePopup((int) Define.STORETABTYPE.ENGINETUNING);
						}
						else
						{
							PopupManager.GetInstance().storePopup.SetTapFocus((int) Define.STORETABTYPE.ENGINETUNING);
						}
					}
					else
					{
						if(notifyCallback != null) notifyCallback();
						notifyCallback = null;
						// Unlike the coin case, declining the core store offer also closes this
						// popup.
						Close();
					}
				}));
			}
			else
			{
				if(bCallback != null) bCallback(true);
				Close();
			}
			break;
		}

		// Runs after every branch: if a store popup exists at this point, this popup is closed as
		// well.
		if(PopupManager.GetInstance().storePopup != null)
		{
			Close();
		}
	}

	private void OnClickCancel()
	{
		if(bCallback != null) bCallback(false);

		Popup popup = this;
		// When a different popup is set as the rollback target, PopupManager unwinds back to it
		// instead of closing only this one.
		if(targetPopupToRollback != null && targetPopupToRollback != popup)
		{
			PopupManager.GetInstance().RollbackToTargetPopup(this, targetPopupToRollback);
		}
		else
		{
			Close();
		}
	}

	void Awake()
	{
		// Subscribed here and removed in OnDestroy, so the handler stays registered only while
		// this object exists.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
	}

	void OnDestroy()
	{
		if(isScript && ScriptManager.Instance != null)
		{
			ScriptManager.Instance.Reset();
		}
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
	}


	void OnUserdataChange()
	{
		// The core panel is the only one that shows a live balance, so other cost types ignore
		// data changes.
		if(costType == EnumCost.CORE)
		{
			coreHaveLabel.text = GameData.Instance.GetNumCore().ToString ();
			coreObject.GetComponent<CenterAlign>().ResetPosition();
		}
	}
}
