/*
 * Runs the store popup. A tab press calls ChangeFocus, which moves the tab highlight, sets
 * storeType and rebuilds the horizontal row through InitScroll from GameData.storeMap. A StoreCell
 * tap comes back through SelectCell, which checks garage, parts and item space before
 * MsgBuyItemAns asks for confirmation and sends a buy request. ItemPurchaseCell presses go to
 * OnClickPurchase instead. storeType decides which of the two cell lists holds the live cells.
 * During the open-store tutorial, InitScroll, Update and OpenTutorial move tutorialState from 2 to
 * 3 to 4.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StorePopup : Popup
{
	/// <summary>
	/// Store tabs by index; the race screens open the ticket tab.
	/// </summary>
	public enum PAGE_TYPE
	{
		TICKET = 3,
	}

	/// <summary>
	/// Unfocused tab buttons. ChangeFocus and TabDimmed index them 0 to 4, with tab i standing for
	/// store type i+1.
	/// </summary>
	[SerializeField]
	private GameObject[] tab;
	/// <summary>
	/// Highlighted counterpart of the tab at the same index. ChangeFocus turns on exactly one of
	/// each pair.
	/// </summary>
	[SerializeField]
	private GameObject[] focus;
	[SerializeField]
	private UILabel[] tabLabel;
	[SerializeField]
	private UIScrollView scrollView;

	/// <summary>
	/// Set by SetPopup. When true, the shared top bar panel is looked up and shown.
	/// </summary>
	private bool controllTopbar;

	/// <summary>
	/// Stays null unless SetPopup(true) found the panel by name. OnDestroy hides it again.
	/// </summary>
	private GameObject fuelCreditGoldPanel;

	/// <summary>
	/// OnPress2 reads its enabled flag to decide whether tab 2 shows a hint instead of switching.
	/// </summary>
	[SerializeField]
	private UISprite carPartsLockSprite;


	/// <summary>
	/// Holds the current tab. It stays NONE until the first ChangeFocus, and its int value equals
	/// the index given to ChangeFocus, so the fifth tab stores 6.
	/// </summary>
	private StoreType storeType = StoreType.NONE;

	/// <summary>
	/// Holds the StoreCell instances for every type except CASH and GOLD. Update reads element 0
	/// during the tutorial.
	/// </summary>
	private List<StoreCell> cellList = new List<StoreCell>();

	/// <summary>
	/// Holds the cells shown for CASH and GOLD.
	/// </summary>
	private List<ItemPurchaseCell> itemPurchaseCellList = new List<ItemPurchaseCell>();

	/// <summary>
	/// Loaded in Start and appended to every confirmation text in MsgBuyItemAns.
	/// </summary>
	private string buyCaution = string.Empty;

	private string currency = string.Empty;

	/// <summary>
	/// Rebuilds the cells for the current storeType and keeps the selected tab.
	/// </summary>
	public void Reflash()
	{
		DestroyCellList();
		InitScroll();
	}

	/// <summary>
	/// Lets each StoreCell refresh itself without rebuilding the row. Purchase cells on the CASH
	/// and GOLD tabs are not touched.
	/// </summary>
	public void ReflashSposor()
	{
		cellList.ForEach(delegate(StoreCell v)
		{
			v.Reflash();
		});
	}

	/// <summary>
	/// Moves every child panel by this popup's depth so they draw above it. The root's own depth is
	/// added too, so it is set back to popupDepth afterwards.
	/// </summary>
	public void SetDepth()
	{
		int popupDepth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] panels = transform.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel panel in panels)
		{
			// Example: with popupDepth 10, a child at depth 2 becomes 12. The root itself becomes
			// 20 and is reset on the next line.
			panel.depth += popupDepth;
		}
		GetComponent<UIPanel>().depth = popupDepth;

		if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE)
		{
			TextTutorialManager.GetInstance().SetActiveTouch(true);
		}
	}

	private void Start()
	{
		currency = "￦";

		// Passes whether the OPEN_SHOP bit is set in the user's Completion flags as the open
		// argument for the tab 2 lock.
		ButtonLockCheck();

		for (int i = 0; i < tabLabel.Length; i++)
		{
			tabLabel[i].text = GameData.Instance.GetGameText("store_tab_" + (i + 1));
		}
		buyCaution = GameData.Instance.GetGameText("buy_caption");
	}



	/// <summary>
	/// Destroys only the list that matches the current storeType. Cells in the other list are left
	/// in place.
	/// </summary>
	private void DestroyCellList()
	{
		if (storeType == StoreType.CASH || storeType == StoreType.GOLD)
		{
			if (itemPurchaseCellList.Count > 0)
			{
				foreach (ItemPurchaseCell itemPurchaseCell in itemPurchaseCellList)
				{
					UnityEngine.Object.Destroy(itemPurchaseCell.gameObject);
				}
				itemPurchaseCellList.Clear();
			}
		}
		else if (cellList.Count > 0)
		{
			foreach (StoreCell cell in cellList)
			{
				UnityEngine.Object.Destroy(cell.gameObject);
			}
			cellList.Clear();
		}
	}

	/// <summary>
	/// Lays cells left to right, 340 units apart, starting at x 0. Only items absent from
	/// disabledStoreItem that also pass CheckShopShow are placed. Example: three shown items sit at
	/// 0, 340 and 680.
	/// </summary>
	private void InitScroll()
	{
		DestroyCellList();
		int cellX = 0;
		if (storeType == StoreType.CASH || storeType == StoreType.GOLD)
		{
			// CASH and GOLD both read storeMap key 5, and a missing key gives an empty row. GOLD
			// differs only in the scroll offset applied below.
			List<S_StoreItem> purchaseItems = (!GameData.Instance.storeMap.ContainsKey(5)) ? new List<S_StoreItem>() : GameData.Instance.storeMap[5];
			for (int i = 0; i < purchaseItems.Count; i++)
			{
				S_StoreItem sitem = purchaseItems[i];
				if (!GameData.Instance.disabledStoreItem.ContainsKey(sitem.Id) && GameData.Instance.CheckShopShow(sitem))
				{
					GameObject cellObject = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/ItemPurchaseCell")) as GameObject;
					cellObject.transform.parent = scrollView.transform;
					cellObject.transform.localScale = Vector3.one;
					cellObject.transform.localPosition = new Vector3(cellX, 0f, 0f);
					cellX += 340;
					ItemPurchaseCell purchaseCell = cellObject.GetComponent<ItemPurchaseCell>();
					purchaseCell.SetItemInfo(this, sitem);
					itemPurchaseCellList.Add(purchaseCell);
				}
			}
		}
		else
		{
			List<S_StoreItem> storeItems = new List<S_StoreItem>();
			// Each remaining type reads its own key: OWNED 1, OWNED_DECAL 2, OWNED_NUMBER 3,
			// BANNER 4. Any other type, or a missing key, leaves the row empty.
			if (storeType == StoreType.OWNED && GameData.Instance.storeMap.ContainsKey(1))
			{
				storeItems = GameData.Instance.storeMap[1];
			}
			else if (storeType == StoreType.OWNED_DECAL && GameData.Instance.storeMap.ContainsKey(2))
			{
				storeItems = GameData.Instance.storeMap[2];
			}
			else if (storeType == StoreType.OWNED_NUMBER && GameData.Instance.storeMap.ContainsKey(3))
			{
				storeItems = GameData.Instance.storeMap[3];
			}
			else if (storeType == StoreType.BANNER && GameData.Instance.storeMap.ContainsKey(4))
			{
				storeItems = GameData.Instance.storeMap[4];
			}
			// When the MonthlyPackageSwitch constant is 1 (the default passed is also 1), the
			// OWNED tab gets a SPONSER cell in the first slot. That cell has no item and no select
			// callback, so every store item moves 340 to the right.
			if (storeType == StoreType.OWNED && GameData.Instance.GetVConstNumber("MonthlyPackageSwitch", 1.0) == 1.0)
			{
				GameObject packageCellObject = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/StoreCell")) as GameObject;
				packageCellObject.transform.parent = scrollView.transform;
				packageCellObject.transform.localScale = Vector3.one;
				packageCellObject.transform.localPosition = new Vector3(cellX, 0f, 0f);
				cellX += 340;
				StoreCell packageCell = packageCellObject.GetComponent<StoreCell>();
				packageCell.SetData(null, string.Empty, null, StoreCell.CellType.SPONSER);
				packageCell.storePopup = this;
				cellList.Add(packageCell);
			}
			for (int j = 0; j < storeItems.Count; j++)
			{
				S_StoreItem sitem = storeItems[j];
				if (!GameData.Instance.disabledStoreItem.ContainsKey(sitem.Id) && GameData.Instance.CheckShopShow(sitem))
				{
					GameObject cellObject = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/StoreCell")) as GameObject;
					cellObject.transform.parent = scrollView.transform;
					cellObject.transform.localScale = Vector3.one;
					cellObject.transform.localPosition = new Vector3(cellX, 0f, 0f);
					cellX += 340;
					StoreCell storeCell = cellObject.GetComponent<StoreCell>();
					// The code passed is j, the item's index in storeItems rather than its slot.
					// SelectCell later parses it back with int.Parse.
					storeCell.SetData(sitem, string.Empty + j, SelectCell, StoreCell.CellType.STORE);
					storeCell.storePopup = this;
					cellList.Add(storeCell);
				}
			}
		}
		// Runs after every cell is parented, so the view starts at the leftmost cell before the
		// GOLD offset.
		scrollView.ResetPosition();
		if (storeType == StoreType.GOLD)
		{
			// Scrolls past the cash entries so the GOLD tab opens on its own items. Example: 3
			// cash entries scroll by -1020.
			scrollView.MoveRelative(new Vector3(-(GameData.Instance.GetStoreMapCashCount() * 340), 0f, 0f));
		}

		// In the open-store tutorial, this unlocks tab 2 with animation and sets tutorialState to
		// 2. Update waits for that state before pointing at the first cell's purchase button.
		if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE)
		{
			SetButtonLockCarParts(true, true);

			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.tutorialState = 2;

			TextTutorialManager.GetInstance().SetText(
				GameData.Instance.GetContentText("Tutorial_OpenStore_Title_2"),
				GameData.Instance.GetContentText("Tutorial_OpenStore_Context_2"),
				GameData.Instance.GetContentText("Tutorial_OpenStore_Action_2"),
				new Vector3(0f, 0f, 0f));

			TextTutorialManager.GetInstance().PlayTutorial(1f);
		}
	}

	/// <summary>
	/// Only a true argument touches the top bar. If no object has that name, the field stays null
	/// and nothing is shown.
	/// </summary>
	public void SetPopup(bool _controllTopbar)
	{
		controllTopbar = _controllTopbar;
		if (controllTopbar)
		{
			fuelCreditGoldPanel = GameObject.Find("Fuel_Credit_Gold_Panel");
			if (fuelCreditGoldPanel != null)
			{
				fuelCreditGoldPanel.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Greys every one of the five tabs whose store type has no entries, using the same grey as the
	/// tab 2 lock. During the open-store tutorial, tab 2 is never dimmed.
	/// </summary>
	public void TabDimmed()
	{
		for (int i = 0; i < 5; i++)
		{
			if (!(GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE && i + 1 == 2) && GameData.Instance.GetStoreMapCount((StoreType)(i + 1)) == 0)
			{
				tab[i].GetComponent<UISprite>().color = new Color(0.39215687f, 0.39215687f, 0.39215687f, 1f);
				tabLabel[i].color = new Color(0.39215687f, 0.39215687f, 0.39215687f, 1f);
			}
		}
	}

	public void OnClickCancel()
	{
		CloseBGM();
		Close (true);
	}

	public void OnPress1()
	{
		UXAudio.OnTab ();
		ChangeFocus (1);
	}

	/// <summary>
	/// While the lock sprite is enabled, tab 2 shows an unlock hint for one second instead of
	/// switching.
	/// </summary>
	public void OnPress2()
	{
		UXAudio.OnTab ();
		if (carPartsLockSprite.enabled)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetContentText("Unlock_Hint_ShopCar"), 1f);
		}
		else
		{
			ChangeFocus (2);
		}
	}

	public void OnPress3()
	{
		UXAudio.OnTab ();
		ChangeFocus (3);
	}

	public void OnPress4()
	{
		UXAudio.OnTab ();
		ChangeFocus (4);
	}

	/// <summary>
	/// The fifth tab passes 6, not 5. ChangeFocus still highlights the fifth tab for index 6, while
	/// storeType becomes (StoreType)6.
	/// </summary>
	public void OnPress5()
	{
		UXAudio.OnTab ();
		ChangeFocus (6);
	}

	/// <summary>
	/// Switches tab after delay seconds through a coroutine, so the popup must stay active until
	/// then.
	/// </summary>
	public void SetTapFocus(int focusIndex, float delay = 0f)
	{
		StartCoroutine(ISetTapFocus(focusIndex, delay));
	}

	private IEnumerator ISetTapFocus(int focusIndex, float delay = 0f)
	{
		yield return new WaitForSeconds(delay);
		ChangeFocus(focusIndex);
	}

	/// <summary>
	/// Ignores a press for the tab already shown, or for a type with no store entries. The
	/// exception is tab 2 during the open-store tutorial, which always rebuilds. Example: index 6
	/// lights focus[4] and stores type 6.
	/// </summary>
	private void ChangeFocus(int index)
	{
		if (!(GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE && index == 2))
		{
			if ((int)storeType == index)
			{
				return;
			}
			if (GameData.Instance.GetStoreMapCount((StoreType)index) == 0)
			{
				return;
			}
		}
		// Runs while storeType still holds the old tab, so the old tab's list is the one
		// destroyed. Done after the assignment, it would clear the new, still empty list and leave
		// the old cells on screen.
		DestroyCellList();
		for (int i = 1; i < 6; i++)
		{
			if (i == index || (index == 6 && i == 5))
			{
				tab[i - 1].SetActive(false);
				focus[i - 1].SetActive(true);
				// The focused label sits at y 11 and the others at y 7. Each keeps its x.
				tabLabel[i - 1].transform.localPosition = new Vector3(tabLabel[i - 1].transform.localPosition.x, 11f, 0f);
			}
			else
			{
				tab[i - 1].SetActive(true);
				focus[i - 1].SetActive(false);
				tabLabel[i - 1].transform.localPosition = new Vector3(tabLabel[i - 1].transform.localPosition.x, 7f, 0f);
			}
		}
		storeType = (StoreType)index;
		InitScroll();
	}

	/// <summary>
	/// Checks space in this order: garage, parts inventory, item inventory. The first shortfall
	/// shows an alert whose OK closes the store and opens the matching screen. The buy confirmation
	/// opens only when all three checks pass. Example: a garage of 5 holding 5 cars, with
	/// CarSlotNeed 1, gives 5 &lt; 6, so the garage alert appears.
	/// </summary>
	private void SelectCell(S_StoreItem sitem, string item_code)
	{
		// The garage check is skipped during the open-store tutorial, so a full garage never
		// blocks the tutorial purchase.
		if (sitem.HasCarSlotNeed && GameData.Instance.tutorialStep != EnumCompletion.TUTORIAL_STEP_OPEN_STORE && GameData.Instance.user.UserInfo.GarageSize < GameData.Instance.user.Cars.CarInfoCount + sitem.CarSlotNeed)
		{
			PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("gametext044"), GameData.Instance.GetGameText("popup_0002_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet)
			{
				if (bRet)
				{
					if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE)
					{
						TextTutorialManager.GetInstance().ReleaseTutorial();
						GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_STEP_BEGIN;
						GameData.Instance.tutorialState = 0;
						GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.TUTORIAL_STEP_OPEN_STORE);
					}
					Close();
					// Clears PopupManager's reference so it no longer points at this closed popup.
					PopupManager.GetInstance().storePopup = null;
					MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
				}
			});
		}
		else if (sitem.HasPartSlotNeed && GameData.Instance.GetNumPartsInventoryEmptySlot() < sitem.PartSlotNeed)
		{
			PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("gametext047"), GameData.Instance.GetGameText("popup_0003_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet)
			{
				if (bRet)
				{
					Close();
					PopupManager.GetInstance().storePopup = null;
					// The parts screen opens on the user's current car.
					GameData.Instance.carIDInPartsSubScene = GameData.Instance.user.UserInfo.Currentcar;
					MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
				}
			});
		}
		else if (sitem.HasItemSlotNeed && GameData.Instance.GetNumItemInventoryEmptySlot() < sitem.ItemSlotNeed)
		{
			PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("gametext045"), GameData.Instance.GetGameText("popup_0004_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet)
			{
				if (bRet)
				{
					Close();
					PopupManager.GetInstance().storePopup = null;
					MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.INVENTORY, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
				}
			});
		}
		else
		{
			MsgBuyItemAns(sitem, int.Parse(item_code));
		}

	}

	/// <summary>
	/// Uses the coin price first, then cash, then social points, and the first price present wins.
	/// With none, the cost stays COIN at price 0 and the text has no use_ prefix. On OK, it ends
	/// the tutorial if active, sends a buy request for one unit, and shows a 10 second network
	/// loading dialog whose timeout calls NetworkTimeout.
	/// </summary>
	private void MsgBuyItemAns(S_StoreItem sitem, int item_code)
	{
		string confirmText = GameData.Instance.GetContentText(sitem.Name);
		EnumCost costType = EnumCost.COIN;
		long price = 0;
		if (sitem.HasPriceCoin)
		{
			confirmText = string.Format(GameData.Instance.GetGameText("use_coin"), confirmText);
			costType = EnumCost.COIN;
			price = sitem.PriceCoin;
		}
		else if (sitem.HasPriceCash)
		{
			confirmText = string.Format(GameData.Instance.GetGameText("use_cash"), confirmText);
			costType = EnumCost.CASH;
			price = sitem.PriceCash;
		}
		else if (sitem.HasPriceSocialPoint)
		{
			confirmText = string.Format(GameData.Instance.GetGameText("use_point"), confirmText);
			costType = EnumCost.SOCIAL_POINT;
			price = sitem.PriceSocialPoint;
		}
		var tutorialPopup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(confirmText + buyCaution, costType, price, 
			delegate(bool bRet)
			{
				if (bRet)
				{
					if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE)
					{
						TextTutorialManager.GetInstance().ReleaseTutorial();
						GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_STEP_BEGIN;
						GameData.Instance.tutorialState = 0;
					}
					Session.Instance._.Send(MsgBuyProductReq.CreateBuilder().SetStoreItemId(sitem.Id).SetBuycount(1).Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate
					{
						GameData.Instance.NetworkTimeout(false);
					});
					// Only cash purchases go to ConversionTracker, and this happens right after
					// the request is sent, before any server answer.
					if (costType == EnumCost.CASH)
					{
						ConversionTracker.Instance.PurchaseSuccess();
					}
				}
			}, string.Empty, false);

		// OpenTutorial points at the confirm popup's OK button half a second later, once the popup
		// exists.
		if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetActiveTouch(true);

			StartCoroutine(OpenTutorial(tutorialPopup));
		}
	}

	/// <summary>
	/// Real-money items confirm with the formatted price text and hand the product id, amount and
	/// price to GameData.Purchase. Cash-priced items instead send a buy request with no count,
	/// using cell.price. Items with neither price do nothing.
	/// </summary>
	public void OnClickPurchase(ItemPurchaseCell cell)
	{
		if (cell.sitem.HasPriceRealMoney || cell.sitem.HasPriceRealMoneyInt)
		{
			double price = cell.sitem.PriceRealMoney;
			PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("popup_0005_gold_buy_cash"), EnumCost.REAL_MONEY, price, delegate(bool bRet)
			{
				if (bRet)
				{
					// The double price is narrowed to float for Purchase.
					GameData.Instance.Purchase(cell.sitem.AosProductId, cell.sitem.Amount, (float)price);
				}
			}, GameData.Instance.GetPriceText(cell.sitem));
		}
		else if (cell.sitem.HasPriceCash)
		{
			PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("popup_0005_gold_buy_coin"), EnumCost.CASH, cell.price, delegate (bool bRet)
			{
				if (bRet)
				{
					Session.Instance._.Send(MsgBuyProductReq.CreateBuilder().SetStoreItemId(cell.sitem.Id).Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate
					{
						GameData.Instance.NetworkTimeout(false);
					});
				}
			});

		}
	}

	/// <summary>
	/// Puts the audio singleton's BGMMain into modal mode before opening. A missing audio object or
	/// component is skipped and the popup still opens.
	/// </summary>
	public void OpenBGM()
	{
		GameObject audioObject = GameObject.Find("InstanceOf_SingletonAudio");
		if (null != audioObject)
		{
			BGMMain bgmMain = audioObject.GetComponentInChildren<BGMMain>();
			if (null != bgmMain)
			{
				bgmMain.EnterModal(true);
			}
		}
		this.Open();
	}

	/// <summary>
	/// Reverses OpenBGM, closes the popup and clears PopupManager's reference to it.
	/// </summary>
	private void CloseBGM()
	{
		GameObject audioObject = GameObject.Find("InstanceOf_SingletonAudio");
		if (null != audioObject)
		{
			BGMMain bgmMain = audioObject.GetComponentInChildren<BGMMain>();
			if (null != bgmMain)
			{
				bgmMain.EnterModal(false);
			}
		}
		this.Close();
		PopupManager.GetInstance().storePopup = null;
	}

	/// <summary>
	/// Hides the top bar panel that SetPopup(true) showed, if it was found.
	/// </summary>
	private void OnDestroy()
	{
		if (fuelCreditGoldPanel != null)
		{
			fuelCreditGoldPanel.SetActive(false);
		}
	}

	private void ButtonLockCheck()
	{
		SetButtonLockCarParts((GameData.Instance.user.UserInfo.Completion & (long)EnumCompletion.OPEN_SHOP) != 0, false);
	}

	/// <summary>
	/// Uses the same grey as TabDimmed for the locked look of tab 2.
	/// </summary>
	public void SetButtonLockCarParts(bool open, bool useAnimation)
	{
		CommonFunction.SetButtonLock(this, carPartsLockSprite, open, useAnimation, new Color(0.39215687f, 0.39215687f, 0.39215687f, 1f));
	}



	private static System.Action<StoreCell> hoy;

	/// <summary>
	/// Any touch or left click while tutorialState is 2 moves it to 3 and points a flip-finger hint
	/// at the PurchaseButton child of the leftmost cell. This needs cellList to hold at least one
	/// cell by then.
	/// </summary>
	private void Update()
	{
		if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
		{
			if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE && GameData.Instance.tutorialState == 2)
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();

				GameData.Instance.tutorialState = 3;

				StoreCell cell = cellList[0];
				GameObject purchaseButton = Utility.FindChildObjectByName(cell.gameObject, "PurchaseButton", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);
				TextTutorialManager.GetInstance().SetButton(purchaseButton);

				TextTutorialManager.GetInstance().SetText(
					GameData.Instance.GetContentText("Tutorial_OpenStore_Title_3"),
					GameData.Instance.GetContentText("Tutorial_OpenStore_Context_3"),
					GameData.Instance.GetContentText("Tutorial_OpenStore_Action_3"),
					new Vector3(320f, 0f, 0f));

				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), purchaseButton.transform.localPosition);
				TextTutorialManager.GetInstance().PlayTutorial(1f);
			}
		}
	}
	/// <summary>
	/// After 0.5 seconds, and only if the tutorial is still at state 3, it moves to state 4 and
	/// points a finger at the confirm popup's OkButton with empty text.
	/// </summary>
	private IEnumerator OpenTutorial(Popup popup)
	{
		yield return new WaitForSeconds(0.5f);

		if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_STEP_OPEN_STORE && GameData.Instance.tutorialState == 3)
		{
			GameData.Instance.tutorialState = 4;
			TextTutorialManager.GetInstance().ReleaseTutorial();

			GameObject button = Utility.FindChildObjectByName(popup.gameObject, "OkButton");
			TextTutorialManager.GetInstance().SetButton(button);
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(-320f, 0f, 0f), button.transform.localPosition);
			TextTutorialManager.GetInstance().SetText(string.Empty, string.Empty, string.Empty, new Vector3(0f, 0f, 0f));
			TextTutorialManager.GetInstance().PlayTutorial(0f);
		}
		yield return null;
	}

	/// <summary>
	/// Toggles every cell in cellList that shows its info view back, except ignoreCell, which is
	/// left as it is.
	/// </summary>
	public void ResetStoreCell(StoreCell ignoreCell)
	{
		for (int i = 0; i < cellList.Count; i++)
		{
			StoreCell target = cellList[i];
			if (ignoreCell != target && target.IsInfoView())
			{
				target.ToggleView();
			}
		}
	}
}
