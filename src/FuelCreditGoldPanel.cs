using UnityEngine;

/// <summary>
/// Top bar of the main scene: the back button of the current screen, its title, the player's
/// level, experience, fuel (and the time to its next unit), credit and gold, the race setting
/// window and the option popup it opens.
/// </summary>
public class FuelCreditGoldPanel : MonoBehaviour
{
	public enum BUTTONTYPE
	{
		NONE,
		PREV,
	}

	/// <summary>
	/// What the bar shows beside the button: all money, a title text, nothing, or credit and gold
	/// without fuel.
	/// </summary>
	public enum BARTYPE
	{
		DEFAULT,
		TEXT,
		EMPTY,
		CREDIT_GOLD,
	}

	[SerializeField] private UIPanel panel;
	[SerializeField] private GameObject prevButton;
	[SerializeField] private UILabel prevButtonLabel;
	[SerializeField] private GameObject fuelObject;
	[SerializeField] private GameObject creditObject;
	[SerializeField] private GameObject goldObject;
	[SerializeField] private UILabel fuelLabel;
	[SerializeField] private UILabel creditLabel;
	[SerializeField] private UILabel goldLabel;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel expLabel;
	[SerializeField] private UILabel fuelTimeLabel;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private GameObject settingButton;
	[SerializeField] private GameObject optionButton;
	[SerializeField] private GameObject blockTouchObject;
	[SerializeField] private CarPerformanceLagerWindow settingWindow;

	private GameObject backTarget;
	private string backFunctionName;

	void OnEnable()
	{
		Refresh();
	}

	void Update()
	{
		// Fuel refills with time, and an answer may change the money without an event (a coupon's
		// reward), so the bar is read again every frame.
		Refresh();
		// Time to the next unit: each unit takes fuelFillTime, the last one ends at Fueltime.
		if (fuelTimeLabel != null && HasUser())
		{
			double left = GameData.Instance.user.UserInfo.Fueltime - Session.Instance.GetServerTime();
			double unit = GameData.Instance.GetVConstNumber("fuelFillTime", 0);
			int next = left > 0 && unit > 0 ? Mathf.CeilToInt((float)(left - unit * Mathf.Floor((float)(left / unit)))) : 0;
			fuelTimeLabel.text = left > 0 ? (next / 60) + ":" + (next % 60).ToString("00") : string.Empty;
		}
	}

	private bool HasUser()
	{
		return GameData.Instance != null && GameData.Instance.user != null && GameData.Instance.user.UserInfo != null;
	}

	/// <summary>
	/// Shows the player's current money.
	/// </summary>
	public void Refresh()
	{
		if (!HasUser())
			return;

		UserInfo userInfo = GameData.Instance.user.UserInfo;
		if (fuelLabel != null)
			fuelLabel.text = GameData.Instance.GetCurrentFuel() + "/" + userInfo.Fuelvalue;
		if (creditLabel != null)
			creditLabel.text = userInfo.Coin.ToString("N0");
		if (goldLabel != null)
			goldLabel.text = userInfo.Cash.ToString("N0");
		if (levelLabel != null)
			levelLabel.text = "Lv." + userInfo.Charlevel;
		// The experience toward the next level, whose entry follows the current one in the table.
		S_PlayerLevelTable levels = GameData.Instance.playerLevelTable;
		if (expLabel != null)
			expLabel.text = userInfo.Charexp + (userInfo.Charlevel < levels.LevelCount ? "/" + levels.GetLevel(userInfo.Charlevel).Exp : string.Empty);
	}

	/// <summary>
	/// The main screen's bar: money only, no back button.
	/// </summary>
	public void SetBarStyleDefault()
	{
		SetBarStyle(BUTTONTYPE.NONE, string.Empty, BARTYPE.DEFAULT, null, null);
	}

	/// <summary>
	/// A back button with the usual caption in front of the money.
	/// </summary>
	public void SetBarStylePrevButton(GameObject target, string functionName)
	{
		SetBarStyle(BUTTONTYPE.PREV, GameData.Instance.GetGameText("topbar_prev"), BARTYPE.DEFAULT, target, functionName);
	}

	/// <summary>
	/// The back button sends functionName to target when clicked; title is shown for BARTYPE.TEXT.
	/// </summary>
	public void SetBarStyle(BUTTONTYPE buttonType, string buttonText, BARTYPE barType, GameObject target, string functionName,
		bool showSettingButton = true, bool showOptionButton = true, string title = null)
	{
		backTarget = target;
		backFunctionName = functionName;

		if (prevButton != null)
			prevButton.SetActive(buttonType == BUTTONTYPE.PREV);
		if (prevButtonLabel != null)
			prevButtonLabel.text = buttonText;

		bool showFuel = barType == BARTYPE.DEFAULT;
		bool showMoney = barType == BARTYPE.DEFAULT || barType == BARTYPE.CREDIT_GOLD;
		if (fuelObject != null)
			fuelObject.SetActive(showFuel);
		if (creditObject != null)
			creditObject.SetActive(showMoney);
		if (goldObject != null)
			goldObject.SetActive(showMoney);
		if (titleLabel != null)
		{
			titleLabel.gameObject.SetActive(barType == BARTYPE.TEXT);
			titleLabel.text = title ?? string.Empty;
		}

		if (settingButton != null)
			settingButton.SetActive(showSettingButton);
		if (optionButton != null)
			optionButton.SetActive(showOptionButton);

		Refresh();
	}

	/// <summary>
	/// While blocked, a collider over the bar swallows every touch.
	/// </summary>
	public void SetBlockTouch(bool block)
	{
		if (blockTouchObject != null)
			blockTouchObject.SetActive(block);
	}

	public int GetDepth()
	{
		return panel != null ? panel.depth : 0;
	}

	public void SetDepth(int depth)
	{
		if (panel != null)
			panel.depth = depth;
	}

	private void OnClickPrev()
	{
		if (backTarget != null && !string.IsNullOrEmpty(backFunctionName))
			backTarget.SendMessage(backFunctionName, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Offers to fill the tank up for gold.
	/// </summary>
	public void OnFuelPlus()
	{
		int refillGold = GameData.Instance.GetRefillCost();
		// A full tank costs nothing and offers nothing.
		if (refillGold <= 0)
			return;

		PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("popup_0005_gold_charge_fuel_runout"), EnumCost.CASH, refillGold, (bRet) =>
		{
			if (bRet)
			{
				Session.Instance._.Send(MsgBuyFuelReq.CreateBuilder().Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
				{
					GameData.Instance.NetworkTimeout(false);
				});
			}
		});
	}

	private void OnClickOption()
	{
		PopupManager.GetInstance().AddOptionPopup();
	}

	/// <summary>
	/// The fuel gauge: with a fuel item (category 605) the fuel-use popup, then gold for what is
	/// still missing, as the race start offers; without one gold at once.
	/// </summary>
	private void OnClickFuel()
	{
		foreach (ItemInfo item in GameData.Instance.itemArray.Values)
		{
			S_Item sItem = GameData.Instance.GetItemType(item.Itemtype);
			if (sItem != null && sItem.Category == 605)
			{
				PopupManager.GetInstance().AddFuelUsePopup(OnFuelPlus);
				return;
			}
		}
		OnFuelPlus();
	}

	private void OnClickSetting()
	{
		if (settingWindow == null)
			return;

		settingWindow.gameObject.SetActive(true);
		settingWindow.Open();
	}

	/// <summary>
	/// Reopens the setting window on the tab, car and girl saved when it sent the player to pick a
	/// car.
	/// </summary>
	public void RestoreSettingWindow()
	{
		if (settingWindow == null)
			return;

		int tab = PlayerPrefs.GetInt("change_setting_tab_index", -1);
		int car = PlayerPrefs.GetInt("change_setting_car_id", -1);
		int girl = PlayerPrefs.GetInt("change_setting_girl_id", -1);

		settingWindow.gameObject.SetActive(true);
		settingWindow.RestoreWindow(tab, car, girl, null);
	}

	/// <summary>
	/// The back key closes the setting window first; true when it did.
	/// </summary>
	public bool OnClickBackRemovePopup()
	{
		if (settingWindow != null && settingWindow.gameObject.activeSelf)
		{
			settingWindow.Close(() => settingWindow.gameObject.SetActive(false));
			return true;
		}
		return false;
	}
}
