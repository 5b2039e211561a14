/*
 * Shows one equipment slot of a girl in the fitting room: an empty slot shows its type icon, a
 * filled slot shows the item texture and its summed attribute bonus. SetData must run before
 * SetGirlItemInfo, because it binds the bonus label by child name and picks the icon. Clicks are
 * passed by SendMessage to the target object with this slot's GameObject.
 */
using UnityEngine;

public class FittingRoomGirlSlot : MonoBehaviour
{
	[SerializeField] private UITexture itemTexture;
	[SerializeField] private UISprite iconSprite;
	[SerializeField] private UISprite selectSprite;
	
	private UILabel bonusLabel;
	private UILabel bonusDescLabel;
	
	private GameObject target;
	private string functionName;
	private SLOT_TYPE slotType;
	private GirlItemInfo girlItemInfo;
	
	/// <summary>
	/// Declaration order maps to the icons ico_slot1 through ico_slot6.
	/// </summary>
	public enum SLOT_TYPE {
		NORMAL_DRESS = 0,
		SPECIAL_DRESS,
		ACCESSORY1,
		ACCESSORY2,
		ACCESSORY3,
		ACCESSORY4,
	}
	
	public void SetData(SLOT_TYPE _slotType, GameObject _target, string _functionName)
	{
		slotType = _slotType;
		target = _target;
		functionName = _functionName;
		
		selectSprite.enabled = false;
		
		// SetGirlItemInfo writes to this label, so the slot needs a child named bonusLabel and
		// SetData must come first.
		bonusLabel = this.transform.FindChild("bonusLabel").GetComponent<UILabel>();
		
		switch (slotType) {
		case SLOT_TYPE.NORMAL_DRESS:
			iconSprite.spriteName = "ico_slot1";
			break;
		case SLOT_TYPE.SPECIAL_DRESS:
			iconSprite.spriteName = "ico_slot2";
			break;
		case SLOT_TYPE.ACCESSORY1:
			iconSprite.spriteName = "ico_slot3";
			break;
		case SLOT_TYPE.ACCESSORY2:
			iconSprite.spriteName = "ico_slot4";
			break;
		case SLOT_TYPE.ACCESSORY3:
			iconSprite.spriteName = "ico_slot5";
			break;
		case SLOT_TYPE.ACCESSORY4:
			iconSprite.spriteName = "ico_slot6";
			break;
		}
	}
	
	public void SetGirlItemInfo(GirlItemInfo _girlItemInfo)
	{
		girlItemInfo = _girlItemInfo;
		bonusLabel.text = string.Empty;
		
		if (girlItemInfo == null) {
			itemTexture.enabled = false;
			iconSprite.enabled = true;
			bonusLabel.text = string.Empty;
		} else {
			itemTexture.enabled = true;
			iconSprite.enabled = false;

			itemTexture.mainTexture = GameData.Instance.GetGirlItemTexture(girlItemInfo);
			
			if (GameData.Instance.GetIsAttrAvailable(girlItemInfo)) // 장비에 붙은 능력치
			{
				// The bonus is the sum of the four attributes, so 3, 2, 0 and 5 show 10; when
				// attributes are not available the label stays empty.
				int totalBonus = girlItemInfo.AttribAcc + girlItemInfo.AttribDrift +
						girlItemInfo.AttribMaxSpd + girlItemInfo.AttribStability;
				
				bonusLabel.text = totalBonus.ToString();
			}
		}
	}
	
	public GirlItemInfo GetGirlItemInfo()
	{
		return girlItemInfo;
	}
	
	public void SetSelect(bool isSelected) {
		selectSprite.enabled = isSelected;
	}
	
	public SLOT_TYPE GetSlotType() {
		return slotType;
	}

	private void OnClickCell() {
		UXAudio.OnTab();
		
		// Without a target or a handler name the component disables itself and sends nothing.
		bool enabled = target != null && !string.IsNullOrEmpty(functionName);
		
		this.enabled = enabled;
		
		if (enabled) {
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
