/*
 * Shows a store offer popup for one store item, then sends that item's purchase. SetData must run
 * before OnClickBuy, because both read the stored item. SetData creates one NPUCell for each store
 * item group whose id matches the item's group id, or a single cell for the item itself when it
 * has no group id. It lines the cells up in a centred row and fills in the discount and price
 * labels. OnClickBuy first checks for free inventory slots, then asks for confirmation in one of
 * two ways: a real-money purchase or a server request paid in cash.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPUPopup : Popup
{
    [SerializeField]
    UILabel titleTagLable;
    [SerializeField]
    UILabel noticeTagLable;
    [SerializeField]
    UILabel beforeLable;
    [SerializeField]
    UILabel afterLable;
    [SerializeField]
    UISprite cashSprite;
    [SerializeField]
    UISprite stampSprite;

    private S_StoreItem sItem = null;
    private string currency = string.Empty;


    private int popupID = -1;
    Popup npuPopupExit = null;
    
    // Use this for initialization
    void Start()
    {
        titleTagLable.text = GameData.Instance.GetGameText("npupopup_title");
        noticeTagLable.text = GameData.Instance.GetGameText("npupopup_notice");
    }

    public void	SetDepth()
    {
        // Reads the base depth from the panel on GetGameObject(). Every panel below it, including
        // this one because GetComponentsInChildren also returns the object itself, is offset by
        // that depth. The root panel is then set to depth + 10000, so it draws above its own
        // children.
        int depth = GetGameObject().GetComponent< UIPanel >().depth;
		
		foreach(UIPanel panelChild in transform.GetComponentsInChildren<UIPanel>())
		{
			panelChild.depth += depth;	
		}
		
        GetComponent<UIPanel>().depth = depth + 10000;
		
		// During the ShopToComplete tutorial step, touch is turned back on through the tutorial
		// manager so the popup can be used.
		if(GameData.Instance.tutorialStep == GameData.TutorialStep.ShopToComplete)
        {
			TextTutorialManager.GetInstance().SetActiveTouch(true);
		}
    }

    public void SetData(int _popupID, S_StoreItem _sItem)
    {
        // popupID is only stored here, and GetPopupID returns it.
        popupID = _popupID;
        sItem =  _sItem;

        List<NPUCell> cellList = new List<NPUCell>();

        // A cell is made for each group in the item table whose ItemGroupId matches the item's
        // group id. Groups with no group id are skipped.
        for (int i = 0; i < GameData.Instance.GetItemTable().StoreItemGroupCount; ++i)
        {
            S_StoreItemGroup storeGroup = GameData.Instance.GetItemTable().GetStoreItemGroup(i);
            if (storeGroup.HasItemGroupId && sItem.ItemGroupId == storeGroup.ItemGroupId)
            {
                GameObject cell =
                GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/NPUCell")) as GameObject;

                cell.transform.parent = this.transform;
                cell.transform.localScale = Vector3.one;
                cell.transform.localPosition = new Vector3(0f, 0f, 0f);

                NPUCell npuCell = cell.GetComponent<NPUCell>();
                npuCell.SetData(storeGroup, null);

                cellList.Add(npuCell);
            }
        }

        // An item without a group id gets a single cell built from the item itself, so the NPUCell
        // is given a null group.
        if (!sItem.HasItemGroupId)
        {
            GameObject cell =
            GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/NPUCell")) as GameObject;

            cell.transform.parent = this.transform;
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = new Vector3(0f, 0f, 0f);

            NPUCell npuCell = cell.GetComponent<NPUCell>();
            npuCell.SetData(null, sItem);

            cellList.Add(npuCell);
        }

        // The row is centred on x = 0 with 214 units between cells. For example, three cells give
        // interval = 2 * -107 = -214, so they sit at -214, 0 and 214. A single cell sits at 0.
        float interval = (cellList.Count - 1) * -107.0f;


        for (int i = 0; i < cellList.Count; ++i)
        {
            NPUCell npuCell = cellList[i];
            npuCell.gameObject.transform.localPosition = new Vector3(interval + (i * 214.0f), 0f, 0f);

        }

        if (null != sItem)
        {
            currency = GameData.Instance.GetContentText(sItem.Id.ToString() + "_O_Price");

            // The stamp and the "before" label show only when a discount rate exists, and the
            // label is filled with that rate.
            if (sItem.HasDiscountRate)
            {
                stampSprite.enabled = true;
                beforeLable.enabled = true;
                beforeLable.text = string.Format(GameData.Instance.GetGameText("npu_off"), sItem.DiscountRate.ToString());

            }
            else
            {
                stampSprite.enabled = false;
                beforeLable.enabled = false;
            }

            // A real-money price takes precedence over a cash price. Only the cash branch turns on
            // the cash icon.
            if (sItem.HasPriceRealMoney || sItem.HasPriceRealMoneyInt)
            {
                afterLable.text = GameData.Instance.GetPriceText(sItem);
            }
            else if (sItem.HasPriceCash)
            {
                afterLable.text = sItem.PriceCash.ToString();
                cashSprite.enabled = true;
            }

        }
    }

    public int GetPopupID()
    {
        return popupID;
    }

    public bool IsNPUPopupExitPopup()
    {
        if (null != npuPopupExit)
        {
            return true;
        }
        return false;
    }

    public void OnClickCancel()
    {
        Close();
    }

    public void OnClickBuy()
    {
	    // When the item needs more inventory slots than are empty, an alert is shown instead of
	    // buying. The return stops the purchase.
	    if(sItem.HasItemSlotNeed && GameData.Instance.GetNumItemInventoryEmptySlot() < sItem.ItemSlotNeed)
	    {
            PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("gametext045"), 
                                                      GameData.Instance.GetGameText("popup_0004_btn_ok"),
			                                          GameData.Instance.GetGameText("popup_common_cancel"),
			                                          delegate( bool bRet)
			                                          {
                // Confirming the alert closes this popup, clears PopupManager's storePopup
                // reference and fades to the inventory scene.
                if (bRet)
				{
                    Close();
                    PopupManager.GetInstance().storePopup = null;
                    MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.INVENTORY, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
			    }
			});
			
		    return;
	    }

        if (sItem.HasPriceRealMoney || sItem.HasPriceRealMoneyInt)
        {
            double price = 0;

            // The displayed price text comes from GetPriceText and is passed as the last argument.
            // On confirmation, Purchase receives the item's AosProductId and Amount.
            PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("npupopup_buy_item"), EnumCost.REALMONEY, price, delegate(bool bRet) 
            {
                if (bRet)
                {
                    GameData.Instance.Purchase(sItem.AosProductId, sItem.Amount, (float)price);
                }
            
            }, GameData.Instance.GetPriceText(sItem));

        }
        else if (sItem.HasPriceCash)
        {
            int price = sItem.PriceCash;

            string name = GameData.Instance.GetContentText(sItem.Name);
            string useCashText = string.Format(GameData.Instance.GetGameText("use_cash"), name);
            string buyCaption = GameData.Instance.GetGameText("buy_caption");
            PopupManager.GetInstance().AddMoneyUseConfirmPopup(useCashText + buyCaption, EnumCost.CASH, price, delegate(bool b) 
            {
                if (b)
                {
                    // A cash purchase always requests a buy count of 1. The loading dialog is
                    // started with 10f and a callback that calls NetworkTimeout(false).
                    Session.Instance.Client.Send(MsgBuyProductReq.CreateBuilder().SetStoreItemId(sItem.Id).SetBuycount(1).Build());
				    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate()
                    {
		                GameData.Instance.NetworkTimeout(false);
		            });
                }
            });

        }
    }
}
