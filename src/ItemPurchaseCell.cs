/*
 * One store entry. SetItemInfo fills the labels, price and icon from a store item record, and the
 * purchase click shows a network loading dialog and passes this cell back to the owning
 * StorePopup. Only the CASH and COIN item types set the amount, price text and icon; for other
 * types those stay as the prefab left them.
 */
using UnityEngine;

public class ItemPurchaseCell : MonoBehaviour {
    [SerializeField]
    private UISprite backgroundSprite;
	[SerializeField]
	private UITexture itemSprite;
    [SerializeField]
    private UISprite priceSprite;
    [SerializeField]
    private UILabel itemLabel;
    [SerializeField]
    private UILabel priceLabel;
	[SerializeField]
	private UISprite eventSprite;
	[SerializeField]
	private UILabel descALabel;
	[SerializeField]
	private UILabel descBLabel;

	public StorePopup itemPurchasePopup;
	private int itemID;
	public int numItem;

	public int price;

	public S_StoreItem sitem;

	private string storeImagePath = string.Empty;

    //! 아이템 데이터 설정.
   
    public void SetItemInfo(StorePopup _itemPurchasePopup, S_StoreItem _sitem)
    {
		sitem = _sitem;
        itemPurchasePopup = _itemPurchasePopup;

		// Description labels are only switched on here; if a description is absent, the label
		// keeps its current state.
		if(sitem.HasDescA)
		{
			descALabel.gameObject.SetActive(true);
			descALabel.text = GameData.Instance.GetContentText(_sitem.DescA);
		}

		if(sitem.HasDescB)
		{
			descBLabel.gameObject.SetActive(true);
			descBLabel.text = GameData.Instance.GetContentText(_sitem.DescB);
		}

		// CASH items show the text from GetPriceText and hide the price icon; price is not
		// changed.
		if(sitem.ItemType == (int)InsideEnums.ITEM_CATEGORY.CASH)
        {
			numItem = sitem.Amount;
            itemLabel.text = string.Format(GameData.Instance.GetGameText("cash_name"), numItem.ToString("#,##0"));
            priceSprite.gameObject.SetActive(false);
			priceLabel.text = GameData.Instance.GetPriceText(sitem);
			itemSprite.mainTexture = ResourceManager.Instance.Load("Image/StoreIcons/"+sitem.ShopImage) as Texture2D;
        }
        else if(sitem.ItemType == (int)InsideEnums.ITEM_CATEGORY.COIN)
        {
			numItem = sitem.Amount;
			// COIN items take their price from PriceCash and show it with the gold icon, formatted
			// like 1,500.
			price = sitem.PriceCash;
            itemLabel.text = string.Format(GameData.Instance.GetGameText("coin_name"), numItem.ToString("#,##0"));
            priceSprite.gameObject.SetActive(true);
			priceSprite.spriteName = "ico_gold";
			priceLabel.text = price.ToString("#,##0");
			itemSprite.mainTexture = ResourceManager.Instance.Load("Image/StoreIcons/"+sitem.ShopImage) as Texture2D;
        }
		// BannerType 0 means no tag; otherwise the sprite name is "tag_" plus the number, e.g. 2
		// gives "tag_2".
		if(sitem.BannerType != 0)
		{
			eventSprite.spriteName = "tag_"+sitem.BannerType;
			eventSprite.gameObject.SetActive(true);
		}

    }



    //클릭 또는 터치 끝나면 불리는 함수
 
	private void OnClickPurchase()
    {
		if(itemPurchasePopup != null)
		{
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK);
			itemPurchasePopup.OnClickPurchase(this);
		}
    }

	private void OnClickIcon()
	{
		// The detail popup opens only for items that have a group id.
		if(sitem.HasItemGroupId)
		{
			PopupManager.GetInstance().AddStoreItemDetailPopup(itemLabel.text, sitem, GameData.Instance.GetGameText("popup_common_ok"), delegate() {});
		}
	}

    
}
