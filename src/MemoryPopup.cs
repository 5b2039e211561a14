/*
 * Hosts a girl's memory screen with event, achievement and gift tabs, switching which tab object
 * is active and keeping the tab badges in step. SetData loads the girl's data, creates the shared
 * NewBadge store, and hands the event and achievement tabs the CallBack method. Through CallBack
 * they report new and gift counts, which show or hide the badge sprites. Open subscribes to the
 * memory-change event and Close unsubscribes; each event re-runs Reflash on whichever tabs are
 * active.
 */
using UnityEngine;

public class MemoryPopup : Popup {

	enum FocusType { EventTab, AchieveTab, GiftTab, }

	/// <summary>
	/// Starts as EventTab, the enum's zero value, so the first OnClickEvent does nothing until
	/// another tab has been chosen.
	/// </summary>
	private FocusType type;

	[SerializeField] private GameObject eventTab;
	[SerializeField] private GameObject achieveTab;
	[SerializeField] private GameObject giftTab;
	[SerializeField] private MemoryTabButton eventButton;
	[SerializeField] private MemoryTabButton achieveButton;
	[SerializeField] private MemoryTabButton giftButton;
	[SerializeField] private EventTab  eventTabScript;
	[SerializeField] private AchieveTab achieveTabScript;
	[SerializeField] private GiftTab giftTabScript;
	private int girlId;
	private MyGirlInfo myGirlInfo;
	private S_GirlInfo sGirlInfo;

	private int eventNewCount;
	private int eventGiftCount;
	private int achieveNewCount;
	private int achieveGiftCount;

	[SerializeField] UISprite newSpriteEvent;
	[SerializeField] UISprite giftSpritEvent;
	[SerializeField] UISprite newSpriteAchieve;
	[SerializeField] UISprite giftSpriteAchieve;
	[SerializeField] UISprite newSpriteGift;
	[SerializeField] UISprite giftSpritGift;
	[SerializeField] GameObject touchRect;

	[SerializeField] private UILabel eventTabLabel;
	[SerializeField] private UILabel achieveTabLabel;

	public override void Open()
	{
		base.Open ();
		// Paired with the removal in Close, so Reflash runs on each memory change only while the
		// popup is open.
		GameEvent.onGirlMemoryChange += OnGirlMemoryChange;
		eventButton.gameObject.AddComponent<UIWidget>().depth = +5;
		giftButton.gameObject.AddComponent<UIWidget>().depth = +5;
		giftButton.SetFocus(false);
		giftTab.SetActive(false);

		eventTabLabel.text = GameData.Instance.GetGameText("memory_event_tab");
		achieveTabLabel.text = GameData.Instance.GetGameText("memory_achieve_tab");
	}

	public override void Close(bool byScript = true)
	{
		base.Close (byScript);
		GameEvent.onGirlMemoryChange -= OnGirlMemoryChange;
	}

	public void Start () {
	}

	public void OnClickCancel()
	{
		Close(true);
		giftTabScript.DestroyData();
	}

	private void OnGirlMemoryChange()
	{
		Reflash();
	}

	public void OnClickGet()
	{
		switch (type)
		{
		case FocusType.EventTab:{
			switch (eventTabScript.SelectCategory())
			{
			case EventTab.FocusType.GreetingTab:
				break;
			case EventTab.FocusType.DatingTab:
				break;
			case EventTab.FocusType.OccasionTab:
				break;
			}

			// Only the event tab claims rewards: a loading indicator is shown, then every reward
			// in the selected category is requested.
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK);
			eventTabScript.GetAllReward(eventTabScript.SelectCategory());

			// Claiming finishes the memory tutorial: the text tutorial is released, the step is
			// set to Memory, and its state is reset to 0.
			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.tutorialStep = EnumCompletion.EnumCompletion_Memory;
			
			GameData.Instance.tutorialState = 0;

			break;
			}
		case FocusType.AchieveTab:
			break;
		case FocusType.GiftTab:
			break;
		}
	}

	public void OnClickEvent()
	{
		if (type != FocusType.EventTab)
		{
			ResetButton();
    		type = FocusType.EventTab;
    		eventButton.SetFocus(true);
    		achieveButton.SetFocus(false);
    		giftButton.SetFocus(false);
    		eventTab.SetActive(true);
    		achieveTab.SetActive(false);
    		giftTab.SetActive(false);
			giftTabScript.CloseDesc();
			// Visible badges of the focused tab move to x = -56 and those of the other tab to x =
			// -34; hidden badges are not moved. OnClickAchieve swaps the two.
			if (newSpriteEvent.gameObject.activeSelf)
				newSpriteEvent.transform.localPosition = new Vector3(-56, 90, 0);
			if (giftSpritEvent.gameObject.activeSelf)
				giftSpritEvent.transform.localPosition = new Vector3(-56, 90, 0);
			if (newSpriteAchieve.gameObject.activeSelf)
				newSpriteAchieve.transform.localPosition = new Vector3(-34, 90, 0);
			if (giftSpriteAchieve.gameObject.activeSelf)
				giftSpriteAchieve.transform.localPosition = new Vector3(-34, 90, 0);
		}
	}

	public void OnClickGift()
	{
		if (type != FocusType.GiftTab)
		{
    		// Unlike the other tab handlers, this leaves badge positions and the gift description
    		// as they were.
    		type = FocusType.GiftTab;
    		eventButton.SetFocus(false);
    		giftButton.SetFocus(true);
    		achieveButton.SetFocus(false);
    		giftTab.SetActive(true);
    		eventTab.SetActive(false);
    		achieveTab.SetActive(false);
		}
	}

	public void OnClickAchieve()
	{
		if (type != FocusType.AchieveTab)
		{
    		type = FocusType.AchieveTab;
    		eventButton.SetFocus(false);
    		achieveButton.SetFocus(true);
    		eventTab.SetActive(false);
    		achieveTab.SetActive(true);
    		giftButton.SetFocus(false);
    		giftTab.SetActive(false);
			giftTabScript.CloseDesc();
			if (newSpriteEvent.gameObject.activeSelf)
				newSpriteEvent.transform.localPosition = new Vector3(-34, 90, 0);
			if (giftSpritEvent.gameObject.activeSelf)
				giftSpritEvent.transform.localPosition = new Vector3(-34, 90, 0);
			if (newSpriteAchieve.gameObject.activeSelf)
				newSpriteAchieve.transform.localPosition = new Vector3(-56, 90, 0);
			if (giftSpriteAchieve.gameObject.activeSelf)
				giftSpriteAchieve.transform.localPosition = new Vector3(-56, 90, 0);
		}
	}

	public void ResetButton()
	{
		type = FocusType.EventTab;
		eventButton.SetFocus(true);
		achieveButton.SetFocus(false);
		eventTab.SetActive(true);
		achieveTab.SetActive(false);
	}

	public void SetData(int _girlId)
	{
		girlId = _girlId;
		// The gift tab stays active while the tab scripts receive their data and is deactivated
		// afterwards, leaving the gift and achievement tabs hidden.
		giftTab.SetActive(true);

		// Replaces the shared badge store with one loaded from saved preferences for this girl.
		GameData.Instance.newBadge = new NewBadge(girlId);

		myGirlInfo = GameData.Instance.GetMyGirlInfo(girlId);
		sGirlInfo = GameData.Instance.GetSGirlInfo(girlId);

		eventTabScript.SetData(girlId, myGirlInfo, sGirlInfo, CallBack);
		achieveTabScript.SetData(girlId, sGirlInfo, CallBack);
		giftTabScript.SetData(girlId, myGirlInfo, sGirlInfo);

		giftButton.SetNewIcon(GameData.Instance.DoesGirlHaveNew(girlId));
		
		giftTab.SetActive(false);
		achieveTab.SetActive(false);
	}

	public void LoadImage()
	{
		eventTabScript.LoadImage();
	}

	/// <summary>
	/// Refreshes only the tabs whose objects are active; for the gift tab, only its button's new
	/// marker is updated.
	/// </summary>
	public void Reflash()
	{
		if (eventTab.activeSelf)
		{
			eventTabScript.Reflash();
		}
		if (achieveTab.activeSelf)
		{
			achieveTabScript.Reflash();
		}
		if (giftTab.activeSelf)
			giftButton.SetNewIcon(GameData.Instance.DoesGirlHaveNew(girlId));
	}

	/// <summary>
	/// Same depth shift as MappingPopup.SetDepth, except that only active child panels are found.
	/// </summary>
	public void SetDepth()
	{
		int rootWinIDDepth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] arrPanels = this.transform.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel panel in arrPanels)
		{
			panel.depth = panel.depth + rootWinIDDepth;
		}
		base.GetComponent<UIPanel>().depth = rootWinIDDepth;
	}

	/// <summary>
	/// A gift badge takes precedence over a new badge: a New count updates its sprite only while
	/// the gift count is zero. Example: with two gifts pending, a New value of 3 is stored but the
	/// new sprite stays as it was until the next New report. Reports for other categories are
	/// ignored.
	/// </summary>
	public void CallBack(CallBackClass value)
	{
		switch(value.categoryType)
		{
		case CallBackClass.CategoryType.EventTab:
			switch(value.valueType)
			{
			case CallBackClass.ValueType.New:
				eventNewCount = value.value;
				if (eventGiftCount == 0)
				{
					if (eventNewCount > 0)
						newSpriteEvent.gameObject.SetActive(true);
					else
						newSpriteEvent.gameObject.SetActive(false);
				}
				break;
			case CallBackClass.ValueType.Gift:
				eventGiftCount = value.value;
				if (eventGiftCount > 0)
					giftSpritEvent.gameObject.SetActive(true);
				else
					giftSpritEvent.gameObject.SetActive(false);
				break;
			}
			break;
		case CallBackClass.CategoryType.AchieveTab:
			switch(value.valueType)
			{
			case CallBackClass.ValueType.New:
				achieveNewCount = value.value;
				if (achieveGiftCount == 0)
				{
					if (achieveNewCount > 0)
						newSpriteAchieve.gameObject.SetActive(true);
					else
						newSpriteAchieve.gameObject.SetActive(false);
				}
				break;
			case CallBackClass.ValueType.Gift:
				achieveGiftCount = value.value;
				if (achieveGiftCount > 0)
					giftSpriteAchieve.gameObject.SetActive(true);
				else
					giftSpriteAchieve.gameObject.SetActive(false);
				break;
			}
			break;
		}
	}

	public void SetActiveTouchRect(bool isActive)
	{
		if (touchRect != null)
			touchRect.SetActive(isActive);
	}
}
