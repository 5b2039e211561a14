using UnityEngine;

/// <summary>
/// 보상 리스트 데칼부분
/// </summary>
public class WorldTourRewardListDecalCell : MonoBehaviour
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
            bgSprite.width = 154;
            bgSprite.height = 84;
            imageSprite.width = 154;
            imageSprite.height = 84;

            BoxCollider boxCollider = GetComponent<BoxCollider>();
            boxCollider.size = new Vector3(154, 84, 1);
        }

        //데칼은 데칼 정보에서 이름을 찾아와서 세팅
        S_Item item = GameData.Instance.GetItemType(itemInfo.Itemtype);
        // Resources must be integer text, or int.Parse throws a FormatException. The texture path
        // is "Image/DecalUI/decal_" followed by that number.
        int resources = int.Parse(item.Resources);
        imageSprite.mainTexture = ResourceManager.Instance.Load("Image/DecalUI/decal_" + resources) as Texture;
        itemName = GameData.Instance.GetContentText(item.Name);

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
