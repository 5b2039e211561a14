/*
 * Runs the item inventory sub-scene. It builds a grid of slot widgets sized from the user's slot
 * count, fills them with item widgets from GameData.Instance.itemArray (parts and decal items
 * excluded), sorts them, and tracks one selected item whose details drive the info window and the
 * use and sell buttons. SetData is the rebuild path: it runs on Enter and again each time the
 * user-data change event fires, so the results of sell, use and slot-expand requests appear
 * through it. User actions send request messages over Session and start a loading dialog with a
 * 10-second timeout, which OnUserdataChange ends. Enter must run before Exit, because Exit undoes
 * Enter's event subscription, script callback target and modal music state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serves as the callback for its own InvenItem and InvenSlot widgets, which receive this instance
/// through their SetData calls. Several interface methods have empty bodies, so only item clicks,
/// drag releases and slot clicks do anything here.
/// </summary>
public class SSInventory : SubScene, InvenItemCallback, InvenSlotCallback
{
	/// <summary>
	/// Stored as its int value under the INVENTORY_SORT_TYPE player preference and matched to sort
	/// button indices. Only CATEGORY and GAINTIME reorder the list; NONE and COUNT leave it as
	/// built.
	/// </summary>
	public enum SORTTYPE
	{
		NONE,
		CATEGORY,
		GAINTIME,
		COUNT
	}

	/// <summary>
	/// ONLYONE is the normal single-item mode. MULTI starts on the first press of the multi-sell
	/// button and shows check boxes on sellable items until the second press sells the checked
	/// ones.
	/// </summary>
	public enum SELLTYPE
	{
		ONLYONE,
		MULTI,
	}

	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UIButtonToggleGroup toggleGroup;
	[SerializeField] private UIPanel onDragPanel;

	[SerializeField] private GameObject itemObject;
	[SerializeField] private UITexture itemTexture;
	[SerializeField] private UILabel itemNameLabel;
	[SerializeField] private UILabel itemDescLabel;
	[SerializeField] private GameObject itemUseButton;
	[SerializeField] private GameObject itemSellButton;
	[SerializeField] private GameObject multiSellButton;
	[SerializeField] private UILabel sellInfoLabel;
	[SerializeField] private UISprite sellBackSprite;
	[SerializeField] private UILabel itemUseButtonLabel;
	[SerializeField] private UILabel itemSellButtonLabel;
	/// <summary>
	/// Reset to ONLYONE by every SetData call, so any rebuild leaves multi-sell mode.
	/// </summary>
	SELLTYPE sellType;

	/// <summary>
	/// Item widgets in display order. After sorting, index i is shown in slotList[i].
	/// </summary>
	private List<InvenItem> itemList = new List<InvenItem>();
	/// <summary>
	/// Slot widgets in grid order: one NORMAL slot per owned slot, plus a trailing ADD_SLOT while
	/// the user is below the slot maximum.
	/// </summary>
	private List<InvenSlot> slotList = new List<InvenSlot>();

	/// <summary>
	/// Overwritten from PlayerPrefs in Enter and saved again in Exit.
	/// </summary>
	private SORTTYPE sortType = SORTTYPE.CATEGORY;

	[SerializeField] UIButtonListGroup sortButtonListGroup;
	/// <summary>
	/// Item id of the current selection, or -1 for none. The use and sell handlers read it when
	/// they run, and SetData tries to reselect it after each rebuild.
	/// </summary>
	private long selectedItemID = -1;
	/// <summary>
	/// Holds the slot-expand confirmation popup so that popup's own callback can close it once the
	/// purchase request is sent.
	/// </summary>
	private Popup newPopup = null;


    public void OnPressItem(InvenItem item, bool isPressed)
	{
	}

	/// <summary>
	/// Selects the clicked item. In multi-sell mode it also counts checked items across the whole
	/// list: at least one check shows the confirm-sell text on the blue sprite, and none shows the
	/// selective-sell text on orange.
	/// </summary>
	public void OnClickItem(InvenItem item)
	{
		SetSlotSelect(item.GetItemInfo().Itemid);

		if(sellType == SELLTYPE.MULTI)
		{
            int nCount = 0;
            foreach(InvenItem listItem in itemList)
            {
                if (listItem.IsMultiSellCheckedSlot()) nCount++;
            }
            if (nCount > 0)
            {
                sellBackSprite.spriteName = "btn4_blue";
                sellInfoLabel.text = GameData.Instance.GetGameText("popup_itemsell_sellbtn");
            }
            else
            {
                sellBackSprite.spriteName = "btn5_orange";
                sellInfoLabel.text = GameData.Instance.GetGameText("selective_sell");
            }
            
			
		}
	}

	public void OnDoubleClickItem(InvenItem item)
	{
	}

	public void OnDragStartItem(InvenItem item)
	{
	}

	public void OnDragMoveItem(InvenItem item, Vector3 delta)
	{
	}

	/// <summary>
	/// Moves the dragged item into the target slot and empties the source slot, carrying the
	/// source's selected state across. A release outside any slot (null endSlot) leaves both slots
	/// unchanged.
	/// </summary>
	public void OnDragReleaseItem(InvenItem item, InvenSlot startSlot, InvenSlot endSlot)
	{
		if(endSlot != null)
		{
			endSlot.SetItem(item);
			endSlot.SetSelect(startSlot.GetSelected());

			startSlot.SetItem(null);
			startSlot.SetSelect(false);
		}
	}

	/// <summary>
	/// Offers to buy more item slots. The cash cost comes from the inventorySlotExpandCash constant
	/// and the shown step count from stepItemSlot, both read once before the popup opens.
	/// </summary>
	public void OnClickSlot(InvenSlot slot)
	{
		int cash = (int)GameData.Instance.GetVConst("inventorySlotExpandCash");
		int step = (int)GameData.Instance.GetVConst("stepItemSlot");

		string msg = string.Format(GameData.Instance.GetGameText("popup_slot_expand_text"), step.ToString());

		newPopup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(msg, EnumCost.CASH, cash,
			delegate(bool bRet)
		{
			if (bRet)
			{
				// Cash is checked when the player confirms, not when the popup opens. Too little
				// cash opens a second popup whose move button opens store popup 6, and the first
				// popup stays open.
				if (GameData.Instance.user.UserInfo.Cash < cash)
				{
					PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE,
						GameData.Instance.GetGameText("buy_cash"),
						GameData.Instance.GetGameText("popup_common_move"),
						GameData.Instance.GetGameText("popup_common_cancel"),
						delegate(bool b)
					{
						if (b)
						{
							PopupManager.GetInstance().AddStorePopup(6);
						}
					}
					);
				}
				else
				{
					// Closes the confirm popup through the field set from
					// AddMoneyUseConfirmPopup's return value, then sends the expand request with
					// slot type 0. When the user-data event next fires, OnUserdataChange ends the
					// loading dialog and rebuilds the grid; if that takes more than 10 seconds,
					// the timeout callback reports a network timeout.
					newPopup.Close(true);

					MsgExpandSlotReq.Builder reqMsg = MsgExpandSlotReq.CreateBuilder();
					reqMsg.SetSlotType(0);

					Session.Instance._.Send(reqMsg.Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
													() => {
														GameData.Instance.NetworkTimeout(false);
													});
				}
			}
		});
	}

	public void OnClickEquip(InvenSlot slot)
	{
	}

	public void OnClickUnequip(InvenSlot slot)
	{
	}

    public void OnClickChecker(InvenSlot slot)
    {
    }

	/// <summary>
	/// Sends the hardware back key through the same path as the on-screen back button.
	/// </summary>
	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	/// <summary>
	/// Prepares the scene in a fixed order. The shared top panel's back button is bound to
	/// OnClickBack by method name, the user-data handler is subscribed, and the stored sort type is
	/// loaded. Only then does SetData build slots and items, because SetData sorts by sortType.
	/// </summary>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.SHOWROOM);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");

		GameEvent.Instance.onUserdataChange += OnUserdataChange;

		// A first visit stores "1", which parses to SORTTYPE.CATEGORY. A non-numeric stored value
		// would make int.Parse throw on the next line.
		if (PlayerPrefs.HasKey("INVENTORY_SORT_TYPE") == false)
		{
			PlayerPrefs.SetString("INVENTORY_SORT_TYPE", "1");
		}
		
		sortType = (SORTTYPE)(int.Parse(PlayerPrefs.GetString("INVENTORY_SORT_TYPE")));

		sortButtonListGroup.OnButton((int)sortType);

		SetData();
		// The drag panel stays shown while this scene is open and is hidden again in Exit.
		onDragPanel.gameObject.SetActive (true);

		// Clicking the first item runs OnClickItem, so the first item in sorted order starts
		// selected; an empty list leaves nothing selected.
		if (itemList.Count > 0)
		{
			itemList[0].OnClick();
		}

		// BGM Effect
		GameObject singletoneAudioGO = GameObject.Find("InstanceOf_SingletonAudio");
		// Puts the background music into its modal state when the shared audio object and its
		// BGMMain child both exist. Exit reverses this with EnterModal(false).
		if(null != singletoneAudioGO)
		{
			BGMMain bgmMain = singletoneAudioGO.GetComponentInChildren<BGMMain>();
			if(null != bgmMain)
				bgmMain.EnterModal(true);
		}



		// Shows the inventory tutorial text only when that tutorial is not yet marked done and the
		// current tutorial step is this one. Update ends it on the next touch or click.
		if (GameData.Instance.IsTutorialType(EnumCompletion.TUTORIAL_INVENTORYUSEMENU) == false &&
			GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_INVENTORYUSEMENU)
		{
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_UseInventory_Title_3"),
														GameData.Instance.GetContentText("Tutorial_UseInventory_Context_3"),
														GameData.Instance.GetContentText("Tutorial_UseInventory_Action_3"),
														new Vector3(0, 0, 0));
			TextTutorialManager.GetInstance().PlayTutorial(1);
		}

		// Makes this object the receiver for script callbacks, which is how SCRIPTMANAGER_CALLBACK
		// gets the GIFT_END signal queued in iGiftInInventory. Exit sets it back to null.
		ScriptManager.Instance.callbackTarget = gameObject;
		
		yield return null;
	}

    /// <summary>
    /// Switches announcements to the SHOP filter once the transition finishes; Exit restores the
    /// FIELD filter.
    /// </summary>
    public override IEnumerator OnFinishSceneTransition()
    {
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.SHOP);
		
		yield return null;
    }

	/// <summary>
	/// Rebuilds the grid from current user data. It clears leftover drag widgets and leaves
	/// multi-sell mode, rebuilds slots only when their count must change, always recreates the item
	/// widgets, then sorts and restores the selection.
	/// </summary>
	void SetData()
	{
		DestoryOnDragItem();
		
		int itemSlotNum = GameData.Instance.user.UserInfo.ItemSlotNum;
		int itemSlotMax = (int)GameData.Instance.GetVConst("inventorySlotMax");
		// Counts the extra ADD_SLOT. For example, 30 owned slots under a maximum of 50 render 31
		// slots, while 50 of 50 render 50.
		int renderSlotNum = itemSlotNum < itemSlotMax ? itemSlotNum + 1 : itemSlotNum;

		sellType = SELLTYPE.ONLYONE;
		sellInfoLabel.text = GameData.Instance.GetGameText("selective_sell");
		sellBackSprite.spriteName = "btn5_orange_dark";
		foreach(InvenItem item in itemList)
		{
			item.ShowChecker(false);
		}

		if(slotList.Count != renderSlotNum)
		{
			// 아이템 블록시킨 뒤 다시 리스트를 다 보여줄 때...
			SetSlotSelect(-1);

			// The SetSlotSelect(-1) just above also sets selectedItemID to -1. After a slot-count
			// change, the lookup below therefore finds no item and nothing stays selected.
			SetSlot();
			SetItem();
		}
		else
		{
			// When the slot count is unchanged, the slot widgets are kept and only the items are
			// recreated and reassigned.
			SetItem();
		}

		// Sorting reassigns items to slots in the new order. It must run after SetItem, which
		// places items in itemArray order.
		SetSortType (sortType);

		// 이전에 선택한 아이템을 유지 : selectedItemID, -1은 이전꺼 유지 X
		if (GameData.Instance.GetItemInfo(selectedItemID) != null)
		{
			SetSlotSelect(selectedItemID);
		}
		else
		{
			// An item that was sold or used up no longer resolves, so the selection is cleared and
			// the info window emptied.
			SetSlotSelect(-1);
		}
	}

	/// <summary>
	/// Handler for the user-data change event subscribed in Enter. It ends any loading dialog
	/// started by a request from this screen and rebuilds the view from the new data.
	/// </summary>
	void OnUserdataChange()
	{
		LoadingDialog.Instance.EndLoad();

		SetData();
	}

	/// <summary>
	/// Ends the inventory tutorial on the first touch or left-click after it appears, setting the
	/// step to Complete_Modify and the state to 0. It checks the same two conditions as Enter, so
	/// it does not fire outside that tutorial step.
	/// </summary>
	void Update()
	{
		if (Input.touchCount > 0 ||
			Input.GetMouseButtonDown(0))
		{
			if (GameData.Instance.IsTutorialType(EnumCompletion.TUTORIAL_INVENTORYUSEMENU) == false &&
				GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_INVENTORYUSEMENU)
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();
				GameData.Instance.tutorialStep = EnumCompletion.Complete_Modify;
				GameData.Instance.tutorialState = 0;
			}
		}
	}

	/// <summary>
	/// Fills the detail panel for one item, or clears it when given null. With null, all three
	/// action buttons are disabled.
	/// </summary>
	void SetItemInfoWindow(ItemInfo itemInfo)
	{
		if(itemInfo == null)
		{
			itemObject.SetActive (false);
			itemNameLabel.text = string.Empty;
			itemDescLabel.text = string.Empty;
			itemUseButtonLabel.text = GameData.Instance.GetGameText("item_usebutton_use");
			itemSellButtonLabel.text = "0";

			CommonFunction.SetButtonEnabled(multiSellButton, false);
			CommonFunction.SetButtonEnabled(itemUseButton, false);
			CommonFunction.SetButtonEnabled(itemSellButton, false);
		}
		else
		{
			S_Item sitemInfo = GameData.Instance.GetItemType(itemInfo.Itemtype);

			itemObject.SetActive (true);
			itemTexture.mainTexture = GameData.Instance.GetItemTexture (itemInfo);
			itemNameLabel.text = GameData.Instance.GetContentText(sitemInfo.Name);
			itemDescLabel.text = GameData.Instance.GetContentText(sitemInfo.Description);

			// Girl upgrade gift items and girl expansion items get an extra notice line appended
			// to the description.
			if (sitemInfo.Category == (int)S_Item.Types.ITEM_CATEGORY.IC_GIFT_GIRL_UPGRADE ||
				sitemInfo.Category == (int)S_Item.Types.ITEM_CATEGORY.IC_GIRL_ITEM_EXPANSION )
			{
				itemDescLabel.text += "\n" + GameData.Instance.GetGameText("only_for_expansion_girl");
			}


			string itemButtonLabelText = string.Empty;
			// Picks the use button's caption from the item category. The captions line up with
			// where OnClickUseItem sends each category, for example the garage for parts and
			// painting items and the race for battle entry tickets.
			switch ((S_Item.Types.ITEM_CATEGORY)sitemInfo.Category)
			{
				// 여자 드레스아이템, 이벤트용 희귀 드레스 아이템, 이벤트용 레어 드레스 아이템
			case S_Item.Types.ITEM_CATEGORY.IC_GIRL_ITEM:
			case S_Item.Types.ITEM_CATEGORY.IC_GIRL_ITEM_EVENT:
				itemUseButtonLabel.text = GameData.Instance.GetGameText("item_usebutton_date");
				break;
			// 사용 아이템, 친밀도 증가 아이템
			case S_Item.Types.ITEM_CATEGORY.IC_USE_ITEM:
			case S_Item.Types.ITEM_CATEGORY.IC_GIFT_NORMAL:
				itemUseButtonLabel.text = GameData.Instance.GetGameText("item_usebutton_use");
				break;
			// 레이스 입장권
			case S_Item.Types.ITEM_CATEGORY.IC_BATTLE_ENTER:
				itemUseButtonLabel.text = GameData.Instance.GetGameText("item_usebutton_race");
				break;
			// 부품, 파츠 도배 아이템, 차 도배 아이템
			case S_Item.Types.ITEM_CATEGORY.IC_PARTS:
			case S_Item.Types.ITEM_CATEGORY.IC_PARTS_PERMANENT:
			case S_Item.Types.ITEM_CATEGORY.IC_CAR_PERMANENT:
			case S_Item.Types.ITEM_CATEGORY.IC_PAINTING_AREA_EXTEND:
			case S_Item.Types.ITEM_CATEGORY.IC_PAINTING_PART_EXTEND:
			case S_Item.Types.ITEM_CATEGORY.IC_DECAL_AREA_EXTEND:
				itemUseButtonLabel.text = GameData.Instance.GetGameText("item_usebutton_garage");
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_GIFT_GIRL_UPGRADE:
				itemUseButtonLabel.text = GameData.Instance.GetGameText("ShopListWindow_TextLabel");
				break;
			default:
				itemUseButtonLabel.text = GameData.Instance.GetGameText("item_usebutton_use");
				break;
			}

			// An item counts as sellable only when it has a sell price above zero; otherwise the
			// sell caption shows 0.
			bool isSellable = (sitemInfo.HasSellPrice) && (sitemInfo.SellPrice > 0);
			itemSellButtonLabel.text = isSellable ? sitemInfo.SellPrice.ToString() : "0";

			// The single sell button stays disabled in multi-sell mode. The multi-sell button
			// needs at least two items in the list, so a single item leaves it disabled.
			CommonFunction.SetButtonEnabled(itemSellButton, (sellType != SELLTYPE.MULTI) && isSellable);
			CommonFunction.SetButtonEnabled(multiSellButton, itemList.Count > 1 ? true : false);

            CommonFunction.SetButtonEnabled(itemUseButton, sitemInfo.Category < 690);
        }
	}

	/// <summary>
	/// Returns the first item widget whose id matches, or null when none does. The search is linear
	/// in the item count.
	/// </summary>
	InvenItem GetItem(long itemID)
	{
		InvenItem findItem = null;
		foreach(InvenItem item in itemList)
		{
			if(item.GetItemInfo().Itemid == itemID)
			{
				findItem = item;
				break;
			}
		}

		return findItem;
	}

	/// <summary>
	/// Plays the back sound and returns to the previous scene with a black fade; Exit does the
	/// cleanup.
	/// </summary>
	void OnClickBack()
	{
		UXAudio.OnBack();

		MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	/// <summary>
	/// Undoes Enter. It saves the sort type, releases the modal music state, unsubscribes from
	/// user-data changes, restores the FIELD announce filter and destroys all slot, item and drag
	/// widgets, then clears the script callback target.
	/// </summary>
	public override void Exit()
	{
		GameData.Instance.SaveSortType ("INVENTORY_SORT_TYPE", (int)sortType);

		// BGM Effect
		GameObject singletoneAudioGO = GameObject.Find("InstanceOf_SingletonAudio");
		if(null != singletoneAudioGO)
		{
			BGMMain bgmMain = singletoneAudioGO.GetComponentInChildren<BGMMain>();
			if(null != bgmMain)
				bgmMain.EnterModal(false);
		}

		// Must stay paired with the subscription in Enter. Without it, a later event would run
		// SetData on this scene after its widgets are destroyed.
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;

		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.FIELD);

		DestroySlot();
		DestroyItem();
		DestoryOnDragItem();

		onDragPanel.gameObject.SetActive (false);

        ScriptManager.Instance.callbackTarget = null;
    }

	/// <summary>
	/// Destroys every slot object and empties the list. Unity removes the objects at the end of the
	/// frame, but the list is empty at once, so later code in the same frame sees no slots.
	/// </summary>
	void DestroySlot()
	{
		foreach(InvenSlot slot in slotList)
		{
			GameObject.Destroy(slot.gameObject);
		}
	
		slotList.Clear();
	}

	/// <summary>
	/// Same pattern for item widgets. SetItem calls it first, so item widgets do not pile up across
	/// rebuilds.
	/// </summary>
	void DestroyItem()
	{
		foreach(InvenItem item in itemList)
		{
			GameObject.Destroy(item.gameObject);
		}

		itemList.Clear();
	}

	// 아이템 드래그 도중 아이템이 바뀌었을 때 제거
	void DestoryOnDragItem()
	{
		// Looping by index while destroying children works because Unity's Destroy is deferred to
		// the end of the frame, so childCount does not shrink during the loop.
		for(int i = 0; i < onDragPanel.transform.childCount; ++i)
		{
			GameObject.Destroy(onDragPanel.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Lays slots out five per row, 153 units apart horizontally and 145 vertically, starting at
	/// (-310, 210). Slot 7, for example, lands in column 2, row 1, at (-4, 65).
	/// </summary>
	void RearrangeSlotPosition()
	{
		for(int i = 0, max = slotList.Count; i < max; ++i)
		{
			int col = i % 5;
			int row = i / 5;
			slotList[i].gameObject.transform.localPosition = new Vector3((float)col * 153f - 310f, (float)row * -145f + 210f, 1f);
		}
		// Resets the scroll view so its content bounds follow the new layout.
		scrollView.ResetPosition();
	}

	/// <summary>
	/// Recreates every slot from the InvenSlot prefab, parented under the scroll view at unit scale
	/// and 128x128 size. It then appends one ADD_SLOT while the user is below inventorySlotMax, so
	/// the slot count matches renderSlotNum in SetData.
	/// </summary>
	void SetSlot()
	{
		DestroySlot();

		int itemSlotNum = GameData.Instance.user.UserInfo.ItemSlotNum;
		int itemSlotMax = (int)GameData.Instance.GetVConst("inventorySlotMax");
		for(int i = 0; i < itemSlotNum; ++i)
		{
			GameObject temp = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenSlot")) as GameObject;
			temp.transform.parent = scrollView.transform;
			temp.transform.localScale = Vector3.one;
			InvenSlot invenSlot = temp.GetComponent<InvenSlot>();
			invenSlot.SetSize(128, 128);
			invenSlot.SetData(this, InvenSlot.TYPE.NORMAL);
			slotList.Add(invenSlot);
		}

		if (itemSlotNum < itemSlotMax)
		{
			GameObject temp = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenSlot")) as GameObject;
			temp.transform.parent = scrollView.transform;
			temp.transform.localScale = Vector3.one;
			InvenSlot invenSlot = temp.GetComponent<InvenSlot>();
			invenSlot.SetSize(128, 128);
			invenSlot.SetData(this, InvenSlot.TYPE.ADD_SLOT);
			slotList.Add(invenSlot);
		}
		RearrangeSlotPosition();
	}

	/// <summary>
	/// Creates one item widget per owned item in itemArray, skipping parts and decal items and
	/// stopping after ItemSlotNum widgets, so items past the slot count are not shown. Each widget
	/// gets this scene as its callback and has dragging turned off.
	/// </summary>
	void SetItem()
	{
		DestroyItem();

		int itemSlotNum = GameData.Instance.user.UserInfo.ItemSlotNum;
		int nValidItemCount = 0;
		foreach(KeyValuePair<int, ItemInfo> item in GameData.Instance.itemArray)
		{
			ItemInfo itemInfo = item.Value;

			if(!GameData.Instance.GetIsPartsItem(itemInfo) && !GameData.Instance.GetIsDecalItem(itemInfo) && nValidItemCount < itemSlotNum)
			{
				GameObject temp = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenItem")) as GameObject;
				InvenItem invenItem = temp.GetComponent<InvenItem>();
				invenItem.SetData(this, itemInfo, false);
				invenItem.SetSize(128, 128, 4);
				invenItem.SetDragEnable(false);
				itemList.Add(invenItem);
				nValidItemCount++;
			}
		}

		// Places items into slots by index. The trailing ADD_SLOT does not get an item, because at
		// most ItemSlotNum items are created.
		int len = Mathf.Min(itemList.Count, slotList.Count);
		for(int i = 0; i < len; ++i)
		{
			slotList[i].SetItem(itemList[i]);
		}
	}

	/// <summary>
	/// Applies a sort type from any source: the stored preference, a toggle button or a rebuild. It
	/// records the type, highlights its button, reorders itemList and reassigns slot contents by
	/// index, then reselects selectedItemID so the highlight follows the moved item.
	/// </summary>
	void SetSortType(SORTTYPE _sortType)
	{
		sortType = _sortType;
		sortButtonListGroup.OnButton((int)_sortType);

		SortItemList(sortType, itemList);

		int len = Mathf.Min(itemList.Count, slotList.Count);
		for(int i = 0; i < len; ++i)
		{
			slotList [i].SetItem(itemList [i]);
		}

		scrollView.ResetPosition();

		SetSlotSelect(selectedItemID);
	}

	/// <summary>
	/// Sorts the list in place. For NONE or COUNT no case matches and the order is kept, but the
	/// toggle group still switches to that index.
	/// </summary>
	void SortItemList(SORTTYPE sortType, List<InvenItem> list)
	{
		int result = 0;

		switch(sortType)
		{
		case SORTTYPE.CATEGORY:
			list.Sort(delegate(InvenItem a, InvenItem b)

			{
				ItemInfo a_item = a.GetItemInfo();
				S_Item a_data = GameData.Instance.GetItemType(a_item.Itemtype);

				ItemInfo b_item = b.GetItemInfo();
				S_Item b_data = GameData.Instance.GetItemType(b_item.Itemtype);

				// Higher category values come first; within a category, higher item ids come
				// first. For example, categories 5, 3, 5 with ids 10, 11, 12 end up as (5,12),
				// (5,10), (3,11).
				result = b_data.Category.CompareTo(a_data.Category);
				if(result == 0)
				{
					result = b_item.Itemid.CompareTo(a_item.Itemid);
				}
				return result;
			});
			break;
		case SORTTYPE.GAINTIME:
			list.Sort(delegate(InvenItem a, InvenItem b)

			{
				ItemInfo a_item = a.GetItemInfo();
				S_Item a_data = GameData.Instance.GetItemType(a_item.Itemtype);

				ItemInfo b_item = b.GetItemInfo();
				S_Item b_data = GameData.Instance.GetItemType(b_item.Itemtype);

				// Reverses the priority: higher item ids come first, and category only breaks ties
				// between equal ids.
				result = b_item.Itemid.CompareTo(a_item.Itemid);
				if(result == 0)
				{
					result = b_data.Category.CompareTo(a_data.Category);
				}
				return result;
			});
			break;
		}

		toggleGroup.SetToggleOn((int)sortType);
	}

	/// <summary>
	/// Marks the slot holding itemID as selected and every other filled slot as unselected, updates
	/// the detail panel, and scrolls that slot into view. An id that no slot holds, such as -1,
	/// clears the panel and leaves all filled slots unselected; empty slots are not touched.
	/// </summary>
	void SetSlotSelect(long itemID)
	{
		// 이전에 선택했던 아이템을 다시 선택하애 한다면 그 아이템 ID를 알 수 있도록 selectedItemId를 세팅
		selectedItemID = itemID;

		InvenSlot findSlot = null;

		// find slot by item id
		foreach (var item in slotList)
		{
			InvenItem slotItem = item.GetCurrentItem();
			if (slotItem != null)
			{
                if (slotItem.GetItemInfo().Itemid == itemID)
                {
                    item.SetSelect(true);
                    findSlot = item;
                }
                else
                {
                    item.SetSelect(false);
                }
			}
		}

		if(findSlot != null)
		{
			InvenItem item = findSlot.GetCurrentItem();
			if(item != null)
			{
				SetItemInfoWindow(item.GetItemInfo());
			}
			else
			{
				SetItemInfoWindow(null);
			}

			// Scrolling is deferred to a coroutine, which waits one frame before measuring the
			// slot.
			StartCoroutine(SetSlotSelectCoroutine(findSlot));
		}
		else
		{
			SetItemInfoWindow(null);
		}
	}

	/// <summary>
	/// After one frame, measures the slot's widget bounds, shifts them by the slot's local position
	/// into the scroll view's space, and asks the panel for the offset that would bring them inside
	/// its clip area.
	/// </summary>
	IEnumerator SetSlotSelectCoroutine(InvenSlot slot)
	{
		yield return null;

		if (slot != null && slot.gameObject.activeSelf)
		{
			// make slot set within view
			UIPanel panel = scrollView.GetComponent<UIPanel>();

			Bounds bound = NGUIMath.CalculateRelativeWidgetBounds (slot.transform, slot.transform);
			bound.center = new Vector3 (bound.center.x + slot.transform.localPosition.x, bound.center.y + slot.transform.localPosition.y, bound.center.z);
			
			Vector3 constraint = panel.CalculateConstrainOffset (bound.min, bound.max);
			
			// An offset below 0.001 counts as already visible. Otherwise SpringPanel animates the
			// scroll view by that offset at strength 13.
			if (constraint.magnitude > 0.001f)
			{
				SpringPanel.Begin(scrollView.gameObject, scrollView.transform.localPosition + constraint, 13f);
			}
		}
	}

	/// <summary>
	/// Called by the sort buttons. The button's ButtonElement index is used directly as the
	/// SORTTYPE value, so the button order must match the enum order.
	/// </summary>
	void OnSortToggle(GameObject buttonElem)
	{
		UXAudio.OnCheckBox();

		SORTTYPE tempSortType = (SORTTYPE)(buttonElem.GetComponent<ButtonElement>().index);
		SetSortType(tempSortType);
	}

	/// <summary>
	/// Two-press toggle. The first press enters multi-sell mode, clears earlier checks and shows
	/// check boxes only on items with a positive sell price. The second press hands the checked
	/// items to MultipleSell and returns to single mode.
	/// </summary>
	void OnClickMultiSell()
	{
		UXAudio.OnTouchSelect();

		if (sellType == SELLTYPE.ONLYONE)
		{
			sellType = SELLTYPE.MULTI;
			sellInfoLabel.text = GameData.Instance.GetGameText("selective_sell");
			sellBackSprite.spriteName = "btn5_orange";

			foreach(InvenItem item in itemList)
			{
				ItemInfo itemInfo = item.GetItemInfo();
				S_Item sdata = GameData.Instance.GetItemType(itemInfo.Itemtype);

				// Every item is unchecked, including unsellable ones whose checker stays hidden.
				item.SetCheck(false);

				if (sdata.HasSellPrice == true &&
					sdata.SellPrice > 0)
				{
					item.ShowChecker(true);
				}
			}

			CommonFunction.SetButtonEnabled(itemSellButton, false);
		}
		else if(sellType == SELLTYPE.MULTI)
		{
			// MultipleSell must run before sellType goes back to ONLYONE, because it returns
			// immediately in ONLYONE mode.
			MultipleSell();
			sellType = SELLTYPE.ONLYONE;
			sellBackSprite.spriteName = "btn5_orange_dark";
            sellInfoLabel.text = GameData.Instance.GetGameText("selective_sell");

            foreach (InvenItem item in itemList)
			{
				item.ShowChecker(false);
			}

			// Restores the single sell button for whichever item is still selected; with no item
			// selected it stays disabled.
			ItemInfo itemInfo = GameData.Instance.GetItemInfo(selectedItemID);

			if(itemInfo != null)
			{
				S_Item sitemInfo = GameData.Instance.GetItemType(itemInfo.Itemtype);
				bool isSellable = (sitemInfo.HasSellPrice == true) && (sitemInfo.SellPrice > 0);

				CommonFunction.SetButtonEnabled(itemSellButton, isSellable);
			}
			else
			{
				CommonFunction.SetButtonEnabled(itemSellButton, false);
			}
		}
	}

	/// <summary>
	/// Builds one sell request for all checked items and shows their total in a confirmation popup.
	/// Nothing is sent until the player confirms, and no popup appears when no item is checked.
	/// </summary>
	void MultipleSell()
	{
		if(itemList.Count == 0 || sellType == SELLTYPE.ONLYONE)
			return;

		MsgSellPartsReq.Builder msg = MsgSellPartsReq.CreateBuilder();
		
		int totalSellPrice = 0;

		foreach (InvenItem item in itemList)
		{
			if(item.IsMultiSellCheckedSlot())
			{
				ItemInfo itemInfo = item.GetItemInfo();		
				S_Item sitemInfo = GameData.Instance.GetItemType(itemInfo.Itemtype);
				// The total counts whole stacks. A checked item priced 100 with a stack of 3 adds
				// 300; an item with no stack number adds its price once.
				int count = itemInfo.HasStackNum ? itemInfo.StackNum : 1;

				totalSellPrice += sitemInfo.SellPrice * count;
				msg.AddItemid(itemInfo.Itemid);
			}
		}

		if(msg.ItemidCount > 0)
		{
			PopupManager.GetInstance().AddMultiSellPopup(totalSellPrice,
				GameData.Instance.GetGameText("multisell_popup_title"),
				GameData.Instance.GetGameText("multisell_popup_desc"),
				delegate(bool ok)
			{
				if(ok)
				{
					// With several ids, the request carries only the ids. With exactly one id, it
					// also carries that item's full stack count, looked up again at confirm time.
					if(msg.ItemidCount > 1)
					{
						Session.Instance._.Send(msg.Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
														() => {
															GameData.Instance.NetworkTimeout(false);
														});
					}
					else
					{
						ItemInfo info = GameData.Instance.GetItemInfo(msg.GetItemid(0));
						Session.Instance._.Send(msg.AddItemcnt(info.HasStackNum ? info.StackNum : 1).Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
														() => {
															GameData.Instance.NetworkTimeout(false);
														});
					}
				}
			}
			);			
		}
	}

	/// <summary>
	/// Sells the item in selectedItemID. The confirm callbacks read that field again when they run,
	/// so they sell whatever is selected at that moment.
	/// </summary>
	void OnClickSell()
	{
		UXAudio.OnTouchSelect();
		ItemInfo info = GameData.Instance.GetItemInfo(selectedItemID);
		if(info != null)
		{
			// Items with StackNum at most 1 get a yes/no popup showing the name in yellow, plus a
			// connector text chosen by CommonFunction.HasLastCharacter on the name. The request
			// carries only the item id.
			if(info.StackNum <= 1)
			{
				S_Item item = GameData.Instance.GetItemType(info.Itemtype);

				string itemname = CommonFunction.MakeNGUIColorString(GameData.Instance.GetContentText(item.Name), Color.yellow);
				string conector = GameData.Instance.GetGameText(CommonFunction.HasLastCharacter(GameData.Instance.GetContentText(item.Name)) ? "internal_text_1" : "internal_text_2");
				string message = string.Format(GameData.Instance.GetGameText("popup_itemsell_text"), itemname, conector + " ");
				PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.NONE, message,
					GameData.Instance.GetGameText("popup_itemsell_sellbtn"),
					GameData.Instance.GetGameText("popup_common_cancel"),
					delegate(bool bRet)
				{
					if (bRet)
					{
						MsgSellPartsReq.Builder msg = MsgSellPartsReq.CreateBuilder();
						msg.AddItemid(selectedItemID);

						Session.Instance._.Send(msg.Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
															() => {
																GameData.Instance.NetworkTimeout(false);
															});
					}
				}
				);
			}
			else if(info.StackNum > 1)
			{
				// Stacked items open a count picker, and the chosen count is sent together with
				// the id.
				PopupManager.GetInstance().AddStackSellPopup(info, delegate(int count)
					{
						MsgSellPartsReq.Builder msg = MsgSellPartsReq.CreateBuilder();
						msg.AddItemid(selectedItemID);
						msg.AddItemcnt(count);

						Session.Instance._.Send(msg.Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
														() => {
															GameData.Instance.NetworkTimeout(false);
														});
					}
				);
			}
		}
	}

	/// <summary>
	/// Acts on the selected item by category. Some categories move to another scene, some run a
	/// helper with its own checks, and the rest, including the default, send a use request
	/// directly.
	/// </summary>
	void OnClickUseItem()
	{
		UXAudio.OnGo();

		ItemInfo info = GameData.Instance.GetItemInfo(selectedItemID);
		
		if(info != null)
		{
			S_Item sitemInfo = GameData.Instance.GetItemType(info.Itemtype);

			switch ((S_Item.Types.ITEM_CATEGORY)sitemInfo.Category)
			{
			case S_Item.Types.ITEM_CATEGORY.IC_GIRL_ITEM:
				MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.GIRLMAIN);
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_GIRL_ITEM_EVENT:
				UseDateTicket(info);
				break;
				// 친밀도 증가 아이템
			case S_Item.Types.ITEM_CATEGORY.IC_GIFT_NORMAL:
				{
					MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
					msg.SetItem(ItemInfo.CreateBuilder().SetItemid(info.Itemid));
					
					Session.Instance._.Send(msg.Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
					                                 () => {
						GameData.Instance.NetworkTimeout(false);
					});
				}
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_USE_ITEM:
				{
					MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
					msg.SetItem(ItemInfo.CreateBuilder().SetItemid(info.Itemid));
					
					Session.Instance._.Send(msg.Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
					                                 () => {
						GameData.Instance.NetworkTimeout(false);
					});
				}
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_BATTLE_ENTER:
				MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.BATTLE_MAP);
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_GACHA:
				UseGachaItem(info);
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_GIRL_ITEM_DATA:
				UseGirlItem(info);
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_GIFT_GIRL_UPGRADE:
				GiveGirlItemProcessor(info);
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_GIFT_GIRL_TOTAL:
				GiveGirlItemProcessor(info);
				break;
			case S_Item.Types.ITEM_CATEGORY.IC_GIRL_ITEM_EXPANSION:
				UseExpansionGirlItem(info);
				break;
				// 파츠 도배 아이템, 차 도배 아이템
			case S_Item.Types.ITEM_CATEGORY.IC_PARTS_PERMANENT:
			case S_Item.Types.ITEM_CATEGORY.IC_CAR_PERMANENT:
			case S_Item.Types.ITEM_CATEGORY.IC_PAINTING_AREA_EXTEND:
			case S_Item.Types.ITEM_CATEGORY.IC_PAINTING_PART_EXTEND:
			case S_Item.Types.ITEM_CATEGORY.IC_PARTS:
			case S_Item.Types.ITEM_CATEGORY.IC_DECAL_AREA_EXTEND:
				MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE);
				break;
			case S_Item.Types.ITEM_CATEGORY.EVENT_BATTLE_ENTER:
                {
                    // Event battle tickets can be used when either the battle bit or the
                    // imprisoned-battle bit is set in SystemOpenFlag. Otherwise a not-open notice
                    // appears and nothing is sent.
                    long SystemOpenBattle = (long)IF_SYSTEM_OPEN.SYSTEM_OPEN_BATTLE;
                    long SystemOpenImprisoned = (long)IF_SYSTEM_OPEN.SYSTEM_OPEN_IMPRISONED_BATTLE;

                    if (((GameData.Instance.user.UserInfo.SystemOpenFlag & SystemOpenBattle) != 0) ||
                        ((GameData.Instance.user.UserInfo.SystemOpenFlag & SystemOpenImprisoned) != 0))
                    {
                        MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
                        msg.SetItem(ItemInfo.CreateBuilder().SetItemid(info.Itemid));
                        Session.Instance._.Send(msg.Build());
                        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => { GameData.Instance.NetworkTimeout(false); });
                    }
                    else
                    {
                        PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
                                                                                    , GameData.Instance.GetGameText("BattleRace_not_open")
                                                                                    , GameData.Instance.GetGameText("popup_common_ok"));
                    }
                }
                break;
			case S_Item.Types.ITEM_CATEGORY.EVENT_RACE_ENTER:
                {
                    // Event race tickets need only the event-battle bit.
                    long SystemOpenEventBattle = (long)IF_SYSTEM_OPEN.SYSTEM_OPEN_EVENT_BATLE;

                    if ((GameData.Instance.user.UserInfo.SystemOpenFlag & SystemOpenEventBattle) != 0)
                    {
                        MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
                        msg.SetItem(ItemInfo.CreateBuilder().SetItemid(info.Itemid));
                        Session.Instance._.Send(msg.Build());
                        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>{ GameData.Instance.NetworkTimeout(false); });
                    }
                    else
                    {
                        PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
                                                                                    , GameData.Instance.GetGameText("EventRace_not_open")
                                                                                    , GameData.Instance.GetGameText("popup_common_ok"));
                    }
                }
                break;
			default:
				{
					MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
					msg.SetItem(ItemInfo.CreateBuilder().SetItemid(info.Itemid));
					
					Session.Instance._.Send(msg.Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
					                                 () => {
						GameData.Instance.NetworkTimeout(false);
					}
					);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Goes to the girl main scene unless the dating place tied to this ticket type has bit 0 of
	/// State set; in that case a notice shows its UnlockCond. A ticket with no matching place is
	/// treated as unlocked.
	/// </summary>
	void UseDateTicket(ItemInfo itemInfo)
	{
		DatingPlaceInfo info = GameData.Instance.GetDatingPlaceByTicketId(itemInfo.Itemtype);

		bool IS_LOCK = info != null && (info.State & 1) != 0;
		if (IS_LOCK)
		{
			string message = string.Format(GameData.Instance.GetGameText("use_date_ticket_lock_notice"), info.UnlockCond);
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, GameData.Instance.GetGameText("use_date_ticket_lock_title")
																	, message
																	, GameData.Instance.GetGameText("popup_common_ok"));
		}
		else
		{
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.GIRLMAIN);
		}
	}

	/// <summary>
	/// Before using the item, checks that the store item named by its Resources id will fit: car
	/// slots first, then part slots, then item slots. The first shortfall shows its popup and
	/// stops. Items without Resources do nothing.
	/// </summary>
	void UseGachaItem(ItemInfo itemInfo)
	{
		if (itemInfo != null)
		{
			S_Item sitemInfo = GameData.Instance.GetItemType(itemInfo.Itemtype);

			if(sitemInfo != null)
			{
				if (sitemInfo.HasResources == true)
				{
					// Resources must parse as an int here, or int.Parse throws.
					S_StoreItem storeItem = GameData.Instance.GetStoreItem(int.Parse(sitemInfo.Resources));

					if (storeItem != null &&
						storeItem.HasCarSlotNeed == true &&
						GameData.Instance.GetNumGarageEmptySlot() < storeItem.CarSlotNeed)
					{
						PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
						                                                    , GameData.Instance.GetGameText("popup_no_slot_car")
						                                                    , GameData.Instance.GetGameText("popup_0002_btn_ok")
						                                                    , GameData.Instance.GetGameText("popup_common_cancel"),
																			delegate(bool bRet) {
							if (bRet)
							{
								MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE);
							}
						});
						return;
					}

					if (storeItem != null &&
						storeItem.HasPartSlotNeed == true &&
						GameData.Instance.GetNumPartsInventoryEmptySlot() < storeItem.PartSlotNeed)
					{
						PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
						                                                    , GameData.Instance.GetGameText("popup_no_slot_parts")
						                                                    , GameData.Instance.GetGameText("popup_0003_btn_ok")
						                                                    , GameData.Instance.GetGameText("popup_common_cancel"),
						                                                    delegate(bool bRet) {
							if (bRet)
							{
								// Sets the parts scene's car to the current car before moving
								// there.
								GameData.Instance.carIDInPartsSubScene = GameData.Instance.user.UserInfo.Currentcar;
								MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS);
							}
						});
						return;
					}

					if (storeItem != null &&
						storeItem.HasItemSlotNeed == true &&
						GameData.Instance.GetNumItemInventoryEmptySlot() < storeItem.ItemSlotNeed)
					{
						PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
						                                                    , GameData.Instance.GetGameText("popup_no_slot_item")
						                                                    , GameData.Instance.GetGameText("popup_common_ok"));
						return;
					}

					// Reached when every check passed or when no store item was found, and sends
					// the use request.
					MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
					msg.SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid));
					
					Session.Instance._.Send(msg.Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
					                                 () => {
								GameData.Instance.NetworkTimeout(false);
							});
				}
			}
		}
	}


	/// <summary>
	/// 여자 조각 
	/// </summary>
	/// <param name="itemInfo"></param>
	void UseGirlItem(ItemInfo itemInfo)
	{
		// Looks up the girl piece entry from the item's Resources id to learn which girl the piece
		// belongs to.
		S_Item sitemInfo = GameData.Instance.GetItemType(itemInfo.Itemtype);

		if(sitemInfo != null)
		{
			S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(int.Parse(sitemInfo.Resources));
			if(sGirlItemInfo != null)
			{
				int itemCount = 0;
				int selectedGirlID = sGirlItemInfo.GirlId;

				MyGirlInfo mygirlInfo = GameData.Instance.GetMyGirlInfo(selectedGirlID);

				S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(selectedGirlID);

				// The girl must be owned and in State 7. Otherwise a short notice names her and
				// nothing is sent.
				if(mygirlInfo == null || mygirlInfo.State != 7)
				{
					string noticeText = string.Format(GameData.Instance.GetGameText("inventory_girlitem_girl_not_open"), GameData.Instance.GetContentText(sGirlInfo.Name));
					PopupManager.GetInstance().AddSimpleNotice(noticeText, 1.5f);
				}
				else
				{
					// The girl's free item slots must cover the item count, grouped items
					// included, from GetGirlItemCountIncludeGrouped. If they do not, the player is
					// offered the fitting room for that girl; if they do, the use request is sent.
					if(GameData.Instance.GetNumGirlItemInventoryEmptySlot(selectedGirlID) < (GameData.Instance.GetGirlItemCountIncludeGrouped(sGirlItemInfo)))
					{
						string text = string.Format(GameData.Instance.GetGameText("popup_no_slot_girl"), GameData.Instance.GetContentText(sGirlInfo.Name));
						PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
						                                                    , text
						                                                    , GameData.Instance.GetGameText("move_to_fittingroom")
						                                                    , GameData.Instance.GetGameText("popup_common_cancel"),
																			delegate(bool bRet) {
							if (bRet)
							{
								GameData.Instance.fittingRoomGirlID = selectedGirlID;
								MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.FITTING_ROOM);
							}
						});
						return;
					}
					else
					{
						MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
						msg.SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid));
						
						Session.Instance._.Send(msg.Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
						                                 () => {
							GameData.Instance.NetworkTimeout(false);
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// 특별 배틀 바차 조각.
	/// </summary>
	/// <param name="itemInfo">Item info.</param>
	void UseExpansionGirlItem(ItemInfo itemInfo)
	{
		// Runs the same checks as UseGirlItem plus one more: after ownership and before slot
		// space, the girl must also have her limit expanded.
		S_Item sitemInfo = GameData.Instance.GetItemType(itemInfo.Itemtype);
		
		if(sitemInfo != null)
		{
			S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(int.Parse(sitemInfo.Resources));
			if(sGirlItemInfo != null)
			{
				int itemCount = 0;
				int selectedGirlID = sGirlItemInfo.GirlId;
				
				MyGirlInfo mygirlInfo = GameData.Instance.GetMyGirlInfo(selectedGirlID);
				
				S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(selectedGirlID);
				
				if(mygirlInfo == null || mygirlInfo.State != 7)
				{
					string noticeText = string.Format(GameData.Instance.GetGameText("inventory_girlitem_girl_not_open"), GameData.Instance.GetContentText(sGirlInfo.Name));
					PopupManager.GetInstance().AddSimpleNotice(noticeText, 1.5f);
				}
				else if(GameData.Instance.GetIsGirlLimitExpanded(selectedGirlID) == false)
				{
					PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("inventory_girlitem_girl_not_expanded"), 1.5f);
				}
				else
				{
					if(GameData.Instance.GetNumGirlItemInventoryEmptySlot(selectedGirlID) < (GameData.Instance.GetGirlItemCountIncludeGrouped(sGirlItemInfo)))
					{
						string text = string.Format(GameData.Instance.GetGameText("popup_no_slot_girl"), GameData.Instance.GetContentText(sGirlInfo.Name));
						PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
						                                                    , text
						                                                    , GameData.Instance.GetGameText("move_to_fittingroom")
						                                                    , GameData.Instance.GetGameText("popup_common_cancel"),
						                                                    delegate(bool bRet) {
							if (bRet)
							{
								GameData.Instance.fittingRoomGirlID = selectedGirlID;
								MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.FITTING_ROOM);
							}
						});
						return;
					}
					else
					{
						MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
						msg.SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid));
						
						Session.Instance._.Send(msg.Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
						                                 () => {
							GameData.Instance.NetworkTimeout(false);
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// 선물 가기 전에  
	/// </summary>
	/// <param name="itemInfo">Item info.</param>
	void GiveGirlItemProcessor(ItemInfo itemInfo)
	{
		// Ignores the request while a script is playing, such as the gift reaction from
		// iGiftInInventory.
		if(ScriptManager.Instance.IsProcessing == true)
			return;
		
		MyGirls myGirls = GameData.Instance.user.MyGirls;		
		S_Item sItem = GameData.Instance.GetItemType(itemInfo.Itemtype);
		
		bool hasExpandGirl = false;
		// 선물해 줄 수 있는 한계해제카드를 획득한 여자가 존재하는지 검사
		for(int i = 0; i < myGirls.MyGirlInfoCount; ++i)
		{
			if(GameData.Instance.GetIsGirlLimitExpanded(myGirls.GetMyGirlInfo(i).Girlid) == true)
			{
				hasExpandGirl = true;
				break;
			}
		}


		// 한계해제카드를 획득한 여자가 있다면...
		if(hasExpandGirl == true)
		{
			// Upgrade items open the girl list without a rarity; other gift items pass the rarity
			// read from their Resources string. In both cases, choosing a girl calls
			// UseGiftGirlItem.
			if (sItem.Category == (int)S_Item.Types.ITEM_CATEGORY.IC_GIFT_GIRL_UPGRADE)
			{
				Popup popup = PopupManager.GetInstance().AddGiftGirlListPopup(
					delegate(int girlID) {
					
					UseGiftGirlItem(girlID, itemInfo);
				}
				);
			}
			else
			{
				// 선물 희귀도 가져오기
				int nRarity = GameData.Instance.GetRarityAtGirlUpgradeItem(sItem.Resources);
				
				Popup popup = PopupManager.GetInstance().AddGiftGirlListPopup(
					delegate(int girlID) {
						
						UseGiftGirlItem(girlID, itemInfo);
					}
					, nRarity
				);
			}
		}
		else
		{
			// When no owned girl has her limit expanded, only a notice is shown.
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("there_is_no_girl_unlimitted"), 1.5f);
		}
	}

	/// <summary>
	/// 선물 조건이 갖추어진 경우 하는 행동.
	/// </summary>
	/// <param name="selectedGirlID">Selected girl I.</param>
	/// <param name="itemInfo">Item info.</param>
	void UseGiftGirlItem(int selectedGirlID, ItemInfo itemInfo)
	{
		// 선물 아이템 타입
		S_Item sitenInfo = GameData.Instance.GetItemType(itemInfo.Itemtype);

		// Records the gift for the chosen girl in GameData before any request is sent. It then
		// asks for an amount for stacked items, or sends a single use request carrying the girl's
		// info and no amount.
		if(sitenInfo != null)
		{
			MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(selectedGirlID);
			S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(int.Parse(sitenInfo.Resources));

			// 선물 아이템을 엑스트라에 추가시킴
			GameData.Instance.AddGiftToNewGiftArray(selectedGirlID, sGirlItemInfo.Id);

			if (itemInfo.StackNum > 1)
			{
				// The stack popup returns the amount to give, which is sent as ItemAmount.
				PopupManager.GetInstance().AddStackGiftPopup(selectedGirlID, itemInfo, 
					delegate(int giftAmount)
					{
						MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
						msg.SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid));

						msg.SetGirlInfo(myGirlInfo);
						msg.SetItemAmount(giftAmount);
						
						Session.Instance._.Send(msg.Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
						                                 () => {
							GameData.Instance.NetworkTimeout(false);
						});
					}
				);				
			}
			else
			{
				MsgUseItemReq.Builder msg = MsgUseItemReq.CreateBuilder();
				msg.SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid));
				
				msg.SetGirlInfo(myGirlInfo);
				
				Session.Instance._.Send(msg.Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
				                                 () => {
					GameData.Instance.NetworkTimeout(false);
				});		
			}
		}
	}

	/// <summary>
	/// On success, only event battle and event race ticket uses show a popup, with the item's Param
	/// formatted into the text. Other results and categories show nothing here.
	/// </summary>
	public void OnUseItemAns(MsgUseItemAns msg)
	{
		if(msg.Result == (int)Result.E_SUCCESS)
		{
			S_Item sitemInfo = GameData.Instance.GetItemType(msg.RequestedItem.Itemtype);
			
			if( sitemInfo.Category == ((int)S_Item.Types.ITEM_CATEGORY.EVENT_BATTLE_ENTER))
            {
                string message = string.Format(GameData.Instance.GetGameText("BattleRace_ticket_use") , sitemInfo.Param.ToString());
				PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
                                                                    , message
                                                                    , GameData.Instance.GetGameText("popup_common_ok"));
			}
			else if(sitemInfo.Category == ((int)S_Item.Types.ITEM_CATEGORY.EVENT_RACE_ENTER))
            {
                string message = string.Format(GameData.Instance.GetGameText("EventRace_ticket_use") , sitemInfo.Param.ToString());
				PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert"
                                                                    , message
                                                                    , GameData.Instance.GetGameText("popup_common_ok"));
			}
		}
	}

	
	/// <summary>
	/// Runs the gift reaction as a coroutine so it can wait on scripts and timers.
	/// </summary>
	public void OnGiftToGirlAns(int girlID, long selectedItemID, int rating)
	{
		StartCoroutine(iGiftInInventory(girlID, selectedItemID, rating));
	}
	
	/// <summary>
	/// Plays the girl's reaction to a gift and blocks input until it ends. Touch and the back
	/// button are locked, a reaction script chosen from rating runs, then an exit script, and only
	/// after that are popups closed and input restored.
	/// </summary>
	IEnumerator iGiftInInventory(int girlID, long selectedItemID, int rating)
	{
		S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlID);
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		S_Item sitemInfo = GameData.Instance.GetItemType((int)selectedItemID);
		
		string scriptName = string.Empty;
		
		// Rating 3 gives the normal reaction, below 3 the bad one and above 3 the good one; for
		// example, 4 picks Present_Reaction_Good.
		if(rating == 3)
		{
			scriptName = "Present_Reaction_Normal";
		}
		else if(rating < 3)
		{
			scriptName = "Present_Reaction_Bad";
		}
		else
		{
			scriptName = "Present_Reaction_Good";
		}
		
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(true);
		
		GameData.Instance.ignoreBackButton = true;
		
		ScriptManager.Instance.LoadScript(girlID, scriptName);
		// Queues a callback after the reaction, so SCRIPTMANAGER_CALLBACK receives GIFT_END on the
		// callbackTarget set in Enter and closes the gift popup.
		ScriptManager.Instance.LoadScript("CALLBACK", null, "SCRIPTMANAGER_CALLBACK", "GIFT_END", null, null, 1);
		ScriptManager.Instance.RunScript(true);
		
		yield return new WaitForSeconds(1.0f);
		
		// The popup shows familiarity before and after the gift: with Familiarity 120 and
		// DeltaFamiliarity 20, it goes from 100 to 120.
		Popup popup = PopupManager.GetInstance().AddExGiftToGirlPopup(girlID,
		                                                              selectedItemID,
		                                                              1,
		                                                              myGirlInfo.Familiarity - myGirlInfo.DeltaFamiliarity,
		                                                              myGirlInfo.Familiarity);
		// Waits for the reaction script, which ends with the GIFT_END callback, before starting
		// the exit script.
		while(ScriptManager.Instance.IsProcessing == true)
		{
			yield return null;
		}
		
		// 아웃스크립트
		ScriptManager.Instance.LoadScript("OUT_L", null, null, null, null, null, 1);
		ScriptManager.Instance.RunScript(false);
		
		while(ScriptManager.Instance.IsProcessing == true)
		{
			yield return null;
		}
		
		// Cleanup runs in order: popups close, the script manager resets, then touch and the back
		// button are released.
		PopupManager.GetInstance().CloseAllPopup();
		
		ScriptManager.Instance.Reset();

		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(false);
		
		GameData.Instance.ignoreBackButton = false;
		
		// Expansion girl items finish by moving to the fitting room.
		if (sitemInfo.Category == (int)S_Item.Types.ITEM_CATEGORY.IC_GIRL_ITEM_EXPANSION)
		{
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.FITTING_ROOM);
		}
	}
	
	/// <summary>
	/// Receives script callbacks by name. GIFT_END closes the gift popup opened in iGiftInInventory
	/// if it is still shown; any other parameter is ignored.
	/// </summary>
	void SCRIPTMANAGER_CALLBACK(string param)
	{
		if(param.Equals("GIFT_END"))
		{
			ExGiftToGirlPopup popup = PopupManager.GetInstance().GetPopup<ExGiftToGirlPopup>();
			
			if(popup != null)
				popup.Close();
		}
	}

}
