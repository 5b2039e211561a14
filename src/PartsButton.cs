using UnityEngine;
using System;
using System.Collections.Generic;

public class PartsButton : MonoBehaviour
{
	public enum TYPE
	{
		NONE = 0,
		EMPTY,
		PARTS,
		LOCK,
	}
	
	public UISprite	backgroundSprite;
	public UISprite lockSprite;
	public UITexture partsTexture;

	[SerializeField] private UILabel performanceLabel;

	//state
	private TYPE cellType = TYPE.NONE;
	private int partsType;
	private CarInfo carInfo;

	private ItemInfo itemInfo;

	static Action equ;

	/// <summary>
	/// Defaults to true, so a button that is never told otherwise reacts to clicks.
	/// </summary>
	private bool isFeatureAvailable = true; //Used to determine whether an item is unlocked

	public void SetData(CarInfo _carInfo, int slotIndex, bool showPerformance = false)
	{
		ItemInfo tmp_itemInfo = null;
		if (_carInfo != null)
		{
			Dictionary<int, ItemInfo> itemInfos;
			bool hadValue = GameData.Instance.partOfCar.TryGetValue(_carInfo.Carid, out itemInfos);
			if (hadValue)
			{
				//keyed by slot number starting at 1; no entry if no part is installed
				itemInfos.TryGetValue(slotIndex + 1, out tmp_itemInfo);
			}
		}
		
		SetData(_carInfo, slotIndex, tmp_itemInfo, showPerformance);
	}

	public void SetData(CarInfo _carInfo, int slotIndex, ItemInfo _itemInfo, bool showPerformance = false)
	{
		// Reset first so an index outside the car's range falls through to NONE and hides a reused
		// button.
		cellType = TYPE.NONE;
		
		carInfo = _carInfo;
		
		itemInfo = _itemInfo;
		
		// Slots below SlotNum are open, from SlotNum up to the car type's Slot count are locked,
		// and beyond that the button is hidden. Example: Slot 5, SlotNum 3 gives indices 0-2 open,
		// 3-4 locked, 5+ hidden. A null carInfo hides the button.
		int carSlotCount = carInfo != null ? GameData.Instance.GetCarType(carInfo.Cartype).Slot : 0;
		int usedSlot = carInfo != null ? carInfo.SlotNum : 0;

		//If within the car's slot range
		if (slotIndex < carSlotCount)
		{
			if(slotIndex >= usedSlot)
			{
				cellType = TYPE.LOCK;
			}
			else if (itemInfo != null && GameData.Instance.GetIsPartsItem(itemInfo))
			{
				// An item that is not a parts item shows as an empty slot, not as fitted.
				cellType = TYPE.PARTS;
				partsType = itemInfo.Itemtype;
			}
			else
			{
				cellType = TYPE.EMPTY;
			}
		}

		switch (cellType)
		{
			case TYPE.NONE:
				gameObject.SetActive(false);
				
				break;
			case TYPE.EMPTY:
				gameObject.SetActive(true);
				
				backgroundSprite.enabled = true;
				partsTexture.enabled = false;
				lockSprite.enabled = false;
				break;
			case TYPE.PARTS:
				gameObject.SetActive(true);
				
				backgroundSprite.enabled = true;
				partsTexture.enabled = true;
				lockSprite.enabled = false;
				
				partsTexture.mainTexture = GameData.Instance.GetItemTexture(itemInfo);
				
				break;
			case TYPE.LOCK:
				gameObject.SetActive(true);

				backgroundSprite.enabled = true;
				partsTexture.enabled = false;
				lockSprite.enabled = true;
				
				break;
		}
		
		if(performanceLabel != null)
		{
			if (showPerformance && cellType == TYPE.PARTS && itemInfo != null)
			{
				int performance = CommonFunction.CalculatePerformance(itemInfo.Attributes);
				performanceLabel.text = performance.ToString();
			}
			else
			{
				// Cleared in every other case so a reused button never keeps an old value.
				performanceLabel.text = string.Empty;
			}
		}
	}

	//Used to determine whether an item is unlocked
	public void SetIsFeatureAvailable(bool available)
	{
		isFeatureAvailable = available;
	}

	void OnClickParts()
	{
		// When the feature is unavailable, clicks only show the hint, whatever the slot state.
		if(isFeatureAvailable)
		{
			switch (cellType)
			{
				case TYPE.EMPTY:
				case TYPE.PARTS:
					UXAudio.OnItemSelect();
					GameData.Instance.carIDInPartsSubScene = carInfo.Carid;
					MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, null);
					break;
					
				case TYPE.LOCK:
					UXAudio.OnDisable();
					// Asks the cost of the slot after the ones already opened, so SlotNum + 1.
					int usedSlot = carInfo.SlotNum;
					//request the cost of unlocking the next slot
					Session.Instance._.Send(MsgCarSlotCostReq.CreateBuilder()
						.SetCarInfo(CarInfo.CreateBuilder()
							.SetCarid(carInfo.Carid)
							.SetSlotNum(usedSlot + 1)
							.Build())
						.Build());
					
					// The dialog stays up until the reply or the 10 second timeout, which reports
					// a network timeout.
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK
						, 10.0f //loading time
						, () => GameData.Instance.NetworkTimeout(false)
						, null);

					break;
			}
		}
		else
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetContentText("Unlock_Hint_PartsInventory"), 1f);
		}
	}
}
