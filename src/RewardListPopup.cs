/*
 * Fills the popup from an ItemInfo and closes it on OK; SetDepth lifts its child panels above the
 * popup's own depth.
 */
using UnityEngine;

/// <summary>
/// Shows a reward the player has just received: its icon, name and amount.
/// </summary>
public class RewardListPopup : Popup
{
	[SerializeField] private UITexture iconTexture;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel countLabel;

	public void SetData(ItemInfo itemInfo)
	{
		S_Item sItem = GameData.Instance.GetItemType(itemInfo.Itemtype);
		iconTexture.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/" + itemInfo.Itemtype) as Texture;
		nameLabel.text = sItem != null ? GameData.Instance.GetContentText(sItem.Name) : string.Empty;
		// The count never shows less than 1, so a StackNum of 0 or below shows as x1.
		countLabel.text = "x" + Mathf.Max(1, itemInfo.StackNum);
	}

	public void SetDepth()
	{
		int depth = GetComponent<UIPanel>().depth;
		// GetComponentsInChildren also returns the root panel, which gets doubled here and is
		// reset by the next line. For example, with a root depth of 10, a child at 2 becomes 12
		// while the root goes to 20 and then back to 10.
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>())
			panel.depth += depth;
		GetComponent<UIPanel>().depth = depth;
	}

	private void OnClickOk()
	{
		Close(false);
	}
}
