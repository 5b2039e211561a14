using UnityEngine;

/// <summary>
/// 보상 리스트 기타 아이템부분
/// </summary>
public class WorldTourRewardListOtherCell : MonoBehaviour
{
    #region attribute
    [SerializeField]
    private UISprite bgSprite = null;
    [SerializeField]
    private UITexture imageSprite = null;
    #endregion

    #region local variable
    public string itemName;
    private ItemInfo itemInfo;
    #endregion

    #region member Method

    /// <summary>
    /// 전달받은 itemInfo 리턴
    /// </summary>
    /// <returns></returns>
    public ItemInfo GetItemInfo()
    {
        return itemInfo;
    }

    /// <summary>
    /// 데이터 Set
    /// </summary>
    /// <param name="_itemInfo"></param>
    /// <returns></returns>
    public float SetData(ItemInfo _itemInfo, int index)
    {
        itemInfo = _itemInfo;

        //0이 아니면 크기수정
        if (index != 0)
        {
            bgSprite.width = 84;
            bgSprite.height = 84;
            imageSprite.width = 84;
            imageSprite.height = 84;

            BoxCollider boxCollider = GetComponent<BoxCollider>();
            boxCollider.size = new Vector3(84, 84, 1);
        }

        //이미지 셋팅 및 이름 셋팅
        imageSprite.mainTexture = GameData.Instance.GetItemTexture(itemInfo);
        // Part items take their name from the parts table, and other items from the item table.
        // The texture comes from GetItemTexture for both.
        if (GameData.Instance.GetIsPartsItem(itemInfo))
        {
            S_Part parts = GameData.Instance.GetParts(itemInfo.Itemtype);
            itemName = GameData.Instance.GetContentText(parts.Name);
        }
        else
        {
            S_Item item = GameData.Instance.GetItemType(itemInfo.Itemtype);
            itemName = GameData.Instance.GetContentText(item.Name);
        }

        // The width is returned so the caller can lay out the next cell.
        return bgSprite.width;
    }

    /// <summary>
    /// 현재 cell의 넓이 반환
    /// </summary>
    /// <returns></returns>
    public float GetWidth()
    {
        return bgSprite.width;
    }
    #endregion member Method
}
