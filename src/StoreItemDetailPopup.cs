/*
 * Lists up to six contents of a store item's group, with name, an "X" and an amount per row, in a
 * popup whose content can be repositioned. OK runs the optional callback and then closes the
 * popup. SetDepth offsets the depths of the nested panels.
 */
using UnityEngine;
using System;

public class StoreItemDetailPopup : Popup
{
	[SerializeField]
	GameObject contentsObject;
	
	[SerializeField]
	UILabel titleLabel;
	[SerializeField]
	UILabel[] itemName;
	[SerializeField]
	UILabel[] itemX;
	[SerializeField]
	UILabel[] itemCount;
	
	Action callback;
	
	public void SetDepth()
	{
		// Adds the root panel's depth to every panel here, then resets this object's own panel to
		// that root value.
		int depth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] panels = transform.GetComponentsInChildren<UIPanel>();
		for(int i=0; i<panels.Length; ++i) {
			panels[i].depth += depth;
		}
		GetComponent<UIPanel>().depth = depth;
	}
	
	public void SetData(string title, S_StoreItem sitem, string ok, Action _callback)
	{
		titleLabel.text = title;
		
		int debugCount = 0;
		
		// Fills label slots in the order matching groups are found and stops after six, so each
		// label array needs that many entries. Slots beyond the match count keep their old text,
		// and types below 20000 are read as cars.
		for (int j = 0; j < GameData.Instance.GetItemTable().StoreItemGroupCount; j++) {
			S_StoreItemGroup sitemgroup = GameData.Instance.GetItemTable().GetStoreItemGroup(j);
			if(sitemgroup.HasItemGroupId && sitem.ItemGroupId == sitemgroup.ItemGroupId) {
				if(sitemgroup.ItemType < 20000) { // 차량
					S_Car scar = GameData.Instance.GetCarType(sitemgroup.ItemType);
					itemName[debugCount].text = GameData.Instance.GetCarName(scar.Name);
				} else {
					S_Item sitem_ = GameData.Instance.GetItemType(sitemgroup.ItemType);
					itemName[debugCount].text = GameData.Instance.GetContentText(sitem_.Name);
				}
				itemX[debugCount].text = "X";
				itemCount[debugCount].text = sitemgroup.Amount.ToString();
				debugCount++;
				if(debugCount >= 6) {
					break;
				}
			}
		}
		
		callback = _callback;
	}
	
	public void SetPostion(Vector3 pos)
	{
		contentsObject.gameObject.transform.localPosition = pos;
	}
	
	private void OnClickOk() 
	{
		if(callback != null) {
			callback();
		}
		Close();
	}
	
}	// class
