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
	/// The package store items are the sponsor items whose id the player's DayPaidItem holds when
	/// bought; rows follow the store order.
	/// </summary>
	public void SetData()
	{
		int activeID = GameData.Instance.GetPropertyInt("DayPaidItem", 0);
		S_StoreItem active = activeID > 0 ? GameData.Instance.GetStoreItem(activeID) : null;

		for (int i = 0; i < nameLabels.Length; i++)
		{
			nameLabels[i].text = string.Empty;
			if (i < descLabels.Length)
				descLabels[i].text = string.Empty;
			if (i < activeSprites.Length)
				activeSprites[i].enabled = false;
		}

		if (active != null && nameLabels.Length > 0)
		{
			nameLabels[0].text = GameData.Instance.GetContentText(active.Name);
			if (descLabels.Length > 0 && active.HasDescB)
				descLabels[0].text = GameData.Instance.GetContentText(active.DescB);
			if (activeSprites.Length > 0)
				activeSprites[0].enabled = true;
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
