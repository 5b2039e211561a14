/*
 * Lets the player choose how many of a stacked item to sell and reports that count back. The count
 * changes through hold-to-repeat up and down buttons, which run coroutines, or through the text
 * input, and the price label shows the item's sell price times the count. SetData must run before
 * any button or input handler, because they all read itemInfo and sItem. OK passes the count to
 * the stored callback unless the count is 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StackSellPopup : Popup
{
	UIController uiController = new UIController(true);
	
	Action<int> popupCallback;
	
	UILabel capableLabel;
	protected UILabel titleLabel;
	UILabel countLabel;
	UILabel priceLabel;
	
	[SerializeField]
	UIInput stackInput;
	[SerializeField]
	UILabel inputLabel;
	
	ItemInfo itemInfo = null;
	protected S_Item sItem = null;
	
	int _currentCount = 1;
	
	int backupCount {get; set;}
	/// <summary>
	/// The setter keeps backupCount at the last nonzero count: setting 5 and then 0 leaves
	/// backupCount at 5. OnUIInput restores that value after input it rejects.
	/// </summary>
	int currentCount
	{
		get {return _currentCount;}
		set
		{
			if(value == 0) {
				backupCount = _currentCount;
			}
			else {
				backupCount = value;
			}
			_currentCount = value;
		}
	}
	
	void Awake ()
	{
		uiController.LoadUI(gameObject, new string[]{"CapableLabel", "TitleLabel", "CountLabel", "PriceLabel"});
		capableLabel = uiController.GetUI<UILabel>("CapableLabel");
		titleLabel = uiController.GetUI<UILabel>("TitleLabel");
		countLabel = uiController.GetUI<UILabel>("CountLabel");
		priceLabel = uiController.GetUI<UILabel>("PriceLabel");
		stackInput.keyboardType = UIInput.KeyboardType.Default;
	}
	
	public void SetData(ItemInfo itemInfo, Action<int> _callBack)
	{
		currentCount = 1;
		backupCount = 1;
		this.itemInfo = itemInfo;
		sItem = GameData.Instance.GetItemType(itemInfo.Itemtype);
		
		capableLabel.text = string.Format(GameData.Instance.GetGameText("sell_amount"), itemInfo.StackNum.ToString());
		titleLabel.text = GameData.Instance.GetContentText(sItem.Name) + GameData.Instance.GetGameText("would_you_wanna_sell");
		SetLabelInfo(currentCount);
		popupCallback = _callBack;
	}
	
	/// <summary>
	/// Shared by both counting coroutines; OnRelease clears it, which ends whichever loop is
	/// running.
	/// </summary>
	bool bPress = false;
	IEnumerator CountUp ()
	{
		int maxCount = itemInfo.StackNum;
		// The first step happens at once on press; while held, further steps come after a delay
		// that starts at 0.5 s and shortens by 0.1 s per step to about 0.2 s. Counting stops at
		// StackNum.
		if(currentCount < maxCount) {
			SetLabelInfo(++currentCount);
		}
		
		float accumTime = 0;
		float delayTime = 0.5f;
		while (bPress) {
			if(currentCount >= maxCount) {
				yield break;
			}
			accumTime += Time.deltaTime;
			if(accumTime > delayTime) {
				accumTime = 0;
				if(delayTime > 0.2f) {
					delayTime -= 0.1f;
				}
				SetLabelInfo(++currentCount);
			}
			yield return null;
		}
	}
	
	IEnumerator CountDown ()
	{
		int maxCount = itemInfo.StackNum;
		// A blank input leaves the count at 0, so a press here moves it up to 1. The held loop
		// below can still lower it to 0, and then stops.
		if(currentCount > 1)
		{
			SetLabelInfo(--currentCount);
		} else if(currentCount == 0)
		{
			SetLabelInfo(++currentCount);
		}
		
		float accumTime = 0;
		float delayTime = 0.5f;
		while (bPress) {
			if(currentCount == 0) {
				yield break;
			}
			accumTime += Time.deltaTime;
			if(accumTime > delayTime) {
				accumTime = 0;
				if(delayTime > 0.2f) {
					delayTime -= 0.1f;
				}
				SetLabelInfo(--currentCount);
			}
			yield return null;
		}
	}
	/// <summary>
	/// The price uses the currentCount field, not the argument, so callers set the field first.
	/// </summary>
	private void SetLabelInfo(int count) 
	{
		stackInput.value = count.ToString();
		
		int sellPrice = sItem.SellPrice * currentCount;
		priceLabel.text = sellPrice.ToString();
	}
	
	public void OnPressCountUp()
	{
		bPress = true;
		StartCoroutine(CountUp());
	}
	
	public void OnPressCountDown()
	{
		bPress = true;
		StartCoroutine(CountDown());
	}
	
	public void OnRelease()
	{
		bPress = false;
	}
	
	private void OnClickOk() 
	{
		// 예외처리
		if(currentCount == 0) {
			PopupManager.GetInstance().AddOneButtonCommonSPopup(
				OneButtonCommonPopup.TITLE_TYPE.ICON,
				"Ico_alert",
				GameData.Instance.GetGameText("stacksell_warning"),
				GameData.Instance.GetGameText("popup_common_ok"),
				()=>{
				}
			);
			
			return;
		}
		
		if(popupCallback != null) {
			popupCallback(currentCount);
		}
		Close();
	}
	
	private void OnClickCancel()
	{
		Close();
	}
	
	public void OnUIInput()
	{
		// 숫자만 입력하는 기능이 없어서 수기로 입력하게 만듦.
		char[] inputArray = stackInput.value.ToCharArray();
		// The first non-digit character disables the input until the warning's OK button
		// re-enables it. The count is restored from backupCount and written back into the input.
		for(int i=0; i<stackInput.value.Length; ++i) {
			if(char.IsDigit(inputArray[i]) == false) {
				stackInput.enabled = false;
				PopupManager.GetInstance().AddOneButtonCommonSPopup(
					OneButtonCommonPopup.TITLE_TYPE.ICON,
					"Ico_alert",
					GameData.Instance.GetGameText("stacksell_warning"),
					GameData.Instance.GetGameText("popup_common_ok"),
					()=>{
						stackInput.enabled = true;
					}
				);
				currentCount = backupCount;
				SetLabelInfo(currentCount);
				break;
			}
		}
		
		// Empty input sets the count to 0 and blanks the price, so OK will warn.
		if(stackInput.value == string.Empty) {
			// 입력 전의 상태로 되돌림
			currentCount = 0;
			priceLabel.text = string.Empty;
			return;
		}
		
		// 0으로 셋팅 불가
		int vCount = 0;
		// A digit string too large for int fails to parse and becomes 1. Otherwise the value is
		// clamped to 1..StackNum: with StackNum 10, "25" gives 10 and "0" gives 1.
		if(int.TryParse(stackInput.value, out vCount) == false) {
			vCount = 1;
		}
		
		if(vCount == 0) {
			vCount = 1;
		} else if(vCount > itemInfo.StackNum) {
			vCount = itemInfo.StackNum;	// 최대치
		}
		currentCount = vCount;
		SetLabelInfo(currentCount);
	}
	
	public void OnInputSubmit()
	{
	}
	
	bool IsNumber(string val)
	{
		return true;
	}
}
