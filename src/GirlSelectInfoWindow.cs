/*
 * Fills a girl's info panel with localized profile text and, on selection, plays a sound and
 * reports the stored girl ID back to the GirlSelect that populated it.
 */
using UnityEngine;

/// <summary>
/// 女の子選択情報パネル
/// </summary>

public class GirlSelectInfoWindow : MonoBehaviour
{
	[SerializeField]
	UILabel nameLabel;
	[SerializeField]
	UILabel ageLabel;
	[SerializeField]
	UILabel jobLabel;
	[SerializeField]
	UILabel characterLabel;
	[SerializeField]
	UILabel body1Label;
	[SerializeField]
	UILabel body2Label;
	
	GirlSelect girlSelect;
	int girlID;
	
	/// <summary>
	/// Keeps the selector and ID for the later selection callback, then fills every label from that
	/// girl's content text.
	/// </summary>
	public void SetData(GirlSelect _girlSelect, int _girlID)
	{
		girlSelect = _girlSelect;
		girlID = _girlID;
		
		S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlID);
		nameLabel.text = GameData.Instance.GetContentText(girlInfo.Name);
		ageLabel.text = GameData.Instance.GetContentText(girlInfo.Age) + GameData.Instance.GetGameText("age", null);
		jobLabel.text = GameData.Instance.GetContentText(girlInfo.Occupation);
		body1Label.text = GameData.Instance.GetContentText(girlInfo.Height) + ", " + GameData.Instance.GetContentText(girlInfo.Weight);
		body2Label.text = GameData.Instance.GetContentText(girlInfo.BodyShapes);
	}
	
	private void OnClickSelect()
	{
		// Selection does nothing until SetData has supplied a selector.
		if(girlSelect != null)
		{
			SoundManager.Instance.PlaySfx("se_date_feel_up", null);
			girlSelect.OnSelectGirl(girlID);
		}
	}
}
