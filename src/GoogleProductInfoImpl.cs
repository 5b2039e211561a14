/*
 * Requests Google in-app product prices through HSPPayment. When the callback arrives, it stores
 * each returned price in GameData.Instance.productPriceMap under the matching store item's Android
 * product id. bReady stays false while a request is pending.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoogleProductInfoImpl : HSPPayment.HSPGoogleProductInfoCB
{
    public bool bReady = true;
    public GoogleProductInfoImpl()
    {
    }

    public void LoadProductInfo(List<string> productIdList)
    {
        bReady = false;
        HSPPayment.LoadGoogleIabProductInfos(productIdList, this);
    }

    public void onProductInfos(List<GoogleProductInfo> googleProductInfoList)
    {
        bReady = true;

        //register product price
        S_ItemTable storeTable = GameData.Instance.GetItemTable();

        foreach (GoogleProductInfo googleProductInfo in googleProductInfoList)
        {
            for (int j = 0; j < storeTable.StoreItemCount; ++j)
            {
                S_StoreItem storeItem = storeTable.GetStoreItem(j);
                if (storeItem.AosProductId.Equals(googleProductInfo.mProductId))
                {
                    GameData.Instance.productPriceMap[storeItem.AosProductId] = googleProductInfo.mPrice;
                    // Stops at the first store item with this id. Returned products matching no
                    // item are ignored.
                    break;
                }
            }
        }
    }
}
