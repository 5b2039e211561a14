/*
 * Turns [TTL]itemId[/TTL] markers in label text into NGUI url links that show the item's name, and
 * makes such labels react to presses. Build rewrites the text and, if it replaced anything, calls
 * Attach to add a collider, this component and an event trigger to the label. Pressing a link
 * reads the item ID from the url under the press point. It then either opens a tooltip popup or
 * shows a small name bubble that hides again on release.
 */
using UnityEngine;
using System;

public class UITooltipInfo : MonoBehaviour {
    private GameObject itemInfoObject;
    private UILabel itemNameLabel;
    private UISprite itemBGSprite;
    [HideInInspector]
    public UILabel uiLabel;
    /// <summary>
    /// tooltip link일 경우 ui popup 한번만 실행하기 위한 플래그
    /// </summary>
    private bool bOpenTooltipLinkPopup = false;

    static string startTag = "[TTL]";
    static string endTag = "[/TTL]";
    /// <summary>
    /// Tag lengths are cached for the substring arithmetic in Build.
    /// </summary>
    static int startTagLength = startTag.Length;
    static int endTagLength = endTag.Length;

    public static void Attach(UILabel uiLabel)
    {
        if (uiLabel == null)
        {
            return;
        }
        GameObject labelObject = uiLabel.gameObject;
        // Returns early when already attached, so repeated Build calls on one label add nothing
        // twice.
        if (null != labelObject.GetComponent<UITooltipInfo>())
        {
            return;
        }
        uiLabel.autoResizeBoxCollider = true;
        BoxCollider boxCollider = labelObject.AddComponent<BoxCollider>();
        UITooltipInfo info = labelObject.AddComponent<UITooltipInfo>();
        UIEventTrigger trigger = labelObject.AddComponent<UIEventTrigger>();

        // The collider starts at the label's size; autoResizeBoxCollider lets NGUI keep it matched
        // to the text.
        boxCollider.size = new Vector3(uiLabel.width, uiLabel.height, 0);
        info.uiLabel = uiLabel;
        trigger.onPress.Add(new EventDelegate(info.OnPressTooltipLink));
        trigger.onRelease.Add(new EventDelegate(info.OnReleseTooltipLink));
    }

    public static string Build(UILabel uiLabel, string str)
    {
        bool isAdd = false;
        while (true)
        {
            int startIndex = str.IndexOf(startTag, StringComparison.OrdinalIgnoreCase);
            if (startIndex == -1)
                break;
            int endIndex = str.IndexOf(endTag, StringComparison.OrdinalIgnoreCase);
            if (endIndex == -1)
                break;

            // For "Get [TTL]100[/TTL]!", startIndex is 4 and endIndex 12, so keyWord is the 14
            // characters "[TTL]100[/TTL]" and data is "100"; Replace swaps every copy of that
            // marker at once.
            string keyWord = str.Substring(startIndex, (endIndex + endTagLength) - startIndex);
            string data = str.Substring(startIndex + startTagLength, endIndex - (startIndex + startTagLength));

            int itemId;
            // A non-integer payload ends the loop, leaving that marker and any later ones
            // unchanged.
            if (!int.TryParse(data, out itemId))
                break;

            string replaceString = string.Format("[url={0}][[u][i]{1}[/i][/u]][/url]", itemId, GetItemIdToName(itemId));

            str = str.Replace(keyWord, replaceString);
            isAdd = true;
        }
        if (isAdd)
        {
            Attach(uiLabel);
        }

        return str;
    }

    private static string GetItemIdToName(int itemId)
    {
        ItemInfo itemInfo = ItemInfo.CreateBuilder().SetItemtype(itemId).Build();
        // Girl IDs resolve to the girl's name plus the "Contact" game text; other IDs are checked
        // as a part, then a car, then a plain item.
        if (GameData.Instance.GetIsGirl(itemId))
        {
            S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(itemId);
            return GameData.Instance.GetContentText(girlInfo.Name) + " " +
                GameData.Instance.GetGameText("Contact");
        }
        else if (GameData.Instance.GetIsPartsItem(itemInfo))
        {
            S_Part part = GameData.Instance.GetParts(itemInfo.Itemtype);
            return GameData.Instance.GetContentText(part.Name);
        }
        else if (GameData.Instance.GetIsCarItem(itemInfo))
        {
            S_Car car = GameData.Instance.GetCarType(itemInfo.Itemtype);
            return GameData.Instance.GetCarName(car.Name);
        }
        else
        {
            S_Item item = GameData.Instance.GetItemType(itemInfo.Itemtype);
            return GameData.Instance.GetContentText(item.Name);
        }
    }

    public static bool CheckNeedPopup(int itemId)
    {
        // The five generated base IDs and girl IDs get the inline name bubble instead of a popup.
        if (itemId == (int)ITEM_ID_GENERATE_BASE.CELL)
        {
            return false;
        }
        else if (itemId == (int)ITEM_ID_GENERATE_BASE.CAPSULE_BASE_NORMAL)
        {
            return false;
        }
        else if (itemId == (int)ITEM_ID_GENERATE_BASE.CAPSULE_BASE_GOLD)
        {
            return false;
        }
        else if (itemId == (int)ITEM_ID_GENERATE_BASE.MONEY)
        {
            return false;
        }
        else if (itemId == (int)ITEM_ID_GENERATE_BASE.JEWEL)
        {
            return false;
        }
        else if (GameData.Instance.GetIsGirl(itemId))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    void Start()
    {
        // The bubble is parented under the label and drawn one and two depths above it, so it
        // shows on top.
        itemInfoObject = GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/ItemInfoObject") as GameObject) as GameObject;
        itemInfoObject.transform.parent = transform;
        itemInfoObject.transform.localScale = Vector3.one;
        itemNameLabel = itemInfoObject.transform.FindChild("NameLabel").GetComponent<UILabel>();
        itemBGSprite = itemInfoObject.transform.FindChild("BackgroundSprite").GetComponent<UISprite>();
        itemInfoObject.SetActive(false);
        itemBGSprite.depth = uiLabel.depth + 1;
        itemNameLabel.depth = uiLabel.depth + 2;
    }

    void SetItemInfoObject(string componentName, Vector3 position)
    {
        itemInfoObject.SetActive(true);
        itemNameLabel.text = componentName;
        Vector3 localPosition = this.transform.InverseTransformPoint(position);
        // The background is at least 120 wide, otherwise the text width plus 40: a 100-wide name
        // gives 140, and a 60-wide name gives 120.
        itemBGSprite.width = (int)Mathf.Max(120, itemNameLabel.printedSize.x + 40);
        // The bubble sits 50 units above the press point, converted into this object's local
        // space.
        localPosition.y += 50;
        itemInfoObject.transform.localPosition = localPosition;
    }

    //UIButton Call 용
    public void OnPressTooltipLink()
    {
        // The flag blocks further popups until the popup's close callback clears it.
        if (bOpenTooltipLinkPopup)
        {
            return;
        }
        if (uiLabel != null)
        {
            // Build writes the item ID as the url, so the url under the press is parsed back into
            // that ID.
            string url = uiLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
            if (!string.IsNullOrEmpty(url))
            {
                int itemId = 0;
                if (!int.TryParse(url, out itemId))
                {
                    return;
                }

                if (CheckNeedPopup(itemId))
                {
                    ItemInfo itemInfo = ItemInfo.CreateBuilder().SetItemtype(itemId).Build();
                    PopupManager.GetInstance().AddTooltipLinkPopup(itemInfo, () => { bOpenTooltipLinkPopup = false; return; });
                    bOpenTooltipLinkPopup = true;
                }
                else
                {
                    SetItemInfoObject(GetItemIdToName(itemId), UICamera.lastWorldPosition);
                }
            }
        }
    }

    //UIButton Call 용
    public void OnReleseTooltipLink()
    {
        itemInfoObject.SetActive(false);
    }
}
