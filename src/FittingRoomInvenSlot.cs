/*
 * Shows one inventory cell in the fitting room, either a normal item cell or an add-slot button.
 * SetData sets the type and binds the attribute label, then SetGirlItemInfo fills only normal
 * cells with the item texture and summed attribute total. Clicks are passed by SendMessage to the
 * target with this cell's GameObject.
 */
using UnityEngine;

public class FittingRoomInvenSlot : MonoBehaviour
{
	[SerializeField] private UISprite backgroundSprite;
	[SerializeField] private UITexture itemTexture;
	[SerializeField] private UISprite selectSprite;
	
	[SerializeField] private GameObject addSlotObject;
	
	private UILabel attrLabel;
	
	private GameObject target;
	private string functionName;
	private GirlItemInfo girlItemInfo;
	
	public enum TYPE {
		NORMAL = 0,
		ADD_SLOT,
	}
	
	private TYPE type;
	
	public void SetData(TYPE _type, GameObject _target, string _functionName)
	{
		type = _type;
		target = _target;
		functionName = _functionName;
		
		selectSprite.enabled = false;
		
		attrLabel = this.transform.FindChild("attrLabel").GetComponent<UILabel>();
		
		// Add-slot cells hide the item visuals and show only addSlotObject with an empty label.
		if (type == TYPE.NORMAL) {
			backgroundSprite.enabled = true;
			addSlotObject.SetActive(false);
		} else if (type == TYPE.ADD_SLOT) {
			selectSprite.enabled = false;
			itemTexture.enabled = false;
			backgroundSprite.enabled = false;
			
			addSlotObject.SetActive(true);
			attrLabel.text = string.Empty;
		}
	}
	
	public void SetGirlItemInfo(GirlItemInfo _girlItemInfo)
	{
		// Ignored for ADD_SLOT cells, so their girlItemInfo stays null.
		if (type == TYPE.NORMAL) {
			girlItemInfo = _girlItemInfo;

			if (girlItemInfo == null) {
				itemTexture.enabled = false;
				attrLabel.text = string.Empty;
			} else {
				itemTexture.enabled = true;
				attrLabel.text = string.Empty;
				
				itemTexture.mainTexture = GameData.Instance.GetGirlItemTexture(girlItemInfo);
				
				if (GameData.Instance.GetIsAttrAvailable(girlItemInfo)) // 장비에 붙은 능력치
				{
					int totalBonus = girlItemInfo.AttribAcc + girlItemInfo.AttribDrift +
							girlItemInfo.AttribMaxSpd + girlItemInfo.AttribStability;
					
					attrLabel.text = totalBonus.ToString();
				}
			}
		}
	}
	
	public GirlItemInfo GetGirlItemInfo()
	{
		return girlItemInfo;
	}
	
	public TYPE GetType()
	{
		return type;
	}
	
	public void SetSelect(bool isSelected) {
		selectSprite.enabled = isSelected;
	}

	private void OnClickCell() {
		// An empty normal cell drops the click without a sound; add-slot cells always go through.
		if (type == TYPE.NORMAL && girlItemInfo == null)
			return;
		
		UXAudio.OnTab();
		
		bool enabled = target != null && !string.IsNullOrEmpty(functionName);
		
		this.enabled = enabled;
		
		if (enabled) {
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
