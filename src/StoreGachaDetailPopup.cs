/*
 * Shows a title and a store item's description text in a popup whose content can be repositioned.
 * OK runs the optional callback and then closes the popup.
 */
using UnityEngine;
using System;

public class StoreGachaDetailPopup : Popup
{
	[SerializeField]
	GameObject contentsObject;
	
	[SerializeField]
	UILabel titleLabel;
	[SerializeField]
	UILabel context;
	
	Action callback;
	
	public void SetDepth()
	{
		// Adds the root panel's depth to every panel in this hierarchy, so a child at 2 under
		// depth 10 moves to 12. This object's own panel, also caught by the loop, is then set back
		// to the root value.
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
		context.text = GameData.Instance.GetContentText(sitem.Desc);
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
