/*
 * Shows a car in the reward list. SetData stores the item, shrinks every cell except the first to
 * 154×84 along with its collider, looks up the car's name and grade, and returns the cell width
 * for layout. LoadData is a coroutine that needs SetData first. It renders the car into the image
 * once through OpponentCarWindow, and only while no texture is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 보상 리스트 차량부분
/// </summary>
public class WorldTourRewardListCarCell : MonoBehaviour
{
    #region attribute
    [SerializeField]
    private UISprite bgSprite = null;
    [SerializeField]
    private UITexture imageSprite = null;
    [SerializeField]
    private UILabel tierLabel = null;
    #endregion

    #region local variable
    /// <summary>
    /// Filled by SetData from the car name.
    /// </summary>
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
        
        //자동차인 경우 리스트와 이름을 찾아서 셋팅
        S_Car car = GameData.Instance.GetCarType(itemInfo.Itemtype);
        itemName = GameData.Instance.GetCarName(car.Name);
        tierLabel.text = car.Grade.ToString();

        // Returns 154 for any non-zero index, and the prefab's width for index 0.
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

    #region 이미지 셋팅
    public IEnumerator LoadData()
    {
        // If a texture is already set, rendering is skipped, so calling LoadData again reuses it.
        if (imageSprite.mainTexture == null)
        {
            CarInfo carInfo = CarInfo.CreateBuilder().SetCartype(itemInfo.Itemtype).Build();

            // Waits for the render coroutine, sized to the image, on a clear background.
            yield return StartCoroutine(OpponentCarWindow.Instance.IRenderCarToTexture(
               carInfo,
               (tex) =>
               {
                   // A null texture leaves the image empty, so the next LoadData call tries again.
                   if (tex != null)
                   {
                       imageSprite.mainTexture = tex;
                   }
               },
              imageSprite.width, imageSprite.height, Color.clear,
              (float)0x1f / 255.0F,
              (float)0x70 / 255.0F
              ));
        }
        yield return null;
    }
    #endregion 이미지 셋팅

    #endregion member Method
}
