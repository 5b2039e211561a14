/*
 * Shows one decal item with its stock count and flags whether it fits the current car model, using
 * the item's decal record and a model-high string passed in. A null item turns the cell into a "no
 * decal" choice. Clicks on the cell go to a receiver chosen by the caller through SendMessage.
 * Clicks on the not-available overlay open a popup listing the models the decal fits.
 */
using UnityEngine;

public class CarCustomizeDecalCell : MonoBehaviour {

    [SerializeField]
    private UITexture decalTexture;

    [SerializeField]
    private UILabel decalNumLabel;

    [SerializeField]
    private UISprite notAvailableSprite;

    [SerializeField]
    private UILabel noDecalLabel;

    // 선택시 함수 콜을 위한 변수
    private GameObject target;
    private string functionName;

    private ItemInfo itemInfo;
    private string modelHigh;

    public ItemInfo GetItemInfo()
    {
        return itemInfo;
    }

    public void SetData(ItemInfo _itemInfo, string _modelHigh, GameObject _target, string _functionName)
    {
        target = _target;
        functionName = _functionName;
        modelHigh = _modelHigh;

        itemInfo = _itemInfo;

        if (itemInfo == null)
        {
            noDecalLabel.enabled = true;

            decalTexture.enabled = false;
            decalNumLabel.enabled = false;
            notAvailableSprite.enabled = false;
            // The overlay's collider follows the overlay's visibility, so only a shown overlay
            // catches clicks for OnClickNotAvailable.
            notAvailableSprite.GetComponent<BoxCollider>().enabled = notAvailableSprite.enabled;

        }
        else 
        {
            noDecalLabel.enabled = false;

            decalTexture.enabled = true;
            decalNumLabel.enabled = true;

            S_Item item = GameData.Instance.GetItemType(itemInfo.Itemtype);
            // Only categories 621 to 625 get a texture, a count and a fit check. Other items keep
            // the overlay and texture left by the previous SetData call.
            if (item.Category >= 621 && item.Category <= 625) 
            {
                // Resources must hold an integer; for example, 7 gives Image/DecalUI/decal_7. A
                // non-numeric value makes int.Parse throw.
                int modelNumber = int.Parse(item.Resources);
                decalTexture.mainTexture = ResourceManager.Instance.Load("Image/DecalUI/decal_" + modelNumber.ToString()) as Texture;
                decalTexture.MakePixelPerfect();

                decalNumLabel.text = itemInfo.StackNum.ToString();

                S_Decal s_decal = GameData.Instance.GetSDecal(itemInfo.Itemtype);
                // A decal with no record has its overlay hidden, so it is reported as available.
                if (s_decal == null)
                {
                    notAvailableSprite.enabled = false;
                    notAvailableSprite.GetComponent<BoxCollider>().enabled = notAvailableSprite.enabled;
                }
                else 
                {
                    bool isMatchModelH = false;
                    // Linear search over the decal's model list. One exact, case-sensitive match
                    // hides the overlay.
                    for (int i = 0; i < s_decal.ModelHighCount; i++)
                    {
                        if (modelHigh.Equals(s_decal.GetModelHigh(i)))
                        {
                            isMatchModelH = true;
                            break;
                        }
                    }

                    notAvailableSprite.enabled = !isMatchModelH;
                    
                    notAvailableSprite.GetComponent<BoxCollider>().enabled = notAvailableSprite.enabled;
                }
            }
        }
    }

    /// <summary>
    /// Availability is read back from the overlay's state, so it reflects the last SetData call.
    /// </summary>
    public bool GetIsDecalAvailable()
    {
        return !notAvailableSprite.enabled;
    }

    void OnClickCell()
    {
        bool isValidMessage = target != null && !string.IsNullOrEmpty(functionName);
        enabled = isValidMessage;
        if (isValidMessage)
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }


    public void OnClickNotAvailable()
    {
        if (this.itemInfo != null)
        {
            if (!GetIsDecalAvailable())
            {
                S_Decal decal = GameData.Instance.GetSDecal(itemInfo.Itemtype);
                string title = GameData.Instance.GetGameText("not_available_decal_text");
                string text = string.Empty;
                // A newline goes before entries 0, 4, 8 and so on, and commas separate entries.
                // Five models A to E give "\nA, B, C, D, \nE".
                for (int i = 0; i < decal.ModelHighCount; ++i)
                {
                    if (( i % 4) == 0)
                        text += "\n";

                    text += CommonFunction.GetCarNameWithModelHigh(decal.GetModelHigh(i));
                    if (i < decal.ModelHighCount - 1)
                        text += ", ";
                }

                text = CommonFunction.MakeNGUIColorString(text, new Color(0.8666667f, 0.60784316f, 0.9882353f, 1f));
                PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", title + "\n" + text, GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
            }
        }
    }
}
