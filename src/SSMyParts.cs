/*
 * Runs a two-mode parts screen for one car: in EQUIP the player browses unequipped parts, moves
 * them on or off the car's slots and sells them; in UPGRADE one part is the target and
 * same-category parts are picked as material. Enter sets EQUIP and calls SetData, which rebuilds
 * the car panel, inventory slots and items, then SetStage filters, lays out, sorts and selects
 * them. Outside the tutorial branches, part changes are requested from the server under a 10
 * second loading dialog, and OnUserdataChange, subscribed only between Enter and Exit, closes it
 * and reruns SetData. selectedItemID, targetItemID and combineSelectList carry the user's picks
 * across rebuilds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements both callback interfaces because every InvenItem and InvenSlot built here gets this
/// object through SetData(this, ...), so their clicks and drags come back to the handlers below.
/// </summary>
public class SSMyParts : SubScene, InvenItemCallback, InvenSlotCallback
{
	/// <summary>
	/// Only EQUIP and UPGRADE have branches in SetStage and the list builders; with any other value
	/// the current item and slot lists are cleared and left empty. The field starts at NONE until
	/// Enter sets EQUIP.
	/// </summary>
	public enum STAGE
	{
		NONE,
		EQUIP,
		UPGRADE,
		COUNT
	}

	/// <summary>
	/// The numeric value is what PlayerPrefs stores under "PARTS_SORT_TYPE", what buttonGroup and
	/// toggleGroup receive, and what OnSortToggle reads back from a button index, so the member
	/// order must keep matching the sort buttons. NONE and COUNT leave the list order unchanged in
	/// SortItemList.
	/// </summary>
	public enum SORTTYPE
	{
		NONE,
		PERFORMANCE,
		GRADE,
		LEVEL,
		CATEGORY,
		COUNT
	}

	/// <summary>
	/// MULTI shows a checker on every item, and the next press of the multi-sell button sells the
	/// checked ones; OnClickMultiSell switches between the two modes, and SetData always returns to
	/// ONLYONE.
	/// </summary>
	public enum SELLTYPE
	{
		ONLYONE,
		MULTI
	}

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIButtonToggleGroup toggleGroup;

	[SerializeField]
	private UIPanel onDragPanel;

	[SerializeField]
	private UIPanel touchBlockPanel;

	[SerializeField]
	private GameObject equipObject;

	[SerializeField]
	private UITexture partsInfoPartsTexture;

	[SerializeField]
	private UILabel partsInfoNameLabel;

	[SerializeField]
	private StarBar partsInfoGradeBar;

	[SerializeField]
	private UILabel partsInfoLevelLabel;

	[SerializeField]
	private UILabel partsInfoMaxLevelLabel;

	[SerializeField]
	private UILabel partsInfoExpPercentLabel;

	[SerializeField]
	private UISprite partsInfoExpGaugeSprite;

	[SerializeField]
	private UILabel partsInfoPerformanceLabel;

	[SerializeField]
	private UILabel partsInfoAccelerationTagLabel;

	[SerializeField]
	private UILabel partsInfoDriftTagLabel;

	[SerializeField]
	private UILabel partsInfoMaxSpeedTagLabel;

	[SerializeField]
	private UILabel partsInfoStabilityTagLabel;

	[SerializeField]
	private UILabel partsInfoAccelerationLabel;

	[SerializeField]
	private UILabel partsInfoDriftLabel;

	[SerializeField]
	private UILabel partsInfoMaxSpeedLabel;

	[SerializeField]
	private UILabel partsInfoStabilityLabel;

	[SerializeField]
	private UILabel effectLabel;

	[SerializeField]
	private UILabel restrictLabel;

	[SerializeField]
	private UISprite restrictSprite;

	[SerializeField]
	private GameObject upgradeButton;

	[SerializeField]
	private GameObject sellButton;

	[SerializeField]
	private GameObject effectInfoObject;

	[SerializeField]
	private GameObject setEffectViewer;

	[SerializeField]
	private UILabel sellPriceLabel;

	[SerializeField]
	private UITexture carTexture;

	[SerializeField]
	private StarBar carGradeBar;

	[SerializeField]
	private StarBar carGradeBarInfo;

	[SerializeField]
	private UILabel carInfoPerformanceLabel;

	[SerializeField]
	private UILabel inUseLabel;

	[SerializeField]
	private UILabel exhibitLabel;

	/// <summary>
	/// Car slots; SetCarInfoWindow writes indices 0 to 3, so the array needs at least four entries.
	/// Slot index i is sent to the server as equip index i + 1.
	/// </summary>
	[SerializeField]
	private InvenSlot[] slotArray;

	[SerializeField]
	private Align partsAlign;

	[SerializeField]
	private UILabel carInfoMaxSpeedTagLabel;

	[SerializeField]
	private UILabel carInfoAccelerationTagLabel;

	[SerializeField]
	private UILabel carInfoStabilityTagLabel;

	[SerializeField]
	private UILabel carInfoDriftTagLabel;

	[SerializeField]
	private UILabel carInfoLevelLabel;

	[SerializeField]
	private UILabel carInfoNameLabel;

	[SerializeField]
	private UILabel carInfoCarPerformanceLabel;

	[SerializeField]
	private UILabel carInfoCarMaxSpeedLabel;

	[SerializeField]
	private UILabel carInfoCarAccelerationLabel;

	[SerializeField]
	private UILabel carInfoCarStabilityLabel;

	[SerializeField]
	private UILabel carInfoCarDriftLabel;

	[SerializeField]
	private UILabel carInfoPartsPerformanceLabel;

	[SerializeField]
	private UILabel carInfoPartsMaxSpeedLabel;

	[SerializeField]
	private UILabel carInfoPartsAccelerationLabel;

	[SerializeField]
	private UILabel carInfoPartsStabilityLabel;

	[SerializeField]
	private UILabel carInfoPartsDriftLabel;

	[SerializeField]
	private UILabel carInfoTotalPerformanceLabel;

	[SerializeField]
	private UILabel carInfoTotalMaxSpeedLabel;

	[SerializeField]
	private UILabel carInfoTotalAccelerationLabel;

	[SerializeField]
	private UILabel carInfoTotalStabilityLabel;

	[SerializeField]
	private UILabel carInfoTotalDriftLabel;

	[SerializeField]
	private CarEffectDesc carEffectDescObject;

	[SerializeField]
	private GameObject upgradeObject;

	[SerializeField]
	private GameObject upgradeNotice;

	[SerializeField]
	private GameObject overNotice;

	[SerializeField]
	private UITexture targetPartsTexture;

	[SerializeField]
	private UILabel targetNameLabel;

	[SerializeField]
	private StarBar targetGradeBar;

	[SerializeField]
	private UILabel targetAccelerationTagLabel;

	[SerializeField]
	private UILabel targetDriftTagLabel;

	[SerializeField]
	private UILabel targetMaxSpeedTagLabel;

	[SerializeField]
	private UILabel targetStabilityTagLabel;

	[SerializeField]
	private UILabel targetPerformanceLabel;

	[SerializeField]
	private UILabel targetAccelerationLabel;

	[SerializeField]
	private UILabel targetDriftLabel;

	[SerializeField]
	private UILabel targetMaxSpeedLabel;

	[SerializeField]
	private UILabel targetStabilityLabel;

	[SerializeField]
	private UILabel targetEffectLabel;

	[SerializeField]
	private UILabel targetRestrictLabel;

	[SerializeField]
	private UISprite targetRestrictSprite;

	[SerializeField]
	private UILabel targetBeforeLevelLabel;

	[SerializeField]
	private UILabel targetLevelMaxLabel;

	[SerializeField]
	private UILabel targetAfterLevelLabel;

	[SerializeField]
	private UISprite targetGauge1Sprite;

	[SerializeField]
	private UISprite targetGauge2Sprite;

	[SerializeField]
	private GameObject upgradeStartButton;

	[SerializeField]
	private UILabel upgradeCostLabel;

	[SerializeField]
	private UITexture sourcePartsTexture;

	[SerializeField]
	private UILabel sourceNameLabel;

	[SerializeField]
	private StarBar sourceGradeBar;

	[SerializeField]
	private UILabel sourceLevelLabel;

	[SerializeField]
	private UILabel sourceMaxLevelLabel;

	[SerializeField]
	private UILabel sourceExpPercentLabel;

	[SerializeField]
	private UISprite sourceExpGaugeSprite;

	[SerializeField]
	private UILabel sourceAccelerationTagLabel;

	[SerializeField]
	private UILabel sourceDriftTagLabel;

	[SerializeField]
	private UILabel sourceMaxSpeedTagLabel;

	[SerializeField]
	private UILabel sourceStabilityTagLabel;

	[SerializeField]
	private UILabel sourcePerformanceLabel;

	[SerializeField]
	private UILabel sourceAccelerationLabel;

	[SerializeField]
	private UILabel sourceDriftLabel;

	[SerializeField]
	private UILabel sourceMaxSpeedLabel;

	[SerializeField]
	private UILabel sourceStabilityLabel;

	[SerializeField]
	private UILabel sourceEffectLabel;

	[SerializeField]
	private UILabel sourceRestrictLabel;

	[SerializeField]
	private UISprite sourceRestrictSprite;

	[SerializeField]
	private GameObject multiSellButton;

	[SerializeField]
	private UILabel sellInfoLabel;

	[SerializeField]
	private UISprite sellBackSprite;

	[SerializeField]
	private GameObject setEffectButton;

	/// <summary>
	/// One InvenItem per unequipped part, rebuilt from GameData.itemArray by SetItemList and
	/// destroyed by DestroyItem; parts on the car are held by slotArray instead.
	/// </summary>
	private List<InvenItem> itemList = new List<InvenItem>();

	/// <summary>
	/// Inventory slots in build order: PartsSlotNum normal slots, then one ADD_SLOT while below
	/// partsSlotMax, then one OVER_SLOT per part beyond capacity. RearrangeSlotPosition relies on
	/// this order.
	/// </summary>
	private List<InvenSlot> slotList = new List<InvenSlot>();

	/// <summary>
	/// Stage-filtered and sorted subset of itemList; its order decides which slot each item lands
	/// in, and its count sizes the visible slot grid in UPGRADE.
	/// </summary>
	private List<InvenItem> currentItemList = new List<InvenItem>();

	private List<InvenSlot> currentSlotList = new List<InvenSlot>();

	/// <summary>
	/// Upgrade materials in the order they were picked, without duplicates; position + 1 is the
	/// number drawn on each item.
	/// </summary>
	private List<InvenItem> combineSelectList = new List<InvenItem>();

	private UIButtonListGroup buttonGroup;

	/// <summary>
	/// -1 stands for no selection; entering UPGRADE from EQUIP moves this value into targetItemID.
	/// </summary>
	private long selectedItemID = -1L;

	/// <summary>
	/// Position of the selection in currentItemList, or -1 when IndexOf finds nothing, including
	/// when the selected part sits on the car.
	/// </summary>
	private int selectedItemListIndex = -1;

	private SORTTYPE sortType;

	private SELLTYPE sellType;

	private int currentCarID = -1;

	/// <summary>
	/// Grade of the displayed car type; a part whose grade is higher cannot be equipped by tap or
	/// drag.
	/// </summary>
	private int currentCarGrade;

	/// <summary>
	/// The part being upgraded. GetItem also searches car slots, so the target may be an equipped
	/// part.
	/// </summary>
	private long targetItemID = -1L;

	private STAGE stage;

	/// <summary>
	/// Start point of the predicted exp bar animation; SetTargetWindow sets it from the target's
	/// level and exp, and ExpBarAnimation moves it each frame so a restarted animation continues
	/// from where the bar is.
	/// </summary>
	private int currentTotalExp = -1;

	/// <summary>
	/// Target's total exp after adding all selected material exp, capped at the total for LevelMax
	/// with zero exp.
	/// </summary>
	private int endTotalExp = -1;

	/// <summary>
	/// Level reached at endTotalExp; OnClickItem refuses further materials once this reaches the
	/// part's LevelMax.
	/// </summary>
	private int targetPartExpectedLevel = -1;

	/// <summary>
	/// Coefficients of the level curve in GetUpgradedParts, read in Start.
	/// </summary>
	private float constantPartsValue1;

	private float constantPartsValue2;

	/// <summary>
	/// Reset in Enter, so the upgrade intro script in OnClickUpgrade plays at most once per visit
	/// to the screen.
	/// </summary>
	private bool partsUpgradeScriptPlayed;

	/// <summary>
	/// Coin price of the current material set, recomputed by CheckUpgradeInfo and checked against
	/// the user's coins in UpgradePart.
	/// </summary>
	private int upgradeCost;

	/// <summary>
	/// Target attributes captured just before the combine request, handed to the result popup in
	/// OnCombinePartsAns for a before and after comparison.
	/// </summary>
	private CarAttributes beforeUpgradeAttr;

	/// <summary>
	/// Kept so the confirm callback in OnClickSlot can close its own popup.
	/// </summary>
	private Popup newPopup;

	/// <summary>
	/// Fee received through SetUnequipCost and shown in the UnequipParts confirmation.
	/// </summary>
	private long unequipCost;

	/// <summary>
	/// Handshake between UnequipParts and SetUnequipCost: the coroutine clears both flags, then
	/// waits until bRecv is set by SetUnequipCost or bTimeout by the loading dialog's timeout.
	/// </summary>
	private bool bRecv;

	private bool bTimeout;

	public void OnPressItem(InvenItem item, bool isPressed)
	{
	}

	/// <summary>
	/// Handles a tap on an inventory item: selects it, refreshes the multi-sell button text, and in
	/// UPGRADE toggles the item as material, advancing the tutorial before the toggle.
	/// </summary>
	public void OnClickItem(InvenItem item)
	{
		UXAudio.OnItemSelect();
		SetSlotSelect(item.GetItemInfo().Itemid);
		// In multi-sell mode the checked count is taken over all of itemList; one or more checked
		// items turn the button into a blue sell button, none brings back the orange
		// selective-sell label.
		if (sellType == SELLTYPE.MULTI)
		{
			int checkedCount = 0;
			foreach (InvenItem invenItem in itemList)
			{
				if (invenItem.IsMultiSellCheckedSlot())
				{
					checkedCount++;
				}
			}
			if (checkedCount > 0)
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
		// Materials are only toggled in UPGRADE; elsewhere the labels are renumbered and the tap
		// ends here.
		if (stage != STAGE.UPGRADE)
		{
			ResetPartsCombineCheckIndex();
			return;
		}
		// Tutorial chain: each tap while tutorialStep is COMBINEPARTSSUCCESS moves tutorialState
		// one step, 3 to 4 pointing at the second candidate, 4 to 5 at the third, 5 to 6 at the
		// upgrade start button. The else-if order makes one tap advance only one step, and
		// currentItemList must hold at least three items for these indices.
		if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS && GameData.Instance.tutorialState == 3)
		{
			GameData.Instance.tutorialState = 4;
			GameObject secondMaterialSlot = currentItemList[1].gameObject.transform.parent.gameObject;
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetActivMainBar(true);
			TextTutorialManager.GetInstance().SetButton(secondMaterialSlot);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ReinforceParts_Title_3"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Context_3"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Action_3"), new Vector3(-320f, 0f, 0f));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), secondMaterialSlot.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial();
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS && GameData.Instance.tutorialState == 4)
		{
			GameData.Instance.tutorialState = 5;
			GameObject thirdMaterialSlot = currentItemList[2].gameObject.transform.parent.gameObject;
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetButton(thirdMaterialSlot);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ReinforceParts_Title_4"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Context_4"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Action_4"), new Vector3(-320f, 0f, 0f));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), thirdMaterialSlot.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial();
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS && GameData.Instance.tutorialState == 5)
		{
			GameData.Instance.tutorialState = 6;
			GameObject upgradeStartButtonObject = GameObject.Find("UpgradeStartButton");
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetButton(upgradeStartButtonObject);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ReinforceParts_Title_5"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Context_5"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Action_5"), new Vector3(320f, 0f, 0f));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), upgradeStartButtonObject.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial();
		}
		// True when the item is not yet a material. Adding is refused once the predicted level has
		// reached LevelMax, while removing is always allowed. For example, with LevelMax 10 and
		// earlier picks predicting level 10, a new pick only shows the max-level notice.
		bool isNewPick = !GetPartsCombineCheck(item);
		if (isNewPick)
		{
			bool atMaxLevel = false;
			InvenItem targetItem = GetItem(targetItemID);
			if (targetItem != null)
			{
				ItemInfo itemInfo = targetItem.GetItemInfo();
				if (itemInfo != null)
				{
					S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
					if (parts != null && targetPartExpectedLevel >= parts.LevelMax)
					{
						atMaxLevel = true;
					}
				}
			}
			if (atMaxLevel)
			{
				PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("parts_upgrade_fail_maxlevel"), 1f);
			}
			else
			{
				SetPartsCombineCheck(item, isNewPick);
				// CheckUpgradeInfo recomputes cost and predicted level, so the next tap sees the
				// updated targetPartExpectedLevel.
				CheckUpgradeInfo();
			}
		}
		else
		{
			SetPartsCombineCheck(item, isNewPick);
			CheckUpgradeInfo();
		}
		ResetPartsCombineCheckIndex();
	}

	public void OnDoubleClickItem(InvenItem item)
	{
	}

	/// <summary>
	/// Marks which car slots accept the dragged part; OnDragReleaseItem clears the marks again
	/// after the drop.
	/// </summary>
	public void OnDragStartItem(InvenItem item)
	{
		S_Part parts = GameData.Instance.GetPartsWithItemInfo(item.GetItemInfo());
		if (parts != null)
		{
			SetCarSlotSettableCheck(parts);
		}
	}

	public void OnDragMoveItem(InvenItem item, Vector3 delta)
	{
	}

	/// <summary>
	/// Handles a drop. Under the hard-coded tutorial step the only accepted move is from the
	/// inventory onto slotArray[1], applied locally; otherwise a drop from a car slot onto the
	/// inventory unequips and a drop from the inventory onto a settable car slot equips, both
	/// through UnequipParts.
	/// </summary>
	public void OnDragReleaseItem(InvenItem item, InvenSlot startSlot, InvenSlot endSlot)
	{
		if ((int)GameData.Instance.tutorialStep == 524288)
		{
			// The tutorial equip writes equip index slotIndex + 1 (2 here) and the car id straight
			// into local item data and raises onUserdataChange, so the screen redraws without a
			// server round trip.
			if (startSlot != null && startSlot.GetType() == InvenSlot.TYPE.PARTS_INVEN_SLOT && endSlot != null && endSlot.GetType() == InvenSlot.TYPE.CAR_SLOT && endSlot.GetSettable() && endSlot == slotArray[1])
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();
				TextTutorialManager.GetInstance().SetActivMainBar(true);
				int slotIndex = GetIndexOfSlot(endSlot);
				IList<ItemInfo> changedItems = new List<ItemInfo>();
				changedItems.Add(item.GetItemInfo().ToBuilder().SetEquipindex(slotIndex + 1)
					.SetEquipcarid(GameData.Instance.carIDInPartsSubScene)
					.Build());
				GameData.Instance.ApplyItemInfo(changedItems);
				GameData.Instance.RehashItemInfo();
				GameEvent.Instance.onUserdataChange();
				// When the script ends the tutorial is closed: step and state reset, scrolling
				// enabled, the pushed tutorial item and car settings popped, and the completion
				// value sent to the server under a loading dialog.
				TextTutorialManager.GetInstance().TutorialScriptPlay("Parts_Upgrade_Tutorial_05", 1, delegate
				{
					TextTutorialManager.GetInstance().ReleaseTutorial();
					GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_COMPLETION_UI_COMMON;
					GameData.Instance.tutorialState = 0;
					scrollView.enabled = true;
					GameData.Instance.PopTutorialItemSetting();
					GameData.Instance.PopTutorialCarSetting();
					GameData.Instance.RehashItemInfo();
					Session.Instance._.Send(MsgUpdateCompletionReq.CreateBuilder().SetUserInfo(UserInfo.CreateBuilder().SetCompletion(917504L)).Build());
					GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE--Enum_Tutorial_ReinforceParts--Enum_Tutorial_AddParts", EnumCompletion.TUTORIAL_COMPLETION_UI_MINIGAMEPARTS);
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
					{
						GameData.Instance.NetworkTimeout();
					});
					ScriptManager.Instance.Reset();
				});
			}
			// The highlight is cleared whether or not the drop was accepted.
			UnsetCarSlotSettableCheck();
		}
		else
		{
			// Unequipping needs a free inventory slot; with none the drop does nothing. Equip
			// index 0 and car id 0 are what the unequip calls in this class send.
			if (startSlot != null && startSlot.GetType() == InvenSlot.TYPE.CAR_SLOT && endSlot != null && endSlot.GetType() == InvenSlot.TYPE.PARTS_INVEN_SLOT && 0 < GameData.Instance.GetNumPartsInventoryEmptySlot())
			{
				bool bChange = false;
				StartCoroutine(UnequipParts(currentCarID, 0, 0, item, startSlot.GetCurrentItem(), bChange));
			}
			else if (startSlot != null && startSlot.GetType() == InvenSlot.TYPE.PARTS_INVEN_SLOT && endSlot != null && endSlot.GetType() == InvenSlot.TYPE.CAR_SLOT && endSlot.GetSettable())
			{
				int slotIndex = GetIndexOfSlot(endSlot);
				// Unity's object-to-bool conversion makes this true only when both slots hold a
				// live item, which marks a replacement and selects the confirmation text in
				// UnequipParts.
				bool bChange = startSlot.GetCurrentItem() && endSlot.GetCurrentItem();
				// The item currently in the destination slot is passed as targetItem; UnequipParts
				// asks for a fee only when it is non-null, so dropping onto an empty slot equips
				// at once.
				StartCoroutine(UnequipParts(currentCarID, slotIndex + 1, GameData.Instance.carIDInPartsSubScene, item, endSlot.GetCurrentItem(), bChange));
			}
			UnsetCarSlotSettableCheck();
		}
	}

	/// <summary>
	/// ADD_SLOT opens a cash confirmation for inventory expansion; LOCK_SLOT asks the server for
	/// the cost of unlocking the car's next slot.
	/// </summary>
	public void OnClickSlot(InvenSlot slot)
	{
		UXAudio.OnItemSelect();
		switch (slot.GetType())
		{
		case InvenSlot.TYPE.ADD_SLOT:
		{
			// Both values come from the server constants: the cash price, and the number of slots
			// one expansion adds, which is inserted into the popup text.
			int inventorySlotExpandCash = (int)GameData.Instance.GetVConst("partsSlotExpandCash");
			int slotsPerExpand = (int)GameData.Instance.GetVConst("stepPartsSlot");
			string message = string.Format(GameData.Instance.GetGameText("popup_slot_expand_text"), slotsPerExpand.ToString());
			newPopup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(message, EnumCost.CASH, inventorySlotExpandCash, delegate(bool bRet)
			{
				if (bRet)
				{
					// Too little cash leaves the confirm popup open and offers the store instead;
					// only with enough cash is it closed and the expand request sent.
					if (GameData.Instance.user.UserInfo.Cash < inventorySlotExpandCash)
					{
						PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_cash"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b)
						{
							if (b)
							{
								PopupManager.GetInstance().AddStorePopup(6);
							}
						});
					}
					else
					{
						newPopup.Close();
						Session.Instance._.Send(MsgExpandSlotReq.CreateBuilder().SetSlotType(1).Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
						{
							GameData.Instance.NetworkTimeout();
						});
					}
				}
			});
			break;
		}
		case InvenSlot.TYPE.LOCK_SLOT:
		{
			CarInfo carInfo = GameData.Instance.GetCarInfo(GameData.Instance.carIDInPartsSubScene);
			// SlotNum + 1 names the next locked slot, e.g. a car with two open slots asks about
			// slot 3.
			Session.Instance._.Send(MsgCarSlotCostReq.CreateBuilder().SetCarInfo(CarInfo.CreateBuilder().SetCarid(carInfo.Carid).SetSlotNum(carInfo.SlotNum + 1)).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
			{
				GameData.Instance.NetworkTimeout();
			});
			break;
		}
		}
	}

	/// <summary>
	/// Tap-to-equip from the inventory. It does nothing under the hard-coded tutorial step, outside
	/// EQUIP, on an empty slot, or when the part's grade exceeds the car's grade.
	/// </summary>
	public void OnClickEquip(InvenSlot slot)
	{
		if ((int)GameData.Instance.tutorialStep == 524288 || stage != STAGE.EQUIP || !(slot != null))
		{
			return;
		}
		InvenItem currentItem = slot.GetCurrentItem();
		if (!(currentItem != null))
		{
			return;
		}
		UXAudio.OnItemSelect();
		S_Part parts = GameData.Instance.GetPartsWithItemInfo(currentItem.GetItemInfo());
		if (parts != null)
		{
			if (currentCarGrade < parts.Grade)
			{
				return;
			}
			bool bChange = false;
			// Slot choice: a car slot already holding the same category is replaced; otherwise the
			// first active empty CAR_SLOT is used; if every open slot is full, slot 0 is replaced.
			// For example, slots 0 and 1 full with other categories and slot 2 empty send equip
			// index 3; bChange is true only when a part is replaced.
			int slotIndex = GetEquipSlotWithSamePartsCategory(parts.Category);
			if (slotIndex < 0)
			{
				slotIndex = -1;
				for (int i = 0; i < slotArray.Length; i++)
				{
					if (slotArray[i].gameObject.activeSelf && slotArray[i].GetType() == InvenSlot.TYPE.CAR_SLOT && !slotArray[i].GetCurrentItem())
					{
						slotIndex = i;
						break;
					}
				}
				if (slotIndex < 0)
				{
					slotIndex = 0;
					bChange = true;
				}
			}
			else
			{
				bChange = true;
			}
			StartCoroutine(UnequipParts(currentCarID, slotIndex + 1, GameData.Instance.carIDInPartsSubScene, currentItem, slotArray[slotIndex].GetCurrentItem(), bChange));
		}
	}

	/// <summary>
	/// Tap-to-unequip from a car slot, refused with an alert when the inventory has no empty slot.
	/// </summary>
	public void OnClickUnequip(InvenSlot slot)
	{
		if (stage != STAGE.EQUIP || !(slot != null))
		{
			return;
		}
		if (GameData.Instance.GetNumPartsInventoryEmptySlot() <= 0)
		{
			PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("popup_unavailable_unequip_parts"), GameData.Instance.GetGameText("popup_common_ok"));
			return;
		}
		InvenItem currentItem = slot.GetCurrentItem();
		if (!(currentItem != null))
		{
			return;
		}
		UXAudio.OnItemSelect();
		S_Part parts = GameData.Instance.GetPartsWithItemInfo(currentItem.GetItemInfo());
		if (parts != null)
		{
			// The item is passed as its own targetItem, so the fee for removing it is always
			// fetched and confirmed before equip index 0 is sent.
			StartCoroutine(UnequipParts(currentCarID, 0, 0, currentItem, currentItem, false));
		}
	}

	public void OnClickChecker(InvenSlot slot)
	{
	}

	/// <summary>
	/// While a girl script is playing, the back button only stops the script and leaves the screen
	/// as it is.
	/// </summary>
	public override void OnClickAndroidBackButton()
	{
		if (ScriptManager.Instance.IsProcessing)
		{
			ScriptManager.Instance.Reset();
		}
		else
		{
			OnClickBack();
		}
	}

	/// <summary>
	/// Prepares the screen each time it opens; buttonGroup must be found before SetData because
	/// SetStage ends in SetSortType, which uses it.
	/// </summary>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		if (GameData.Instance.tutorialStep != EnumCompletion.TUTORIAL_COMPLETION_UI_COMMON)
		{
			TextTutorialManager.GetInstance().SetActiveTouch(true);
		}
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.SHOWROOM);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(value: true);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(base.gameObject, "OnClickBack");
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		// A negative car id means none was chosen, so the player's current car is shown.
		if (GameData.Instance.carIDInPartsSubScene < 0)
		{
			GameData.Instance.carIDInPartsSubScene = GameData.Instance.user.UserInfo.Currentcar;
		}
		touchBlockPanel.gameObject.SetActive(value: false);
		CarInfo carInfo = GameData.Instance.GetCarInfo(GameData.Instance.carIDInPartsSubScene);
		if (carInfo != null)
		{
			// The car render arrives asynchronously and is applied only if a texture was produced.
			StartCoroutine(CarImageManager.Instance.IRenderCarToTexture(carInfo, delegate(Texture tex)
			{
				if (null != tex)
				{
					carTexture.mainTexture = tex;
				}
			}, carTexture.width, carTexture.height, 0.08235294f, 0.3372549f));
		}
		onDragPanel.gameObject.SetActive(value: true);
		stage = STAGE.EQUIP;
		// A missing key defaults to "1", i.e. PERFORMANCE. The stored value must parse as an
		// integer; Exit writes it back through SaveSortType.
		if (!PlayerPrefs.HasKey("PARTS_SORT_TYPE"))
		{
			PlayerPrefs.SetString("PARTS_SORT_TYPE", "1");
		}
		int type = int.Parse(PlayerPrefs.GetString("PARTS_SORT_TYPE"));
		sortType = (SORTTYPE)type;
		buttonGroup = GetComponentInChildren<UIButtonListGroup>();
		buttonGroup.OnButton(type);
		SetData();
		// Puts the background music into its modal state; Exit switches it back the same way.
		GameObject singletoneAudioGO = GameObject.Find("InstanceOf_SingletonAudio");
		if (null != singletoneAudioGO)
		{
			BGMMain bgmMain = singletoneAudioGO.GetComponentInChildren<BGMMain>();
			if (null != bgmMain)
			{
				bgmMain.EnterModal(value: true);
			}
		}
		partsUpgradeScriptPlayed = false;
		yield return null;
	}

	/// <summary>
	/// After the transition, starts the guided step matching tutorialStep or clears any tutorial
	/// overlay, and sets the announce filter for this scene, which Exit resets to SCENE_NONE.
	/// </summary>
	public override IEnumerator OnFinishSceneTransition()
	{
		// Disables scrolling, plays the script, then points a finger at the object named
		// "InvenSlot2" with tutorialState 2.
		if (GameData.Instance.tutorialStep == EnumCompletion.INTRCSUBSCENEPARTSINVEN)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			scrollView.enabled = false;
			TextTutorialManager.GetInstance().SetActivMainBar(true);
			TextTutorialManager.GetInstance().TutorialScriptPlay("Parts_Upgrade_Tutorial_02", 1, delegate
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();
				GameData.Instance.tutorialState = 2;
				GameObject slotObject = GameObject.Find("InvenSlot2");
				TextTutorialManager.GetInstance().SetButton(slotObject);
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), slotObject.transform.localPosition);
				TextTutorialManager.GetInstance().PlayTutorial(0f);
				ScriptManager.Instance.Reset();
			});
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS)
		{
			// Points at the upgrade button, found by its hierarchy path, so OnClickUpgrade
			// continues the chain.
			scrollView.enabled = false;
			GameData.Instance.tutorialState = 2;
			GameObject upgradeButtonObject = GameObject.Find("PartsInfoWindow/UpgradeButton");
			TextTutorialManager.GetInstance().SetButton(upgradeButtonObject);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ReinforceParts_Title_1"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Context_1"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Action_1"), new Vector3(0f, 0f, 0f));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), upgradeButtonObject.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial();
		}
		else
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.SCENE_PARTSUGRADE);
		yield return null;
	}

	/// <summary>
	/// Leaves the screen: saves the sort, restores music, and destroys every object built for the
	/// visit.
	/// </summary>
	public override void Exit()
	{
		GameData.Instance.SaveSortType("PARTS_SORT_TYPE", (int)sortType);
		GameObject audioObject = GameObject.Find("InstanceOf_SingletonAudio");
		if (null != audioObject)
		{
			BGMMain bgmMain = audioObject.GetComponentInChildren<BGMMain>();
			if (null != bgmMain)
			{
				bgmMain.EnterModal(value: false);
			}
		}
		// Without this removal, a later user data change would still call SetData on this closed
		// screen.
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.SCENE_NONE);
		DestroySlot();
		DestroyItem();
		DestroyCarSlotItem();
		DestoryOnDragItem();
		onDragPanel.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Writes the same four localized attribute captions into the parts, car, target and source
	/// panels; called once from Start.
	/// </summary>
	private void SetLabels()
	{
		string maxSpeedText = GameData.Instance.GetGameText("attribMaxSpd");
		string accelerationText = GameData.Instance.GetGameText("attribAcc");
		string stabilityText = GameData.Instance.GetGameText("attribStability");
		string driftText = GameData.Instance.GetGameText("attribDrift");
		partsInfoAccelerationTagLabel.text = accelerationText;
		partsInfoDriftTagLabel.text = driftText;
		partsInfoMaxSpeedTagLabel.text = maxSpeedText;
		partsInfoStabilityTagLabel.text = stabilityText;
		carInfoAccelerationTagLabel.text = accelerationText;
		carInfoDriftTagLabel.text = driftText;
		carInfoMaxSpeedTagLabel.text = maxSpeedText;
		carInfoStabilityTagLabel.text = stabilityText;
		targetAccelerationTagLabel.text = accelerationText;
		targetDriftTagLabel.text = driftText;
		targetMaxSpeedTagLabel.text = maxSpeedText;
		targetStabilityTagLabel.text = stabilityText;
		sourceAccelerationTagLabel.text = accelerationText;
		sourceDriftTagLabel.text = driftText;
		sourceMaxSpeedTagLabel.text = maxSpeedText;
		sourceStabilityTagLabel.text = stabilityText;
	}

	private void Start()
	{
		SetLabels();
		// Each call passes the key and a number, 0.13 or 0.172, to GetVConstNumber; the results
		// scale the level curve in GetUpgradedParts.
		constantPartsValue1 = (float)GameData.Instance.GetVConstNumber("constantPartsValue1", 0.13);
		constantPartsValue2 = (float)GameData.Instance.GetVConstNumber("constantPartsValue2", 0.172);
	}

	/// <summary>
	/// Unity's null checks skip slots already destroyed; Destroy takes effect at the end of the
	/// frame, and the list is cleared so no stale references stay.
	/// </summary>
	private void DestroySlot()
	{
		if (slotList == null || slotList.Count == 0)
		{
			return;
		}
		foreach (InvenSlot slot in slotList)
		{
			if (slot != null && slot.gameObject != null)
			{
				Object.Destroy(slot.gameObject);
			}
		}
		slotList.Clear();
	}

	private void DestroyItem()
	{
		if (itemList == null || itemList.Count == 0)
		{
			return;
		}
		foreach (InvenItem item in itemList)
		{
			if (item != null && item.gameObject != null)
			{
				Object.Destroy(item.gameObject);
			}
		}
		itemList.Clear();
	}

	/// <summary>
	/// Car slot items are created by SetCarInfoWindow and are not in itemList, so they are
	/// destroyed here and each slot is emptied.
	/// </summary>
	private void DestroyCarSlotItem()
	{
		foreach (InvenSlot carSlot in slotArray)
		{
			InvenItem currentItem = carSlot.GetCurrentItem();
			if (currentItem != null)
			{
				Object.Destroy(currentItem.gameObject);
				carSlot.SetItem(null);
			}
		}
	}

	/// <summary>
	/// Destroys every object parented under onDragPanel. Unity destroys them at the end of the
	/// frame, so childCount and GetChild stay stable during the loop.
	/// </summary>
	private void DestoryOnDragItem()
	{
		if (null == onDragPanel.transform)
		{
			return;
		}
		for (int i = 0; i < onDragPanel.transform.childCount; i++)
		{
			if (null != onDragPanel.transform.GetChild(i))
			{
				Object.Destroy(onDragPanel.transform.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Every request in this class opens a loading dialog; this event handler closes it and redraws
	/// with the new data.
	/// </summary>
	private void OnUserdataChange()
	{
		LoadingDialog.Instance.EndLoad();
		SetData();
	}

	/// <summary>
	/// Rebuilds the screen from GameData. Slots are rebuilt only when their count changes, items
	/// every time, and multi-sell mode is switched off.
	/// </summary>
	private void SetData()
	{
		DestoryOnDragItem();
		SetCarInfoWindow(GameData.Instance.carIDInPartsSubScene);
		// The expected slot count is normal slots, plus one ADD slot while below partsSlotMax,
		// plus overflow slots. For example PartsSlotNum 20, partsSlotMax 50 and 23 unequipped
		// parts give 20 + 1 + 3 = 24.
		int slotCount = GameData.Instance.user.UserInfo.PartsSlotNum;
		int overPartsCount = GetOverPartsCount();
		int partsSlotMax = (int)GameData.Instance.GetVConst("partsSlotMax");
		if (slotCount < partsSlotMax)
		{
			slotCount++;
		}
		int totalSlotCount = slotCount + overPartsCount;
		sellType = SELLTYPE.ONLYONE;
		sellInfoLabel.text = GameData.Instance.GetGameText("selective_sell");
		sellBackSprite.spriteName = "btn5_orange_dark";
		foreach (InvenItem item in itemList)
		{
			item.ShowChecker(false);
		}
		if (slotList.Count != totalSlotCount)
		{
			// The selection is cleared while the old slots still exist, since SetSlotList destroys
			// them.
			SetSlotSelect(-1L);
			SetSlotList();
			SetItemList();
		}
		else
		{
			SetItemList();
		}
		// Re-entering the current stage applies the new lists, layout, sort and selection.
		SetStage(stage);
	}

	/// <summary>
	/// The ADD slot must come before the overflow slots, since RearrangeSlotPosition starts the
	/// overflow block on a new row.
	/// </summary>
	private void SetSlotList()
	{
		DestroySlot();
		int partsSlotNum = GameData.Instance.user.UserInfo.PartsSlotNum;
		int overPartsCount = GetOverPartsCount();
		int partsSlotMax = (int)GameData.Instance.GetVConst("partsSlotMax");
		for (int i = 0; i < partsSlotNum; i++)
		{
			GameObject slotObject = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenSlot")) as GameObject;
			slotObject.transform.parent = scrollView.transform;
			slotObject.transform.localScale = Vector3.one;
			InvenSlot slot = slotObject.GetComponent<InvenSlot>();
			slot.SetSize(128, 128);
			slot.SetData(this, InvenSlot.TYPE.PARTS_INVEN_SLOT);
			slotList.Add(slot);
		}
		if (partsSlotNum < partsSlotMax)
		{
			GameObject slotObject = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenSlot")) as GameObject;
			slotObject.transform.parent = scrollView.transform;
			slotObject.transform.localScale = Vector3.one;
			InvenSlot slot = slotObject.GetComponent<InvenSlot>();
			slot.SetSize(128, 128);
			slot.SetData(this, InvenSlot.TYPE.ADD_SLOT);
			slotList.Add(slot);
		}
		for (int j = 0; j < overPartsCount; j++)
		{
			GameObject slotObject = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenSlot")) as GameObject;
			slotObject.transform.parent = scrollView.transform;
			slotObject.transform.localScale = Vector3.one;
			slotObject.name = "OverSlot_" + j;
			InvenSlot slot = slotObject.GetComponent<InvenSlot>();
			slot.SetSize(128, 128);
			slot.SetData(this, InvenSlot.TYPE.OVER_SLOT);
			slotList.Add(slot);
		}
	}

	/// <summary>
	/// Creates one InvenItem per part with Equipindex &lt;= 0 and leaves itemList empty if the car
	/// is missing. Items are not placed here; RearrangeItemPosition assigns them to slots.
	/// </summary>
	private void SetItemList()
	{
		DestroyItem();
		CarInfo carInfo = GameData.Instance.GetCarInfo(currentCarID);
		if (carInfo == null)
		{
			return;
		}
		S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);
		Color overGradeColor = new Color(0.75686276f, 0.36862746f, 0.36862746f, 1f);
		// Dictionary enumeration order is unspecified, so the list is only put in order later by
		// SortItemList.
		foreach (KeyValuePair<int, ItemInfo> entry in GameData.Instance.itemArray)
		{
			ItemInfo itemInfo = entry.Value;
			S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
			if (GameData.Instance.GetParts(itemInfo.Itemtype) != null && itemInfo.Equipindex <= 0)
			{
				GameObject itemObject = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenItem")) as GameObject;
				InvenItem invenItem = itemObject.GetComponent<InvenItem>();
				invenItem.SetData(this, itemInfo);
				invenItem.SetSize(128, 128);
				invenItem.SetDragEnable(enable: true);
				// Parts above the car's grade get a reddish tint; RearrangeItemPosition later
				// treats a white tint as equippable, so the tint also acts as the equip flag.
				invenItem.SetItemTextureColor((carType.Grade >= parts.Grade) ? Color.white : overGradeColor);
				itemList.Add(invenItem);
			}
		}
	}

	/// <summary>
	/// In EQUIP every slot is shown and the normal ones become PARTS_INVEN_SLOT, the type the drag
	/// code accepts; in UPGRADE normal slots become NORMAL and only the first numSlot slots stay
	/// active, so five candidate materials show slots 0 to 4.
	/// </summary>
	private void SetCurrentSlotList(int numSlot)
	{
		currentSlotList.Clear();
		switch (stage)
		{
		case STAGE.EQUIP:
			foreach (InvenSlot slot in slotList)
			{
				slot.gameObject.SetActive(value: true);
				if (slot.GetType() != InvenSlot.TYPE.ADD_SLOT && slot.GetType() != InvenSlot.TYPE.OVER_SLOT)
				{
					slot.SetSlotType(InvenSlot.TYPE.PARTS_INVEN_SLOT);
				}
				currentSlotList.Add(slot);
			}
			break;
		case STAGE.UPGRADE:
			{
				for (int i = 0; i < slotList.Count; i++)
				{
					if (slotList[i].GetType() != InvenSlot.TYPE.ADD_SLOT && slotList[i].GetType() != InvenSlot.TYPE.OVER_SLOT)
					{
						slotList[i].SetSlotType(InvenSlot.TYPE.NORMAL);
					}
					if (i < numSlot)
					{
						slotList[i].gameObject.SetActive(value: true);
						currentSlotList.Add(slotList[i]);
					}
					else
					{
						slotList[i].gameObject.SetActive(value: false);
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Fills currentItemList for the stage and returns its count, which SetStage passes to
	/// SetCurrentSlotList. Both branches clear the material picks first.
	/// </summary>
	private int SetCurrentItemList()
	{
		currentItemList.Clear();
		int result = 0;
		switch (stage)
		{
		case STAGE.EQUIP:
			{
				ClearPartsCombineList();
				foreach (InvenItem item in itemList)
				{
					item.gameObject.SetActive(value: true);
					currentItemList.Add(item);
					result++;
				}
				break;
			}
		case STAGE.UPGRADE:
			{
				ClearPartsCombineList();
				// Candidates share the target's category and exclude the target itself; others are
				// hidden. If the target's info is missing, nothing is shown and 0 is returned.
				ItemInfo itemInfo = GameData.Instance.GetItemInfo(targetItemID);
				if (itemInfo != null)
				{
					S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
					foreach (InvenItem item in itemList)
					{
						S_Part materialParts = GameData.Instance.GetParts(item.GetItemInfo().Itemtype);
						if (targetItemID != item.GetItemInfo().Itemid && materialParts.Category == parts.Category)
						{
							item.gameObject.SetActive(value: true);
							currentItemList.Add(item);
							result++;
						}
						else
						{
							item.gameObject.SetActive(value: false);
						}
					}
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Switches the visible panel and rebuilds the stage's lists. The item list must be built
	/// before the slot list because its count sizes the slots in UPGRADE, and layout and sort must
	/// precede the selection so the highlight lands on the right slot.
	/// </summary>
	private void SetStage(STAGE _stage)
	{
		STAGE prevStage = stage;
		stage = _stage;
		InvenItem invenItem = null;
		switch (stage)
		{
		case STAGE.EQUIP:
		{
			equipObject.SetActive(value: true);
			upgradeObject.SetActive(value: false);
			upgradeNotice.SetActive(value: false);
			overNotice.SetActive(value: false);
			int numSlot = SetCurrentItemList();
			SetCurrentSlotList(numSlot);
			// Candidate for the explicit reselection below: the selected item when staying in
			// EQUIP, the former target when coming back from UPGRADE.
			if (prevStage == STAGE.EQUIP)
			{
				invenItem = GetItem(selectedItemID);
			}
			else if (prevStage == STAGE.UPGRADE)
			{
				invenItem = GetItem(targetItemID);
			}
			break;
		}
		case STAGE.UPGRADE:
		{
			equipObject.SetActive(value: false);
			upgradeObject.SetActive(value: true);
			upgradeNotice.SetActive(value: true);
			overNotice.SetActive(value: false);
			// The selected part becomes the upgrade target and the selection is emptied, so the
			// source panel starts blank.
			if (prevStage == STAGE.EQUIP)
			{
				targetItemID = selectedItemID;
				selectedItemID = -1L;
			}
			int numSlot = SetCurrentItemList();
			SetCurrentSlotList(numSlot);
			SetTargetWindow(GetItem(targetItemID));
			CheckUpgradeInfo();
			break;
		}
		}
		RearrangeSlotPosition();
		RearrangeItemPosition();
		SetSortType(sortType);
		// Multi-sell needs at least two items; SetPartsInfoWindow enables the button again
		// whenever it shows an item.
		if (itemList.Count < 2)
		{
			CommonFunction.SetButtonEnabled(multiSellButton, enabled: false);
		}
		// Only when tutorialStep is not TUTORIAL_COMPLETION_UI_COMMON is the candidate, or else
		// the first visible item, selected explicitly; otherwise only SetSortType's reselection of
		// selectedItemID applies.
		if (GameData.Instance.tutorialStep != EnumCompletion.TUTORIAL_COMPLETION_UI_COMMON)
		{
			if (invenItem == null && currentItemList.Count > 0)
			{
				invenItem = currentItemList[0];
			}
			if (invenItem != null)
			{
				SetSlotSelect(invenItem.GetItemInfo().Itemid);
			}
		}
	}

	/// <summary>
	/// After sorting, the items are reassigned to slots and the selection is reapplied so the
	/// highlight follows the item to its new slot.
	/// </summary>
	private void SetSortType(SORTTYPE _sortType)
	{
		sortType = _sortType;
		buttonGroup.OnButton((int)_sortType);
		SortItemList(sortType, currentItemList);
		RearrangeItemPosition();
		SetSlotSelect(selectedItemID);
	}

	/// <summary>
	/// Lays out currentSlotList on a four-column grid with x = column * 153 - 226 and y = 200 - 145
	/// * row; for example index 5 is column 1, row 1, at (-73, 55). Overflow slots start on their
	/// own row below a notice.
	/// </summary>
	private void RearrangeSlotPosition()
	{
		bool overNoticePlaced = false;
		float posY = 0f;
		int rowPadding = 0;
		for (int i = 0; i < currentSlotList.Count; i++)
		{
			int column = (i + rowPadding) % 4;
			int row = (i + rowPadding) / 4;
			posY = row * -145f + 200f;
			if (currentSlotList[i].GetType() == InvenSlot.TYPE.OVER_SLOT)
			{
				if (!overNoticePlaced)
				{
					overNoticePlaced = true;
					overNotice.SetActive(value: true);
					// The first over-capacity slot always starts a new row. rowPadding pads the running
					// index up to the next multiple of 4. If six normal slots come first, rowPadding
					// becomes 2, and the over slot lands at index 8, which is the start of row 2.
					if (column > 0)
					{
						rowPadding = 4 - column;
					}
					column = (i + rowPadding) % 4;
					row = (i + rowPadding) / 4;
					posY = row * -145f + 200f;
					overNotice.transform.localPosition = new Vector3(0f, posY, 0f);
				}
				// Overflow slots sit a further 150 lower to leave room for the notice, and the
				// padding from the first one applies to all later ones.
				posY -= 150f;
			}
			currentSlotList[i].gameObject.transform.localPosition = new Vector3(column * 153f - 226f, posY, 1f);
		}
		// The upgrade notice is placed 135 units below whichever row was laid out last. An empty
		// slot list leaves posY at 0, so the notice sits at y = -135.
		upgradeNotice.transform.localPosition = new Vector3(0f, posY - 135f, 0f);
		scrollView.ResetPosition();
	}

	/// <summary>
	/// Walks the visible slots in order, skipping only the ADD slot, and gives each the next item
	/// or null; overflow slots therefore hold the parts beyond capacity.
	/// </summary>
	private void RearrangeItemPosition()
	{
		int itemIndex = 0;
		for (int i = 0; i < currentSlotList.Count; i++)
		{
			if (currentSlotList[i].GetType() != InvenSlot.TYPE.ADD_SLOT)
			{
				if (itemIndex < currentItemList.Count)
				{
					currentSlotList[i].SetItem(currentItemList[itemIndex]);
					currentSlotList[i].SetPartsEquipEnable(currentItemList[itemIndex].GetItemTextureColor().Equals(Color.white));
				}
				else
				{
					currentSlotList[i].SetItem(null);
				}
				itemIndex++;
			}
		}
	}

	/// <summary>
	/// Sorts in place, highest first for every key, since each comparison compares b to a. Each
	/// sort type uses its own key first and the other three as tie-breakers: PERFORMANCE puts a
	/// part with 120 performance before one with 90, and on equal performance the higher level
	/// first. List.Sort is not stable, so items equal on all keys may swap.
	/// </summary>
	private void SortItemList(SORTTYPE sortType, List<InvenItem> list)
	{
		int result = 0;
		switch (sortType)
		{
		case SORTTYPE.PERFORMANCE:
			list.Sort(delegate(InvenItem a, InvenItem b)
			{
				ItemInfo infoA = a.GetItemInfo();
				S_Part partsA = GameData.Instance.GetParts(infoA.Itemtype);
				ItemInfo infoB = b.GetItemInfo();
				S_Part partsB = GameData.Instance.GetParts(infoB.Itemtype);
				result = CommonFunction.CalculatePerformance(infoB.Attributes).CompareTo(CommonFunction.CalculatePerformance(infoA.Attributes));
				if (result == 0)
				{
					result = infoB.ItemLevel.CompareTo(infoA.ItemLevel);
				}
				if (result == 0)
				{
					result = partsB.Grade.CompareTo(partsA.Grade);
				}
				if (result == 0)
				{
					result = partsB.Category.CompareTo(partsA.Category);
				}
				return result;
			});
			break;
		case SORTTYPE.GRADE:
			list.Sort(delegate(InvenItem a, InvenItem b)
			{
				ItemInfo infoA = a.GetItemInfo();
				S_Part partsA = GameData.Instance.GetParts(infoA.Itemtype);
				ItemInfo infoB = b.GetItemInfo();
				S_Part partsB = GameData.Instance.GetParts(infoB.Itemtype);
				result = partsB.Grade.CompareTo(partsA.Grade);
				if (result == 0)
				{
					result = infoB.ItemLevel.CompareTo(infoA.ItemLevel);
				}
				if (result == 0)
				{
					result = CommonFunction.CalculatePerformance(infoB.Attributes).CompareTo(CommonFunction.CalculatePerformance(infoA.Attributes));
				}
				if (result == 0)
				{
					result = partsB.Category.CompareTo(partsA.Category);
				}
				return result;
			});
			break;
		case SORTTYPE.LEVEL:
			list.Sort(delegate(InvenItem a, InvenItem b)
			{
				ItemInfo infoA = a.GetItemInfo();
				S_Part partsA = GameData.Instance.GetParts(infoA.Itemtype);
				ItemInfo infoB = b.GetItemInfo();
				S_Part partsB = GameData.Instance.GetParts(infoB.Itemtype);
				result = infoB.ItemLevel.CompareTo(infoA.ItemLevel);
				if (result == 0)
				{
					result = partsB.Grade.CompareTo(partsA.Grade);
				}
				if (result == 0)
				{
					result = CommonFunction.CalculatePerformance(infoB.Attributes).CompareTo(CommonFunction.CalculatePerformance(infoA.Attributes));
				}
				if (result == 0)
				{
					result = partsB.Category.CompareTo(partsA.Category);
				}
				return result;
			});
			break;
		case SORTTYPE.CATEGORY:
			list.Sort(delegate(InvenItem a, InvenItem b)
			{
				ItemInfo infoA = a.GetItemInfo();
				S_Part partsA = GameData.Instance.GetParts(infoA.Itemtype);
				ItemInfo infoB = b.GetItemInfo();
				S_Part partsB = GameData.Instance.GetParts(infoB.Itemtype);
				result = partsB.Category.CompareTo(partsA.Category);
				if (result == 0)
				{
					result = infoB.ItemLevel.CompareTo(infoA.ItemLevel);
				}
				if (result == 0)
				{
					result = partsB.Grade.CompareTo(partsA.Grade);
				}
				if (result == 0)
				{
					result = CommonFunction.CalculatePerformance(infoB.Attributes).CompareTo(CommonFunction.CalculatePerformance(infoA.Attributes));
				}
				return result;
			});
			break;
		}
		// The toggle is set even for NONE or COUNT, which leave the list unsorted.
		toggleGroup.SetToggleOn((int)sortType);
	}

	/// <summary>
	/// Shows the car's grade, name, level and three attribute sets, then rebuilds its four slots.
	/// If the car is missing nothing is updated and currentCarGrade keeps its previous value.
	/// </summary>
	private void SetCarInfoWindow(int carID)
	{
		currentCarID = carID;
		CarInfo carInfo = GameData.Instance.GetCarInfo(currentCarID);
		if (carInfo != null)
		{
			S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);
			currentCarGrade = carType.Grade;
			// Three totals from GetCarTotalAttribute, differing in passenger and flag arguments:
			// the first fills the car column, the second the parts column, the third the total
			// column and the headline performance.
			CarAttributes carAttribute = GameData.Instance.GetCarTotalAttribute(currentCarID, GameData.Instance.user.UserInfo.PassengerGirl, true, false, true, true, true, true);
			CarAttributes partsAttribute = GameData.Instance.GetCarTotalAttribute(currentCarID, -1, false, true, false, false, false, false);
			CarAttributes totalAttribute = GameData.Instance.GetCarTotalAttribute(currentCarID, GameData.Instance.user.UserInfo.PassengerGirl, true, true, true, true, true, true);
			carGradeBar.SetNumStar(currentCarGrade);
			carGradeBarInfo.SetNumStar(currentCarGrade);
			carInfoPerformanceLabel.text = CommonFunction.CalculatePerformance(totalAttribute).ToString();
			carInfoCarPerformanceLabel.text = CommonFunction.CalculatePerformance(carAttribute).ToString();
			carInfoCarMaxSpeedLabel.text = carAttribute.AttribMaxSpd.ToString();
			carInfoCarAccelerationLabel.text = carAttribute.AttribAcc.ToString();
			carInfoCarStabilityLabel.text = carAttribute.AttribStability.ToString();
			carInfoCarDriftLabel.text = carAttribute.AttribDrift.ToString();
			carInfoLevelLabel.text = $"LV{carInfo.UpgradeLevel}";
			GameData.Instance.GetCarNameWithPostfix(carInfo, carInfoNameLabel);
			// "+#;-#;+0" always prints a sign: 15 gives "+15", -3 gives "-3" and 0 gives "+0".
			carInfoPartsPerformanceLabel.text = CommonFunction.CalculatePerformance(partsAttribute).ToString("+#;-#;+0");
			carInfoPartsMaxSpeedLabel.text = partsAttribute.AttribMaxSpd.ToString("+#;-#;+0");
			carInfoPartsAccelerationLabel.text = partsAttribute.AttribAcc.ToString("+#;-#;+0");
			carInfoPartsStabilityLabel.text = partsAttribute.AttribStability.ToString("+#;-#;+0");
			carInfoPartsDriftLabel.text = partsAttribute.AttribDrift.ToString("+#;-#;+0");
			CommonFunction.SetLabelColorByValue(carInfoPartsPerformanceLabel, true);
			CommonFunction.SetLabelColorByValue(carInfoPartsMaxSpeedLabel, true);
			CommonFunction.SetLabelColorByValue(carInfoPartsAccelerationLabel, true);
			CommonFunction.SetLabelColorByValue(carInfoPartsStabilityLabel, true);
			CommonFunction.SetLabelColorByValue(carInfoPartsDriftLabel, true);
			carInfoTotalPerformanceLabel.text = CommonFunction.CalculatePerformance(totalAttribute).ToString();
			carInfoTotalMaxSpeedLabel.text = totalAttribute.AttribMaxSpd.ToString();
			carInfoTotalAccelerationLabel.text = totalAttribute.AttribAcc.ToString();
			carInfoTotalStabilityLabel.text = totalAttribute.AttribStability.ToString();
			carInfoTotalDriftLabel.text = totalAttribute.AttribDrift.ToString();
			// Labels mark whether this is the player's current car and whether it is exhibited.
			inUseLabel.enabled = (GameData.Instance.user.UserInfo.Currentcar == currentCarID);
			exhibitLabel.enabled = carInfo.IsExhibited;
			int typeSlotCount = carType.Slot;
			int slotNum = carInfo.SlotNum;
			DestroyCarSlotItem();
			// Per slot index: at or beyond the car type's slot count the slot is CLOSED; below it
			// but at or past SlotNum it is LOCK and can be tapped to unlock; otherwise it is a
			// CAR_SLOT filled from partOfCar, keyed by car id and 1-based equip index. For example
			// Slot 3 and SlotNum 2 give two car slots, one lock slot and one closed slot.
			for (int i = 0; i < 4; i++)
			{
				if (i >= typeSlotCount)
				{
					slotArray[i].SetData(this, InvenSlot.TYPE.CLOSED_SLOT);
					slotArray[i].gameObject.SetActive(value: true);
					continue;
				}
				slotArray[i].gameObject.SetActive(value: true);
				if (i >= slotNum)
				{
					slotArray[i].SetData(this, InvenSlot.TYPE.LOCK_SLOT);
					continue;
				}
				slotArray[i].SetData(this, InvenSlot.TYPE.CAR_SLOT);
				if (GameData.Instance.partOfCar.TryGetValue(carID, out var partsByIndex) && partsByIndex.TryGetValue(i + 1, out var equippedInfo))
				{
					GameObject itemObject = Object.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenItem")) as GameObject;
					InvenItem invenItem = itemObject.GetComponent<InvenItem>();
					invenItem.SetData(this, equippedInfo);
					invenItem.SetSize(128, 128);
					invenItem.restriction = UIDragDropItem.Restriction.None;
					slotArray[i].SetItem(invenItem);
				}
			}
			return;
		}
	}

	/// <summary>
	/// Fills the part info panel in EQUIP, or clears it and disables sell and upgrade when item is
	/// null.
	/// </summary>
	private void SetPartsInfoWindow(InvenItem item)
	{
		if (item == null)
		{
			partsInfoNameLabel.text = string.Empty;
			partsInfoGradeBar.SetNumStar(0);
			partsInfoLevelLabel.text = string.Empty;
			partsInfoMaxLevelLabel.text = string.Empty;
			partsInfoExpPercentLabel.text = "0%";
			partsInfoExpGaugeSprite.fillAmount = 0f;
			partsInfoPerformanceLabel.text = string.Empty;
			partsInfoAccelerationLabel.text = string.Empty;
			partsInfoDriftLabel.text = string.Empty;
			partsInfoMaxSpeedLabel.text = string.Empty;
			partsInfoStabilityLabel.text = string.Empty;
			effectLabel.text = string.Empty;
			restrictLabel.enabled = false;
			restrictSprite.enabled = false;
			CommonFunction.SetButtonEnabled(sellButton, enabled: false);
			sellPriceLabel.text = "0";
			partsInfoPartsTexture.enabled = false;
			partsInfoPartsTexture.mainTexture = null;
			CommonFunction.SetButtonEnabled(upgradeButton, enabled: false);
			effectInfoObject.SetActive(value: false);
			setEffectViewer.SetActive(value: false);
			setEffectButton.SetActive(value: false);
			return;
		}
		setEffectButton.SetActive(value: false);
		effectInfoObject.SetActive(value: false);
		ItemInfo itemInfo = item.GetItemInfo();
		S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
		CarAttributes attributes = itemInfo.Attributes;
		partsInfoPartsTexture.enabled = true;
		partsInfoPartsTexture.mainTexture = item.GetItemTexture();
		CommonFunction.SetButtonEnabled(upgradeButton, enabled: true);
		SetPartsEffect(parts);
		partsInfoNameLabel.text = GameData.Instance.GetContentText(parts.Name);
		partsInfoGradeBar.SetNumStar(parts.Grade);
		S_PartLevel partLevel = GameData.Instance.GetPartLevel(parts, itemInfo.ItemLevel);
		// Exp fill is current exp over the level's requirement, e.g. 30 of 120 gives 0.25 and
		// "25%"; the percentage is truncated toward zero.
		float expRatio = (float)itemInfo.ItemExp / (float)partLevel.Exp;
		partsInfoLevelLabel.text = "LV" + itemInfo.ItemLevel;
		partsInfoMaxLevelLabel.text = "LV" + parts.LevelMax;
		partsInfoExpPercentLabel.text = ((int)(expRatio * 100f)).ToString() + "%";
		partsInfoExpGaugeSprite.fillAmount = expRatio;
		partsInfoPerformanceLabel.text = CommonFunction.CalculatePerformance(attributes).ToString();
		partsInfoAccelerationLabel.text = attributes.AttribAcc.ToString("+#;-#;+0");
		partsInfoDriftLabel.text = attributes.AttribDrift.ToString("+#;-#;+0");
		partsInfoMaxSpeedLabel.text = attributes.AttribMaxSpd.ToString("+#;-#;+0");
		partsInfoStabilityLabel.text = attributes.AttribStability.ToString("+#;-#;+0");
		CommonFunction.SetLabelColorByValue(partsInfoPerformanceLabel, true);
		CommonFunction.SetLabelColorByValue(partsInfoAccelerationLabel, true);
		CommonFunction.SetLabelColorByValue(partsInfoDriftLabel, true);
		CommonFunction.SetLabelColorByValue(partsInfoMaxSpeedLabel, true);
		CommonFunction.SetLabelColorByValue(partsInfoStabilityLabel, true);
		// In multi-sell mode single sell and upgrade stay disabled while the multi-sell button is
		// enabled to confirm.
		if (sellType == SELLTYPE.MULTI)
		{
			CommonFunction.SetButtonEnabled(sellButton, enabled: false);
			CommonFunction.SetButtonEnabled(upgradeButton, enabled: false);
		}
		else
		{
			CommonFunction.SetButtonEnabled(sellButton, enabled: true);
			CommonFunction.SetButtonEnabled(upgradeButton, enabled: true);
		}
		CommonFunction.SetButtonEnabled(multiSellButton, enabled: true);
		// The sell price comes from the level table and is printed with group separators by "N0".
		sellPriceLabel.text = partLevel.SellPrice.ToString("N0");
		restrictLabel.enabled = true;
		restrictSprite.enabled = true;
		restrictLabel.text = string.Format(GameData.Instance.GetGameText("parts_equip_restriction"), parts.Grade);
	}

	/// <summary>
	/// Shows the set viewer when the part belongs to a set and an effect line when it has a
	/// function; the viewer sits at y 2 with the effect line and at y 38 without it.
	/// </summary>
	private void SetPartsEffect(S_Part sPart)
	{
		if (sPart.HasSetid)
		{
			setEffectButton.SetActive(value: true);
			setEffectViewer.SetActive(value: true);
			setEffectViewer.GetComponent<SetEffectViewer>().SetData(currentCarID, sPart.Setid, 3);
		}
		else
		{
			setEffectViewer.SetActive(value: false);
		}
		if (sPart.HasFunctionIdx)
		{
			effectInfoObject.SetActive(value: true);
			// The text key is "PartsEffectText_" plus the index padded to two digits, e.g. 7 gives
			// "PartsEffectText_07"; FunctionAmount is shown times 100, so 0.25 appears as 25.
			effectLabel.text = string.Format(GameData.Instance.GetGameText("PartsEffectText_" + sPart.FunctionIdx.ToString("00")), (sPart.FunctionAmount * 100f).ToString());
			setEffectViewer.transform.localPosition = new Vector3(-140f, 2f, 0f);
		}
		else
		{
			setEffectViewer.transform.localPosition = new Vector3(-140f, 38f, 0f);
			effectInfoObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Fills the upgrade target panel; a null item leaves it as it was. Both gauges start at the
	/// current exp fill, and currentTotalExp is set as the start of the predicted-exp animation.
	/// </summary>
	private void SetTargetWindow(InvenItem item)
	{
		if (item != null)
		{
			ItemInfo itemInfo = item.GetItemInfo();
			S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
			CarAttributes attributes = itemInfo.Attributes;
			targetPartsTexture.enabled = true;
			targetPartsTexture.mainTexture = item.GetItemTexture();
			targetNameLabel.text = GameData.Instance.GetContentText(parts.Name);
			targetGradeBar.SetNumStar(parts.Grade);
			S_PartLevel partLevel = GameData.Instance.GetPartLevel(parts, itemInfo.ItemLevel);
			float expRatio = (float)itemInfo.ItemExp / (float)partLevel.Exp;
			targetBeforeLevelLabel.text = "Lv." + itemInfo.ItemLevel;
			targetLevelMaxLabel.text = "(" + GameData.Instance.GetGameText("max") + "Lv." + parts.LevelMax + ")";
			targetGauge1Sprite.fillAmount = expRatio;
			targetGauge2Sprite.fillAmount = expRatio;
			currentTotalExp = GameData.Instance.PartsLevelAndCurrentExpToTotalExp(parts, itemInfo.ItemLevel, itemInfo.ItemExp);
			targetPerformanceLabel.text = CommonFunction.CalculatePerformance(attributes).ToString();
			targetAccelerationLabel.text = attributes.AttribAcc.ToString("+#;-#;+0");
			targetDriftLabel.text = attributes.AttribDrift.ToString("+#;-#;+0");
			targetMaxSpeedLabel.text = attributes.AttribMaxSpd.ToString("+#;-#;+0");
			targetStabilityLabel.text = attributes.AttribStability.ToString("+#;-#;+0");
			CommonFunction.SetLabelColorByValue(targetPerformanceLabel, true);
			CommonFunction.SetLabelColorByValue(targetAccelerationLabel, true);
			CommonFunction.SetLabelColorByValue(targetDriftLabel, true);
			CommonFunction.SetLabelColorByValue(targetMaxSpeedLabel, true);
			CommonFunction.SetLabelColorByValue(targetStabilityLabel, true);
			CommonFunction.SetButtonEnabled(sellButton, enabled: true);
			sellPriceLabel.text = parts.SellPrice.ToString("N0");
			if (parts.HasFunctionIdx)
			{
				targetEffectLabel.text = string.Format(GameData.Instance.GetGameText("PartsEffectText_" + parts.FunctionIdx.ToString("00")), (parts.FunctionAmount * 100f).ToString());
			}
			else
			{
				targetEffectLabel.text = "-";
			}
			// The restriction line is shown only for parts with a positive Restriction.
			if (parts.Restriction > 0)
			{
				targetRestrictLabel.enabled = true;
				targetRestrictSprite.enabled = true;
				targetRestrictLabel.text = string.Format(GameData.Instance.GetGameText("parts_equip_restriction"), parts.Grade);
			}
			else
			{
				targetRestrictSprite.enabled = false;
				targetRestrictLabel.enabled = false;
			}
		}
	}

	/// <summary>
	/// Fills the material preview panel in UPGRADE with the selected candidate, or clears it for
	/// null.
	/// </summary>
	private void SetSourceWindow(InvenItem item)
	{
		if (item == null)
		{
			sourceNameLabel.text = string.Empty;
			sourceGradeBar.SetNumStar(0);
			sourceLevelLabel.text = string.Empty;
			sourceMaxLevelLabel.text = string.Empty;
			sourceExpPercentLabel.text = "0%";
			sourceExpGaugeSprite.fillAmount = 0f;
			sourcePerformanceLabel.text = string.Empty;
			sourceAccelerationLabel.text = string.Empty;
			sourceDriftLabel.text = string.Empty;
			sourceMaxSpeedLabel.text = string.Empty;
			sourceStabilityLabel.text = string.Empty;
			sourceEffectLabel.text = string.Empty;
			sourceRestrictLabel.enabled = false;
			sourceRestrictSprite.enabled = false;
			sourcePartsTexture.enabled = false;
			sourcePartsTexture.mainTexture = null;
			return;
		}
		ItemInfo itemInfo = item.GetItemInfo();
		S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
		CarAttributes attributes = itemInfo.Attributes;
		sourcePartsTexture.enabled = true;
		sourcePartsTexture.mainTexture = item.GetItemTexture();
		sourceNameLabel.text = GameData.Instance.GetContentText(parts.Name);
		sourceGradeBar.SetNumStar(parts.Grade);
		S_PartLevel partLevel = GameData.Instance.GetPartLevel(parts, itemInfo.ItemLevel);
		float expRatio = (float)itemInfo.ItemExp / (float)partLevel.Exp;
		sourceLevelLabel.text = "Lv." + itemInfo.ItemLevel;
		sourceMaxLevelLabel.text = "(" + GameData.Instance.GetGameText("max") + "Lv." + parts.LevelMax + ")";
		sourceExpPercentLabel.text = ((int)(expRatio * 100f)).ToString() + "%";
		sourceExpGaugeSprite.fillAmount = expRatio;
		sourcePerformanceLabel.text = CommonFunction.CalculatePerformance(attributes).ToString();
		sourceAccelerationLabel.text = attributes.AttribAcc.ToString("+#;-#;+0");
		sourceDriftLabel.text = attributes.AttribDrift.ToString("+#;-#;+0");
		sourceMaxSpeedLabel.text = attributes.AttribMaxSpd.ToString("+#;-#;+0");
		sourceStabilityLabel.text = attributes.AttribStability.ToString("+#;-#;+0");
		CommonFunction.SetLabelColorByValue(sourcePerformanceLabel, true);
		CommonFunction.SetLabelColorByValue(sourceAccelerationLabel, true);
		CommonFunction.SetLabelColorByValue(sourceDriftLabel, true);
		CommonFunction.SetLabelColorByValue(sourceMaxSpeedLabel, true);
		CommonFunction.SetLabelColorByValue(sourceStabilityLabel, true);
		CommonFunction.SetButtonEnabled(sellButton, enabled: true);
		sellPriceLabel.text = parts.SellPrice.ToString("N0");
		if (parts.HasFunctionIdx)
		{
			sourceEffectLabel.text = string.Format(GameData.Instance.GetGameText("PartsEffectText_" + parts.FunctionIdx.ToString("00")), (parts.FunctionAmount * 100f).ToString());
		}
		else
		{
			sourceEffectLabel.text = "-";
		}
		if (parts.Restriction > 0)
		{
			sourceRestrictLabel.enabled = true;
			sourceRestrictSprite.enabled = true;
			sourceRestrictLabel.text = string.Format(GameData.Instance.GetGameText("parts_equip_restriction"), parts.Grade);
		}
		else
		{
			sourceRestrictSprite.enabled = false;
			sourceRestrictLabel.enabled = false;
		}
	}

	/// <summary>
	/// Records the selection, highlights its inventory or car slot and unhighlights all others,
	/// then fills the info panel in EQUIP or the source panel in UPGRADE. The code passes -1 to
	/// clear every highlight.
	/// </summary>
	private void SetSlotSelect(long itemID)
	{
		selectedItemID = itemID;
		selectedItemListIndex = currentItemList.IndexOf(GetItem(selectedItemID));
		InvenSlot selectedSlot = null;
		bool inventorySlotSelected = false;
		bool checkSelectMultiSell = sellType == SELLTYPE.MULTI;
		foreach (InvenSlot slot in slotList)
		{
			InvenItem currentItem = slot.GetCurrentItem();
			if (currentItem != null)
			{
				if (currentItem.GetItemInfo().Itemid == itemID)
				{
					slot.SetSelect(true, checkSelectMultiSell);
					selectedSlot = slot;
					inventorySlotSelected = true;
				}
				else
				{
					slot.SetSelect(false, checkSelectMultiSell);
				}
			}
			else
			{
				slot.SetSelect(false, checkSelectMultiSell);
			}
		}
		// Car slots are checked after inventory slots, so a match here becomes selectedSlot; only
		// an inventory match scrolls the list.
		foreach (InvenSlot carSlot in slotArray)
		{
			InvenItem carSlotItem = carSlot.GetCurrentItem();
			if (carSlotItem != null)
			{
				if (carSlotItem.GetItemInfo().Itemid == itemID)
				{
					carSlot.SetSelect(true);
					selectedSlot = carSlot;
				}
				else
				{
					carSlot.SetSelect(false);
				}
			}
		}
		if (inventorySlotSelected)
		{
			StartCoroutine(SetSlotSelectCoroutine(selectedSlot));
		}
		switch (stage)
		{
		case STAGE.EQUIP:
			if (selectedSlot != null)
			{
				SetPartsInfoWindow(selectedSlot.GetCurrentItem());
			}
			else
			{
				SetPartsInfoWindow(null);
			}
			break;
		case STAGE.UPGRADE:
			if (selectedSlot != null)
			{
				SetSourceWindow(selectedSlot.GetCurrentItem());
			}
			else
			{
				SetSourceWindow(null);
			}
			break;
		}
	}

	/// <summary>
	/// Waits one frame so new slot positions are in place, then springs the scroll view by the
	/// offset needed to bring the slot fully into its panel; offsets under 0.001 are ignored.
	/// </summary>
	private IEnumerator SetSlotSelectCoroutine(InvenSlot slot)
	{
		yield return null;
		if (!(slot != null) || !slot.gameObject.activeSelf)
		{
			yield break;
		}
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(slot.transform, slot.transform);
		bounds.center = new Vector3(bounds.center.x + slot.transform.localPosition.x, bounds.center.y + slot.transform.localPosition.y, bounds.center.z);
		Vector3 constraintOffset = scrollView.GetComponent<UIPanel>().CalculateConstrainOffset(bounds.min, bounds.max);
		if (constraintOffset.magnitude > 0.001f)
		{
			SpringPanel.Begin(scrollView.gameObject, scrollView.transform.localPosition + constraintOffset, 13f);
		}
	}

	/// <summary>
	/// Searches inventory items first, then items on car slots; returns null when the id is in
	/// neither.
	/// </summary>
	private InvenItem GetItem(long itemID)
	{
		foreach (InvenItem item in itemList)
		{
			if (item.GetItemInfo().Itemid == itemID)
			{
				return item;
			}
		}
		foreach (InvenSlot carSlot in slotArray)
		{
			InvenItem currentItem = carSlot.GetCurrentItem();
			if (currentItem != null && currentItem.GetItemInfo().Itemid == itemID)
			{
				return currentItem;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the index of the first active CAR_SLOT holding a part of the given category, or -1.
	/// </summary>
	private int GetEquipSlotWithSamePartsCategory(int category)
	{
		for (int i = 0; i < slotArray.Length; i++)
		{
			if (slotArray[i].gameObject.activeSelf && slotArray[i].GetType() == InvenSlot.TYPE.CAR_SLOT)
			{
				InvenItem currentItem = slotArray[i].GetCurrentItem();
				if (currentItem != null)
				{
					S_Part parts = GameData.Instance.GetPartsWithItemInfo(currentItem.GetItemInfo());
					if (parts.Category == category)
					{
						return i;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Marks car slots for a drag. If the car already has a part of this category, only that slot
	/// accepts the drop, so same-category parts replace each other; otherwise every active car slot
	/// accepts. A part above the car's grade makes every car slot refuse, e.g. a grade 4 part on a
	/// grade 3 car.
	/// </summary>
	private void SetCarSlotSettableCheck(S_Part sPart)
	{
		// Under the hard-coded tutorial step only slot 1 accepts and slot 0 refuses, matching the
		// single drop OnDragReleaseItem accepts in that step.
		if ((int)GameData.Instance.tutorialStep == 524288)
		{
			for (int i = 0; i < slotArray.Length; i++)
			{
				if (i == 1)
				{
					slotArray[i].SetSettable(true);
				}
				else if (i == 0)
				{
					slotArray[i].SetUnsettable(true);
				}
			}
			return;
		}
		int category = sPart.Category;
		int sameCategorySlot = GetEquipSlotWithSamePartsCategory(category);
		if (sameCategorySlot >= 0)
		{
			for (int j = 0; j < slotArray.Length; j++)
			{
				if (slotArray[j].gameObject.activeSelf && slotArray[j].GetType() == InvenSlot.TYPE.CAR_SLOT)
				{
					InvenItem currentItem = slotArray[j].GetCurrentItem();
					if (currentItem != null)
					{
						S_Part parts = GameData.Instance.GetPartsWithItemInfo(currentItem.GetItemInfo());
						if (parts.Category == category)
						{
							slotArray[j].SetSettable(true);
						}
						else
						{
							slotArray[j].SetUnsettable(true);
						}
					}
					else
					{
						slotArray[j].SetUnsettable(true);
					}
				}
			}
		}
		else
		{
			for (int k = 0; k < slotArray.Length; k++)
			{
				if (slotArray[k].gameObject.activeSelf && slotArray[k].GetType() == InvenSlot.TYPE.CAR_SLOT)
				{
					slotArray[k].SetSettable(true);
					slotArray[k].SetUnsettable(false);
				}
			}
		}
		if (currentCarGrade >= sPart.Grade)
		{
			return;
		}
		for (int l = 0; l < slotArray.Length; l++)
		{
			if (slotArray[l].gameObject.activeSelf && slotArray[l].GetType() == InvenSlot.TYPE.CAR_SLOT)
			{
				slotArray[l].SetSettable(false);
				slotArray[l].SetUnsettable(true);
			}
		}
	}

	/// <summary>
	/// Clears accept and refuse marks on every active car slot.
	/// </summary>
	private void UnsetCarSlotSettableCheck()
	{
		for (int i = 0; i < slotArray.Length; i++)
		{
			if (slotArray[i].gameObject.activeSelf && slotArray[i].GetType() == InvenSlot.TYPE.CAR_SLOT)
			{
				slotArray[i].SetSettable(false);
				slotArray[i].SetUnsettable(false);
			}
		}
	}

	/// <summary>
	/// Reference comparison against slotArray; returns -1 for any slot that is not a car slot.
	/// </summary>
	private int GetIndexOfSlot(InvenSlot slot)
	{
		for (int i = 0; i < slotArray.Length; i++)
		{
			if (slot == slotArray[i])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Animation length grows with the distance to travel: levels crossed plus change in fill,
	/// halved and clamped to 0.2 to 2 seconds. For example level 2 at 0.5 to level 4 at 0.25 gives
	/// (2 + 0.25) * 0.5 = 1.125 seconds.
	/// </summary>
	private float GetDuration(S_Part sPart, int startTotalExp, int endTotalExp)
	{
		int startLevel = 0;
		float startExpPercent = 0f;
		int endLevel = 0;
		float endExpPercent = 0f;
		int tempExp = 0;
		GameData.Instance.PartsTotalExpToLevelAndCurrentExp(sPart, startTotalExp, out startLevel, out tempExp, out startExpPercent);
		GameData.Instance.PartsTotalExpToLevelAndCurrentExp(sPart, endTotalExp, out endLevel, out tempExp, out endExpPercent);
		float duration = Mathf.Abs(endLevel - startLevel) + Mathf.Abs(endExpPercent - startExpPercent);
		duration *= 0.5f;
		duration = Mathf.Clamp(duration, 0.2f, 2f);
		return duration;
	}

	/// <summary>
	/// Animates the predicted level and fill from currentTotalExp to endTotalExp on unscaled
	/// RealTime. CheckUpgradeInfo stops and restarts it by name, which Unity only allows for
	/// coroutines started with the string overload, and because currentTotalExp moves each frame a
	/// restart continues from the shown value.
	/// </summary>
	private IEnumerator ExpBarAnimation()
	{
		float startTime = RealTime.time;
		int startTotalExp = currentTotalExp;
		ItemInfo itemInfo = GetItem(targetItemID).GetItemInfo();
		S_Part sPart = GameData.Instance.GetParts(itemInfo.Itemtype);
		int level = 1;
		int exp = 0;
		float expPercent = 0f;
		float duration = GetDuration(sPart, startTotalExp, endTotalExp);
		while (RealTime.time - startTime <= duration)
		{
			currentTotalExp = (int)Mathf.Lerp(startTotalExp, endTotalExp, (RealTime.time - startTime) / duration);
			GameData.Instance.PartsTotalExpToLevelAndCurrentExp(sPart, currentTotalExp, out level, out exp, out expPercent);
			targetAfterLevelLabel.text = "Lv." + level;
			targetGauge1Sprite.fillAmount = expPercent;
			// The second gauge keeps the current fill visible only while the predicted level
			// equals the current level.
			targetGauge2Sprite.enabled = itemInfo.ItemLevel == level;
			yield return null;
		}
		currentTotalExp = endTotalExp;
		GameData.Instance.PartsTotalExpToLevelAndCurrentExp(sPart, currentTotalExp, out level, out exp, out expPercent);
		targetAfterLevelLabel.text = "Lv." + level;
		targetGauge1Sprite.fillAmount = expPercent;
		targetGauge2Sprite.enabled = itemInfo.ItemLevel == level;
		// Stat labels blink when the predicted level differs from the current one and stop
		// otherwise; their values then show the client-side formula for the predicted level.
		if (itemInfo.ItemLevel != level)
		{
			RunPartsAttrAnim();
		}
		else
		{
			StopPartsAttrAnim();
		}
		CarAttributes attr = GetUpgradedParts(itemInfo, level);
		targetPerformanceLabel.text = CommonFunction.CalculatePerformance(attr).ToString();
		targetMaxSpeedLabel.text = attr.AttribMaxSpd.ToString("+#;-#;+0;");
		targetAccelerationLabel.text = attr.AttribAcc.ToString("+#;-#;+0;");
		targetStabilityLabel.text = attr.AttribStability.ToString("+#;-#;+0;");
		targetDriftLabel.text = attr.AttribDrift.ToString("+#;-#;+0;");
	}

	/// <summary>
	/// Preview stats for a level: base + base * c1 * (level - 1) * (1 - (grade - 1) * c2), floored.
	/// With c1 0.13, c2 0.172, base 100, grade 2 and level 3 this is 100 + 100 * 0.13 * 2 * 0.828 =
	/// 121.528, shown as 121; level 1 returns the base.
	/// </summary>
	private CarAttributes GetUpgradedParts(ItemInfo partInfo, int level)
	{
		S_Part parts = GameData.Instance.GetParts(partInfo.Itemtype);
		float maxSpeed = parts.Attributes.AttribMaxSpd + parts.Attributes.AttribMaxSpd * constantPartsValue1 * (level - 1) * (1f - (parts.Grade - 1) * constantPartsValue2);
		float acceleration = parts.Attributes.AttribAcc + parts.Attributes.AttribAcc * constantPartsValue1 * (level - 1) * (1f - (parts.Grade - 1) * constantPartsValue2);
		float stability = parts.Attributes.AttribStability + parts.Attributes.AttribStability * constantPartsValue1 * (level - 1) * (1f - (parts.Grade - 1) * constantPartsValue2);
		float drift = parts.Attributes.AttribDrift + parts.Attributes.AttribDrift * constantPartsValue1 * (level - 1) * (1f - (parts.Grade - 1) * constantPartsValue2);
		return CarAttributes.CreateBuilder().SetAttribMaxSpd(Mathf.FloorToInt(maxSpeed)).SetAttribAcc(Mathf.FloorToInt(acceleration))
			.SetAttribStability(Mathf.FloorToInt(stability))
			.SetAttribDrift(Mathf.FloorToInt(drift))
			.Build();
	}

	/// <summary>
	/// Plays the gauge from a previous level and exp to the target's current level and exp, so the
	/// target's ItemInfo must already hold the new values. Touch is blocked for the whole run and
	/// the duration is 1.5 times GetDuration.
	/// </summary>
	private IEnumerator IUpgradeAnimation(int _prevLevel, int _prevExp)
	{
		touchBlockPanel.gameObject.SetActive(value: true);
		float startTime = RealTime.time;
		ItemInfo itemInfo = GetItem(targetItemID).GetItemInfo();
		S_Part sPart = GameData.Instance.GetParts(itemInfo.Itemtype);
		int upgradeStartTotalExp = GameData.Instance.PartsLevelAndCurrentExpToTotalExp(sPart, _prevLevel, _prevExp);
		int upgradeCurrentTotalExp = upgradeStartTotalExp;
		int upgradeEndTotalExp = GameData.Instance.PartsLevelAndCurrentExpToTotalExp(sPart, itemInfo.ItemLevel, itemInfo.ItemExp);
		targetGauge2Sprite.enabled = true;
		targetGauge2Sprite.fillAmount = (float)_prevExp / (float)GameData.Instance.GetPartLevel(sPart, _prevLevel).Exp;
		targetAfterLevelLabel.text = "Lv." + itemInfo.ItemLevel;
		int level = 1;
		int exp = 0;
		float expPercent = 0f;
		float duration = GetDuration(sPart, upgradeStartTotalExp, upgradeEndTotalExp) * 1.5f;
		while (RealTime.time - startTime <= duration)
		{
			upgradeCurrentTotalExp = (int)Mathf.Lerp(upgradeStartTotalExp, upgradeEndTotalExp, (RealTime.time - startTime) / duration);
			GameData.Instance.PartsTotalExpToLevelAndCurrentExp(sPart, upgradeCurrentTotalExp, out level, out exp, out expPercent);
			targetBeforeLevelLabel.text = "Lv." + level;
			// The first gauge stays visible only while the animated level equals the previous
			// level, and is shown again at the end.
			targetGauge1Sprite.enabled = _prevLevel == level;
			targetGauge2Sprite.fillAmount = expPercent;
			yield return null;
		}
		upgradeCurrentTotalExp = upgradeEndTotalExp;
		GameData.Instance.PartsTotalExpToLevelAndCurrentExp(sPart, upgradeCurrentTotalExp, out level, out exp, out expPercent);
		targetBeforeLevelLabel.text = "Lv." + level;
		targetGauge1Sprite.enabled = true;
		targetGauge2Sprite.fillAmount = expPercent;
		touchBlockPanel.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Recomputes material exp, cost and predicted level from combineSelectList, restarts the exp
	/// animation, and enables the start button only when at least one material is picked.
	/// </summary>
	private void CheckUpgradeInfo()
	{
		int materialCount = 0;
		int totalMixExp = 0;
		upgradeCost = 0;
		foreach (InvenItem combineSelect in combineSelectList)
		{
			materialCount++;
			ItemInfo itemInfo = combineSelect.GetItemInfo();
			S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
			S_PartLevel partLevel = GameData.Instance.GetPartLevel(parts, itemInfo.ItemLevel);
			totalMixExp += partLevel.MixExp;
			// Cost is twice each material's MixExp and is not affected by the girl bonus below.
			upgradeCost += partLevel.MixExp * 2;
		}
		int bestSkillFactor = 0;
		// Among the user's girls that meet the state, dress slot and skill conditions checked
		// here, the highest SkillFactor raises material exp by that many percent, rounded up; for
		// example 250 exp with factor 20 gives 300.
		for (int i = 0; i < GameData.Instance.user.MyGirls.MyGirlInfoCount; i++)
		{
			MyGirlInfo myGirlInfo = GameData.Instance.user.MyGirls.GetMyGirlInfo(i);
			if (myGirlInfo == null)
			{
				continue;
			}
			S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(myGirlInfo.Girlid);
			if (sGirlInfo != null && myGirlInfo.State == 7 && myGirlInfo.HasSpecialDressSlot && myGirlInfo.SpecialDressSlot > 0 && sGirlInfo.Skills == 21 && sGirlInfo.SkillFactor > bestSkillFactor)
			{
				bestSkillFactor = sGirlInfo.SkillFactor;
			}
		}
		if (bestSkillFactor > 0)
		{
			totalMixExp = (int)Mathf.Ceil(totalMixExp * (1f + bestSkillFactor / 100f));
		}
		InvenItem targetItem = GetItem(targetItemID);
		if (targetItem != null)
		{
			ItemInfo targetInfo = targetItem.GetItemInfo();
			S_Part targetParts = GameData.Instance.GetParts(targetInfo.Itemtype);
			if (targetInfo != null)
			{
				// Predicted total is the target's current total plus material exp, capped at the
				// total for LevelMax with zero exp, so extra material cannot push past the top
				// level.
				endTotalExp = GameData.Instance.PartsLevelAndCurrentExpToTotalExp(targetParts, targetInfo.ItemLevel, targetInfo.ItemExp) + totalMixExp;
				int maxLevelTotalExp = GameData.Instance.PartsLevelAndCurrentExpToTotalExp(targetParts, targetParts.LevelMax, 0);
				endTotalExp = ((endTotalExp <= maxLevelTotalExp) ? endTotalExp : maxLevelTotalExp);
				int tempExp = -1;
				float endExpPercent = -1f;
				GameData.Instance.PartsTotalExpToLevelAndCurrentExp(targetParts, endTotalExp, out targetPartExpectedLevel, out tempExp, out endExpPercent);
				StopCoroutine("ExpBarAnimation");
				StartCoroutine("ExpBarAnimation");
			}
		}
		// Rounded up to a multiple of 10: one material with MixExp 33 costs 66, shown as 70.
		upgradeCost = (int)(Mathf.Ceil(upgradeCost / 10f) * 10f);
		upgradeCostLabel.text = upgradeCost.ToString("N0");
		// In the COMBINEPARTSSUCCESS tutorial the label shows 0, matching UpgradePart, which sets
		// the cost to 0 there.
		if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS)
		{
			upgradeCostLabel.text = "0";
		}
		CommonFunction.SetButtonEnabled(upgradeStartButton, materialCount > 0);
	}

	/// <summary>
	/// Counts parts with Equipindex &lt;= 0, the same test SetItemList uses, so it equals the
	/// number of items built.
	/// </summary>
	private int GetNotEquippedPartsCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, ItemInfo> entry in GameData.Instance.itemArray)
		{
			ItemInfo itemInfo = entry.Value;
			if (GameData.Instance.GetParts(itemInfo.Itemtype) != null && itemInfo.Equipindex <= 0)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Parts beyond inventory capacity, never negative: 23 unequipped parts and 20 slots give 3, 15
	/// parts give 0.
	/// </summary>
	private int GetOverPartsCount()
	{
		int notEquippedPartsCount = GetNotEquippedPartsCount();
		int partsSlotNum = GameData.Instance.user.UserInfo.PartsSlotNum;
		return Mathf.Max(0, notEquippedPartsCount - partsSlotNum);
	}

	/// <summary>
	/// Back in UPGRADE returns to EQUIP and keeps the screen; back in EQUIP leaves it with a black
	/// fade.
	/// </summary>
	private void OnClickBack()
	{
		UXAudio.OnBack();
		if (stage == STAGE.UPGRADE)
		{
			SetStage(STAGE.EQUIP);
			// Under the hard-coded tutorial step this starts a drag hint: tutorialState 4 and a
			// finger moving from the first item's slot to "InvenSlot2", whose world position is
			// converted into the tutorial manager's local space for the MoveTo target.
			if ((int)GameData.Instance.tutorialStep == 524288)
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();
				scrollView.enabled = false;
				GameData.Instance.tutorialState = 4;
				GameObject firstItemSlot = currentItemList[0].gameObject.transform.parent.gameObject;
				GameObject targetSlotObject = GameObject.Find("InvenSlot2");
				TextTutorialManager.GetInstance().SetButton(firstItemSlot);
				TextTutorialManager.GetInstance().SetButton(targetSlotObject);
				TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ReinforceParts_Title_8"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Context_8"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Action_8"), new Vector3(320f, -180f, 0f));
				Vector3 endPoss = TextTutorialManager.GetInstance().gameObject.transform.InverseTransformPoint(targetSlotObject.transform.position);
				TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.MoveTo, firstItemSlot.transform.localPosition, endPoss);
				TextTutorialManager.GetInstance().PlayTutorial();
			}
		}
		else
		{
			MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
		}
	}

	/// <summary>
	/// The first press enters multi-sell mode and disables single sell and upgrade; the second
	/// press offers to sell the checked items and returns to single mode, whatever the popup
	/// answer.
	/// </summary>
	private void OnClickMultiSell()
	{
		UXAudio.OnTouchSelect();
		if (sellType == SELLTYPE.ONLYONE)
		{
			sellType = SELLTYPE.MULTI;
			sellInfoLabel.text = GameData.Instance.GetGameText("selective_sell");
			sellBackSprite.spriteName = "btn5_orange";
			foreach (InvenItem item in itemList)
			{
				item.ShowChecker(true);
			}
			CommonFunction.SetButtonEnabled(sellButton, enabled: false);
			CommonFunction.SetButtonEnabled(upgradeButton, enabled: false);
		}
		else if (sellType == SELLTYPE.MULTI)
		{
			MultipleSell();
			sellType = SELLTYPE.ONLYONE;
			sellBackSprite.spriteName = "btn5_orange_dark";
			sellInfoLabel.text = GameData.Instance.GetGameText("selective_sell");
			foreach (InvenItem item in itemList)
			{
				item.ShowChecker(false);
			}
			CommonFunction.SetButtonEnabled(sellButton, enabled: true);
			CommonFunction.SetButtonEnabled(upgradeButton, enabled: true);
		}
	}

	/// <summary>
	/// Collects every checked item into one sell request and totals the level-table prices for the
	/// popup. Nothing is shown when no item is checked, and the request is only built and sent if
	/// the popup is confirmed.
	/// </summary>
	private void MultipleSell()
	{
		if (itemList.Count == 0 || sellType == SELLTYPE.ONLYONE)
		{
			return;
		}
		MsgSellPartsReq.Builder builder = MsgSellPartsReq.CreateBuilder();
		int totalSellPrice = 0;
		foreach (InvenItem item in itemList)
		{
			if (item.IsMultiSellCheckedSlot())
			{
				ItemInfo itemInfo = item.GetItemInfo();
				S_Part parts = GameData.Instance.GetPartsWithItemInfo(itemInfo);
				S_PartLevel partLevel = GameData.Instance.GetPartLevel(parts, itemInfo.ItemLevel);
				totalSellPrice += partLevel.SellPrice;
				builder.AddItemid(itemInfo.Itemid);
			}
		}
		if (builder.ItemidCount > 0)
		{
			PopupManager.GetInstance().AddMultiSellPopup(totalSellPrice, GameData.Instance.GetGameText("parts_multisell_warning"), string.Empty, delegate(bool ok)
			{
				if (ok)
				{
					Session.Instance._.Send(builder.Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
					{
						GameData.Instance.NetworkTimeout();
					});
				}
			});
		}
	}

	/// <summary>
	/// The button's index is cast directly to SORTTYPE.
	/// </summary>
	private void OnSortToggle(GameObject buttonElem)
	{
		UXAudio.OnCheckBox();
		SORTTYPE toggledSort = (SORTTYPE)buttonElem.GetComponent<ButtonElement>().index;
		SetSortType(toggledSort);
	}

	/// <summary>
	/// Confirms and sells the selected part. The name is colored yellow with NGUI markup and
	/// followed by one of two localized suffixes chosen by CommonFunction.HasLastCharacter on the
	/// name.
	/// </summary>
	private void OnClickSell()
	{
		UXAudio.OnTouchSelect();
		ItemInfo itemInfo = GameData.Instance.GetItemInfo(selectedItemID);
		if (itemInfo != null)
		{
			S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
			if (parts == null)
			{
				return;
			}
			string coloredName = CommonFunction.MakeNGUIColorString(GameData.Instance.GetContentText(parts.Name), Color.yellow);
			string nameSuffix = CommonFunction.HasLastCharacter(GameData.Instance.GetContentText(parts.Name)) ? GameData.Instance.GetGameText("internal_text_1") : GameData.Instance.GetGameText("internal_text_2");
			string message = string.Format(GameData.Instance.GetGameText("popup_itemsell_text"), coloredName, nameSuffix + " ");
			PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.NONE, message, GameData.Instance.GetGameText("popup_itemsell_sellbtn"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet)
			{
				if (bRet)
				{
					Session.Instance._.Send(MsgSellPartsReq.CreateBuilder().AddItemid(selectedItemID).Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
					{
						GameData.Instance.NetworkTimeout();
					});
				}
			});
		}
	}

	/// <summary>
	/// Opens UPGRADE with the selection as target. Outside the COMBINEPARTSSUCCESS tutorial a part
	/// already at LevelMax is refused with a notice, and the first upgrade of a visit plays a girl
	/// script while fuelCreditGoldPanel ignores touches.
	/// </summary>
	private void OnClickUpgrade()
	{
		UXAudio.OnTouchSelect();
		bool atMaxLevel = false;
		InvenItem item = GetItem(selectedItemID);
		if (item != null)
		{
			ItemInfo itemInfo = item.GetItemInfo();
			if (itemInfo != null)
			{
				S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
				if (parts != null && itemInfo.ItemLevel >= parts.LevelMax)
				{
					atMaxLevel = true;
				}
			}
		}
		if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetActivMainBar(true);
			SetStage(STAGE.UPGRADE);
		}
		else if (atMaxLevel)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("parts_upgrade_fail_maxlevel"), 1f);
		}
		else
		{
			if (!partsUpgradeScriptPlayed)
			{
				partsUpgradeScriptPlayed = true;
				MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(block: true);
				ScriptManagerPlay(20503, "Parts_Upgrade");
			}
			SetStage(STAGE.UPGRADE);
		}
		if (GameData.Instance.tutorialStep != EnumCompletion.TUTORIAL_COMPLETION_UI_COMMON)
		{
			TextTutorialManager.GetInstance().SetActiveTouch(true);
		}
		// Runs on every path, including the max-level refusal; its tutorial action only happens
		// under COMBINEPARTSSUCCESS.
		StartCoroutine(FirstItemFocus());
	}

	/// <summary>
	/// After 0.5 seconds of scaled time, points the tutorial at the first candidate's slot and sets
	/// tutorialState 3, which OnClickItem then continues; currentItemList must not be empty.
	/// </summary>
	private IEnumerator FirstItemFocus()
	{
		yield return new WaitForSeconds(0.5f);
		if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS)
		{
			GameData.Instance.tutorialState = 3;
			GameObject firstItemSlot = currentItemList[0].gameObject.transform.parent.gameObject;
			TextTutorialManager.GetInstance().ReleaseTutorial();
			TextTutorialManager.GetInstance().SetButton(firstItemSlot);
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ReinforceParts_Title_2"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Context_2"), GameData.Instance.GetContentText("Tutorial_ReinforceParts_Action_2"), new Vector3(-320f, 0f, 0f));
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), firstItemSlot.transform.localPosition);
			TextTutorialManager.GetInstance().PlayTutorial();
		}
	}

	/// <summary>
	/// If any material has a higher grade than the target, a warning script and a confirmation come
	/// first; otherwise the upgrade starts right away.
	/// </summary>
	private void OnClickUpgradeStart()
	{
		UXAudio.OnTouchSelect();
		ItemInfo itemInfo = GetItem(targetItemID).GetItemInfo();
		S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
		int maxMaterialGrade = 0;
		foreach (InvenItem combineSelect in combineSelectList)
		{
			S_Part materialParts = GameData.Instance.GetParts(combineSelect.GetItemInfo().Itemtype);
			if (materialParts != null && maxMaterialGrade < materialParts.Grade)
			{
				maxMaterialGrade = materialParts.Grade;
			}
		}
		if (parts != null && parts.Grade < maxMaterialGrade)
		{
			ScriptManagerPlay(20503, "Parts_Upgrade_Alert");
			PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("reinforce_parts"), GameData.Instance.GetGameText("reinforce_button"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b)
			{
				if (b)
				{
					UpgradePart();
				}
				ScriptManager.Instance.Reset();
			}, new Vector3(240f, 0f, 0f));
		}
		else
		{
			if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS)
			{
				TextTutorialManager.GetInstance().ReleaseTutorial();
				TextTutorialManager.GetInstance().SetActivMainBar(true);
			}
			UpgradePart();
		}
	}

	/// <summary>
	/// Loads and runs a girl script, makes it swallow touches, and starts CheckProcessing to undo
	/// that when the script ends.
	/// </summary>
	public void ScriptManagerPlay(int girlId, string scriptName)
	{
		if (ScriptManager.Instance != null)
		{
			ScriptManager.Instance.LoadGirlScript(girlId, scriptName, run: true);
			ScriptManager.Instance.RunScript();
			ScriptManager.Instance.SetSwallowTouch(value: true);
		}
		StartCoroutine(CheckProcessing(needToSetFocusedGirlNull: true));
	}

	/// <summary>
	/// Polls once per frame until the script stops, then lets touches through again, clears the
	/// focused girl if asked, resets the manager and unblocks fuelCreditGoldPanel.
	/// </summary>
	private IEnumerator CheckProcessing(bool needToSetFocusedGirlNull = false)
	{
		while (ScriptManager.Instance.IsProcessing)
		{
			yield return null;
		}
		if (ScriptManager.Instance != null)
		{
			ScriptManager.Instance.SetSwallowTouch(value: false);
		}
		if (needToSetFocusedGirlNull)
		{
			ScriptManager.Instance.SetFocusedGirl(null);
		}
		ScriptManager.Instance.Reset();
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(block: false);
	}

	private bool GetPartsCombineCheck(InvenItem item)
	{
		return combineSelectList.Contains(item);
	}

	/// <summary>
	/// Adds only if absent, so the list stays free of duplicates; removing an absent item does
	/// nothing. The visual mark always follows check.
	/// </summary>
	private void SetPartsCombineCheck(InvenItem item, bool check)
	{
		if (check)
		{
			if (!combineSelectList.Contains(item))
			{
				combineSelectList.Add(item);
			}
		}
		else
		{
			combineSelectList.Remove(item);
		}
		item.ShowPartsSelectObject(check);
	}

	/// <summary>
	/// Renumbers from 1 in pick order, so removing the second of three picks turns the third into
	/// 2.
	/// </summary>
	private void ResetPartsCombineCheckIndex()
	{
		for (int i = 0; i < combineSelectList.Count; i++)
		{
			combineSelectList[i].SetPartsSelectLabel(i + 1);
		}
	}

	/// <summary>
	/// Unity's bool conversion skips items already destroyed by a rebuild.
	/// </summary>
	private void ClearPartsCombineList()
	{
		foreach (InvenItem combineSelect in combineSelectList)
		{
			if (combineSelect)
			{
				combineSelect.ShowPartsSelectObject(false);
			}
		}
		combineSelectList.Clear();
	}

	/// <summary>
	/// Sends the combine request for the target and every picked material after checking coins
	/// against upgradeCost; too few coins offers the store, and declining calls SendSpotSaleType.
	/// </summary>
	public void UpgradePart()
	{
		ItemInfo itemInfo = GetItem(targetItemID).GetItemInfo();
		// The tutorial upgrade costs nothing, so the coin check passes.
		if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS)
		{
			upgradeCost = 0;
		}
		if (itemInfo == null)
		{
			return;
		}
		if (GameData.Instance.user.UserInfo.Coin < upgradeCost)
		{
			PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b)
			{
				if (b)
				{
					PopupManager.GetInstance().AddStorePopup(5);
				}
				else
				{
					GameData.Instance.SendSpotSaleType(1);
				}
			});
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.COMBINEPARTSSUCCESS)
		{
			// In the tutorial the result is simulated: local item data is changed and an answer is
			// built here with the item type and levels written in code, then passed straight to
			// OnCombinePartsAns.
			beforeUpgradeAttr = GameData.Instance.GetParts(32101).Attributes;
			ItemInfo changedIteminfo = GameData.Instance.PushTutorialItemSetting2(itemInfo.Itemid);
			GameData.Instance.RehashItemInfo();
			GameEvent.Instance.onUserdataChange();
			MsgCombinePartsAns msg = MsgCombinePartsAns.CreateBuilder().SetResult(1).SetUpgraded(changedIteminfo.ToBuilder().SetItemtype(32101).SetItemLevel(2)
				.SetPrevItemLevel(1))
				.Build();
			OnCombinePartsAns(msg);
		}
		else
		{
			MsgCombinePartsReq.Builder builder = MsgCombinePartsReq.CreateBuilder();
			builder.SetItemid(itemInfo.Itemid);
			{
				foreach (InvenItem combineSelect in combineSelectList)
				{
					builder.AddConsumeParts(combineSelect.GetItemInfo().Itemid);
				}
				// Attributes are captured before sending so the result popup can compare old and
				// new stats.
				beforeUpgradeAttr = itemInfo.Attributes;
				Session.Instance._.Send(builder.Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
				{
					GameData.Instance.NetworkTimeout();
				});
				return;
			}
		}
	}

	/// <summary>
	/// Toggles the first child whose name contains "CarObject".
	/// </summary>
	private void OnClickCarDesc()
	{
		GameObject carObject = Utility.FindChildObjectByName(base.gameObject, "CarObject", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);
		carObject.SetActive(!carObject.activeSelf);
	}

	/// <summary>
	/// Opens the set effect description for the current car unless it is already open.
	/// </summary>
	private void OnClickSetView()
	{
		if (carEffectDescObject.gameObject.activeSelf)
		{
			return;
		}
		carEffectDescObject.gameObject.SetActive(value: true);
		carEffectDescObject.SetData(currentCarID);
	}

	/// <summary>
	/// Shows the result popup with the upgraded item and beforeUpgradeAttr, so UpgradePart must
	/// have set that field first.
	/// </summary>
	public void OnCombinePartsAns(MsgCombinePartsAns msg)
	{
		PopupManager.GetInstance().AddPartsUpgradeResultPopup(msg.Upgraded, beforeUpgradeAttr);
	}

	/// <summary>
	/// Starts the alpha tween on the five target stat labels.
	/// </summary>
	private void RunPartsAttrAnim()
	{
		targetPerformanceLabel.GetComponent<TweenAlpha>().PlayCustom(playForward: true);
		targetMaxSpeedLabel.GetComponent<TweenAlpha>().PlayCustom(playForward: true);
		targetAccelerationLabel.GetComponent<TweenAlpha>().PlayCustom(playForward: true);
		targetStabilityLabel.GetComponent<TweenAlpha>().PlayCustom(playForward: true);
		targetDriftLabel.GetComponent<TweenAlpha>().PlayCustom(playForward: true);
	}

	/// <summary>
	/// Resets each tween to its first frame, then disables it, so the labels stay at the starting
	/// alpha.
	/// </summary>
	private void StopPartsAttrAnim()
	{
		targetPerformanceLabel.GetComponent<TweenAlpha>().ResetToBeginning();
		targetMaxSpeedLabel.GetComponent<TweenAlpha>().ResetToBeginning();
		targetAccelerationLabel.GetComponent<TweenAlpha>().ResetToBeginning();
		targetStabilityLabel.GetComponent<TweenAlpha>().ResetToBeginning();
		targetDriftLabel.GetComponent<TweenAlpha>().ResetToBeginning();
		targetPerformanceLabel.GetComponent<TweenAlpha>().enabled = false;
		targetMaxSpeedLabel.GetComponent<TweenAlpha>().enabled = false;
		targetAccelerationLabel.GetComponent<TweenAlpha>().enabled = false;
		targetStabilityLabel.GetComponent<TweenAlpha>().enabled = false;
		targetDriftLabel.GetComponent<TweenAlpha>().enabled = false;
	}

	public void UnEquipPartsFromSV(int unequipCost, int currentCarID, int equipIndex, int equipCarId, InvenItem item, InvenItem targetItem, bool bChange)
	{
	}

	/// <summary>
	/// Stores the fee and sets bRecv, which ends the wait loop in UnequipParts.
	/// </summary>
	public void SetUnequipCost(long coin)
	{
		unequipCost = coin;
		bRecv = true;
	}

	/// <summary>
	/// Equips or unequips a part. With an occupied destination or a part being removed, the fee is
	/// fetched first and the move is sent only after the user confirms and has enough coins; with
	/// an empty destination the equip request is sent at once.
	/// </summary>
	private IEnumerator UnequipParts(int currentCarID, int equipIndex, int equipCarId, InvenItem item, InvenItem targetItem, bool bChange)
	{
		if (targetItem != null)
		{
			bRecv = false;
			bTimeout = false;
			long itemid = targetItem.GetItemInfo().Itemid;
			Session.Instance._.Send(MsgGetPriceReq.CreateBuilder().SetItemInfo(ItemInfo.CreateBuilder().SetItemid(itemid).Build()).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
			{
				GameData.Instance.NetworkTimeout();
				bTimeout = true;
			});
			// Polls each frame; if the loading dialog times out first, the coroutine ends without
			// showing the confirmation.
			while (!bRecv)
			{
				if (bTimeout)
				{
					yield break;
				}
				yield return null;
			}
			string message = (!bChange) ? "PARTS_UNEQUIP_RELEASE" : "PARTS_UNEQUIP_CHANGE";
			MoneyUseConfirmPopup popup = (MoneyUseConfirmPopup)PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText(message), EnumCost.MILEAGE, unequipCost, delegate(bool bOk)
			{
				if (bOk)
				{
					// Too few coins offers the store, reusing an open store popup through
					// SetTapFocus or opening a new one.
					if (GameData.Instance.user.UserInfo.Coin < unequipCost)
					{
						PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bBuy)
						{
							if (bBuy)
							{
								if (null != PopupManager.GetInstance().storePopup)
								{
									PopupManager.GetInstance().storePopup.SetTapFocus(5, 0f);
								}
								else
								{
									PopupManager.GetInstance().AddStorePopup(5);
								}
							}
						});
					}
					else
					{
						Session.Instance._.Send(MsgEquipPartsReq.CreateBuilder().SetItemid(item.GetItemInfo().Itemid).SetEquipindex(equipIndex)
							.SetEquipcarid(equipCarId)
							.Build());
						LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
						{
							GameData.Instance.NetworkTimeout();
						});
					}
				}
			});
			popup.SetNotifyCallback(delegate
			{
				GameData.Instance.SendSpotSaleType(1);
			});
		}
		else
		{
			Session.Instance._.Send(MsgEquipPartsReq.CreateBuilder().SetItemid(item.GetItemInfo().Itemid).SetEquipindex(equipIndex)
				.SetEquipcarid(equipCarId)
				.Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
			{
				GameData.Instance.NetworkTimeout();
			});
		}
	}

	/// <summary>
	/// Waits, checking once per frame, until PopupManager's popup list is empty, then sends the
	/// spot sale type.
	/// </summary>
	private IEnumerator IEnableNPUPopupCheck()
	{
		while (PopupManager.GetInstance().GetPopupList().Count != 0)
		{
			yield return null;
		}
		GameData.Instance.SendSpotSaleType(1);
	}
}
