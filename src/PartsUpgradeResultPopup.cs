using UnityEngine;

/// <summary>
/// The result of a parts upgrade: the part's new level and its performance before and after.
/// </summary>
public class PartsUpgradeResultPopup : Popup
{
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel beforeLabel;
	[SerializeField] private UILabel afterLabel;

	public void SetPopup(ItemInfo item, CarAttributes beforeUpgradeAttr)
	{
		S_Part sPart = GameData.Instance.GetParts(item.Itemtype);
		nameLabel.text = sPart != null ? GameData.Instance.GetContentText(sPart.Name) : string.Empty;
		levelLabel.text = "Lv." + item.ItemLevel;
		beforeLabel.text = CommonFunction.CalculatePerformance(beforeUpgradeAttr).ToString();
		afterLabel.text = CommonFunction.CalculatePerformance(item.Attributes).ToString();
	}

	private void OnClickOk()
	{
		Close(false);
	}
}
