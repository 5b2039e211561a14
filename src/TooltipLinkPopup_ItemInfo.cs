/*
 * Shows an item's name, description and icon. The icon keeps the widget's height and gets a width
 * scaled by the texture's aspect ratio. An unknown item type leaves the panel unchanged.
 */
using UnityEngine;

public class TooltipLinkPopup_ItemInfo : MonoBehaviour
{
    [SerializeField] UILabel nameLabel;
    [SerializeField] UITexture itemTexture;
    [SerializeField] UILabel descLabel;

    public void SetData(ItemInfo itemInfo)
    {
        S_Item sInfo = GameData.Instance.GetItemType(itemInfo.Itemtype);

        if (sInfo != null)
        {
            nameLabel.text = GameData.Instance.GetContentText(sInfo.Name);
            descLabel.text = GameData.Instance.GetContentText(sInfo.Description);                  

            itemTexture.mainTexture = GameData.Instance.GetItemTexture(itemInfo);
            if (itemTexture.mainTexture != null)
            {
                // The integer arithmetic truncates before the conversion to float. Example: a
                // 100-wide widget with a 300x100 texture gets width 300, and with a 100x300
                // texture gets 33.
                float x = (itemTexture.width * itemTexture.mainTexture.width) / itemTexture.mainTexture.height;
                float y = itemTexture.height;
                itemTexture.SetDimensions((int)x, (int)y);
            }
        }
    }
}
