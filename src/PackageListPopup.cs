using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the sponsorship packages give: one row per package of the sponsor store tab, the active
/// one marked.
/// </summary>
public class PackageListPopup : Popup
{
	[SerializeField] private UILabel[] nameLabels;
	[SerializeField] private UILabel[] descLabels;
	[SerializeField] private UISprite[] activeSprites;

	/// <summary>
	/// The packages are the items of the sponsor store tab (OWNED) that give a daily item
	/// (ItemType2), a row each in the store order; the player's DayPaidItem holds the one bought.
	/// </summary>
	public void SetData()
	{
		int activeID = GameData.Instance.GetPropertyInt("DayPaidItem", 0);
		List<S_StoreItem> packages = new List<S_StoreItem>();
		List<S_StoreItem> tab;
		if (GameData.Instance.storeMap.TryGetValue((int)StoreType.OWNED, out tab))
			packages = tab.FindAll(item => item.ItemType2 != 0);

		for (int i = 0; i < nameLabels.Length; i++)
		{
			S_StoreItem package = i < packages.Count ? packages[i] : null;
			nameLabels[i].text = package != null ? GameData.Instance.GetContentText(package.Name) : string.Empty;
			if (i < descLabels.Length)
				descLabels[i].text = package != null && package.HasDescB ? GameData.Instance.GetContentText(package.DescB) : string.Empty;
			if (i < activeSprites.Length)
				activeSprites[i].enabled = package != null && package.Id == activeID;
		}
	}

	public void SetDepth()
	{
		int depth = GetComponent<UIPanel>().depth;
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>())
			panel.depth += depth;
		GetComponent<UIPanel>().depth = depth;
	}

	private void OnClickClose()
	{
		Close(false);
	}
}
